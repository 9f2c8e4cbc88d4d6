/*
 * Plays a death animation on a child Animation, then, if m_disableWhenKilled is set, deactivates
 * the owner after it finishes. OnStartDeathSequence sets the clip name first; StartDeathSequence
 * uses whatever name is stored.
 */
using UnityEngine;
using System.Collections;

public class DeathBehaviour : MonoBehaviour
{
    public Animation m_animatedChild;
    public GameObject m_owner;

    public string m_animationName = string.Empty;
    public bool m_disableWhenKilled = true;
    void OnEnable()
    {
        // Drops any coroutine left from an earlier death, so a pending deactivation cannot run
        // after re-enabling.
        StopAllCoroutines();
    }
    void OnStartDeathSequence(string animationName)
    {
        m_animationName = animationName;
        StartDeathSequence();
    }
    public void StartDeathSequence()
    {
        m_animatedChild.CrossFade(m_animationName);

        if (m_disableWhenKilled)
            StartCoroutine(UpdateDeathSequence());
    }
    IEnumerator UpdateDeathSequence()
    {
        // Polled once a frame until the cross-faded animation stops playing.
        while (m_animatedChild.isPlaying)
        {
            yield return 0;
        }
        m_owner.SetActiveRecursively(false);
    }
}
