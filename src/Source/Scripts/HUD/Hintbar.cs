/*
 * Shows timed hint messages in a pop-up panel reached through a static instance. ShowHelp queues a
 * message and activates the object. Update waits for any running animation to end, then shows the
 * text and plays the pop-up animation forwards. It also starts a timeout that plays the animation
 * backwards and then deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class HintBar : MonoBehaviour
{
    private UILabel m_text;
    private UILabelTicker m_textTicker;
    private string m_pendingMessage;
    private AnimationState m_anim;
    private float m_pendingMessageTime;

    private static HintBar g_instance = null;

    public static HintBar Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_text = gameObject.GetComponentInChildren<UILabel>();
        m_textTicker = gameObject.GetComponentInChildren<UILabelTicker>();
        m_anim = gameObject.animation["SmallPopUpAnim"];

        KillMessage();
    }

    public bool IsShowingMessage()
    {
        return gameObject.active;
    }

    public void ShowHelp(string message, float time)
    {
        m_pendingMessage = message;
        m_pendingMessageTime = time;

        gameObject.active = true;
    }

    public void Update()
    {
        // A newer ShowHelp call made before this point replaces the pending text, so only the
        // latest message appears.
        if (m_pendingMessage != null)
        {
            // Checks for Animation completing
            if (!gameObject.animation.isPlaying)
            {
                Debug.Log("Check special weapon tutorial is not showing");
                m_text.text = m_pendingMessage;
                m_textTicker.Setup(m_text);
                gameObject.SetActiveRecursively(true);

                m_anim.time = 0.0f;
                m_anim.speed = 1;
                gameObject.animation.Play();

                // Start Timeout
                StopAllCoroutines();
                // StopAllCoroutines just above cancels any earlier timeout so that it cannot hide
                // this message early.
                StartCoroutine(DisableAfterTime(m_pendingMessageTime));

                m_pendingMessage = null;
            }
        }
    }

    public void KillMessage()
    {
        gameObject.SetActiveRecursively(false);
    }

    private IEnumerator DisableAfterTime(float time)
    {
        yield return new WaitForSeconds(time);

        // Starting at the clip's end with speed -1 plays the pop-up in reverse.
        m_anim.time = m_anim.length;
        m_anim.speed = -1;
        gameObject.animation.Play();

        while (gameObject.animation.isPlaying)
        {
            yield return 0;
        }

        gameObject.active = false;
    }
}
