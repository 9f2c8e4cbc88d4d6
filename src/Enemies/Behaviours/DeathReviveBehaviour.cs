/*
 * Lets the owner get up after a death until its lives run out. Each death spends one life. While
 * lives remain it plays m_deathAnimationName, waits three seconds, plays the stand-up clip and
 * sets the owner active. The last death plays the passed clip and deactivates the owner
 * recursively.
 */
using UnityEngine;
using System.Collections;

public class DeathReviveBehaviour : MonoBehaviour
{
    public Animation m_animatedChild;
    public GameObject m_owner;

    public string m_deathAnimationName = "death1";
    public string m_standUpAnimation = string.Empty;

    /// <summary>
    /// Never reset in OnEnable, so with 3 lives the first two deaths revive and the third is final.
    /// </summary>
    int m_lives = 3;
    void OnEnable()
    {
        StopAllCoroutines();
    }
    void OnStartDeathSequence(string animationName)
    {
        m_lives--;
        // The passed animation name is used only on the final death.
        if (m_lives > 0)
        {
            m_animatedChild.CrossFade(m_deathAnimationName);
        }
        else
            m_animatedChild.CrossFade(animationName);

        StartCoroutine(UpdateDeathSequence());
    }
    IEnumerator UpdateDeathSequence()
    {
        while (m_animatedChild.isPlaying)
        {
            yield return 0;
        }

        if (m_lives > 0)
        {
            yield return new WaitForSeconds(3f);
            m_animatedChild.CrossFade(m_standUpAnimation);
            while (m_animatedChild.isPlaying)
                yield return 0;
            // Sets only the owner itself active, not its children recursively.
            m_owner.active = true;
        }
        else
        {
            m_owner.SetActiveRecursively(false);
        }
    }
}
