/*
 * Keeps an estimate of server time as the local clock plus an offset fetched from a time-sync URL.
 * Start runs the first sync, and later calls to SyncTimeWithServer only make a request once the
 * local clock has moved more than SYNC_TIME_INTERVAL seconds from the last check. On resume from
 * pause, the cached values are cleared and SyncFromResume freezes Time.timeScale while it retries
 * a forced request until one succeeds. m_isBusy marks an outstanding request, so other callers
 * wait or skip while it is set. The single live instance is reachable through the static Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * syncs with the server to request a time sync
 **/

public class R2TimeSync : MonoBehaviour
{
    /// <summary>
    /// Seconds, compared against the local clock difference in get_server_time.
    /// </summary>
    private const int SYNC_TIME_INTERVAL = 1800;
    private int m_lastLocalTs;
    /// <summary>
    /// Server seconds minus local seconds, taken from the last successful response.
    /// </summary>
    private int m_syncedTsDelta;
    private int m_serverTime;
    private bool m_isBusy;
    private bool m_isStarted;
    private bool m_syncingFromResume;

    //---------------------------------------
    // static
    private static R2TimeSync g_instance = null;

    //=======================================
    public R2TimeSync()
    {
    }

    //---------------------------------------
    // Mono
    void Awake()
    {
        g_instance = this;
    }

    void Start()
    {
        SyncTimeWithServer();
        // Set only after the first sync starts, so pause events that arrive earlier are ignored.
        m_isStarted = true;
    }

    //---------------------------------------
    // public
    public void SyncTimeWithServer()
    {
        if (!m_isBusy)
        {
            StartCoroutine(get_server_time(false));
        }
    }

    //---------------------------------------
    public float GetLocalTimeDelta()
    {
        // The int offset is returned as a float.
        return m_syncedTsDelta;
    }

    //---------------------------------------
    public bool IsBusy()
    {
        return m_isBusy;
    }

    //---------------------------------------
    public int GetServerTimeInSeconds()
    {
        return m_serverTime;
    }

    //---------------------------------------
    public void ForceResyncFromResume()
    {
        OnApplicationPause(false);
    }

    //---------------------------------------
    private void OnApplicationPause(bool paused)
    {
        // Skipped while a resume sync is running, so repeated events don't start a second
        // coroutine.
        if (!m_syncingFromResume && m_isStarted)
        {
            // Clearing m_lastLocalTs makes HasSynced false until a new response arrives.
            m_lastLocalTs = 0;
            m_syncedTsDelta = 0;
            m_serverTime = 0;
            if (!paused)
            {
                StartCoroutine(SyncFromResume());
            }
        }
    }

    //---------------------------------------
    private IEnumerator SyncFromResume()
    {
        m_syncingFromResume = true;

        int previousDelta = m_syncedTsDelta;

        while (m_isBusy)
        {
            yield return 0;
        }

        float timeScaleWhenStarted = Time.timeScale;
        // Game time stays frozen until a sync succeeds.
        Time.timeScale = 0.0f;

        while (!HasSynced())
        {
            while (m_isBusy)
            {
                // If other code changed timeScale during the wait, that value becomes the one
                // restored at the end, and the freeze is applied again.
                if (Time.timeScale != timeScaleWhenStarted)
                {
                    timeScaleWhenStarted = Time.timeScale;
                    Time.timeScale = 0.0f;
                }

                yield return 0;
            }

            if (!HasSynced())
            {
                StartCoroutine(get_server_time(true));
            }

            while (m_isBusy)
            {
                yield return 0;
            }

            if (!HasSynced())
            {
                yield return new WaitForSeconds(2.0f);
            }

            yield return 0;
        }

        if (previousDelta != 0)
        {
            // Offsets that differ by more than 60 seconds are reported to analytics, while smaller
            // differences are only logged.
            if (Mathf.Abs(previousDelta - m_syncedTsDelta) > 60)
            {
                Debug.LogWarning("FUDGE " + Mathf.Abs(previousDelta - m_syncedTsDelta));
                Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
                eventParams.Add("Previous Delta", previousDelta.ToString());
                eventParams.Add("New Delta", m_syncedTsDelta.ToString());
                AnalyticsTracker.Instance().LogEvent("System And Server Time Delta changed", eventParams);
            }
            else
            {
                Debug.LogWarning("OK " + Mathf.Abs(previousDelta - m_syncedTsDelta));
            }
        }

        Time.timeScale = timeScaleWhenStarted;
        m_syncingFromResume = false;
    }

    //---------------------------------------
    public bool HasSynced()
    {
        // A failed request returns before m_lastLocalTs is written, so this stays false after a
        // clear until a request succeeds.
        return m_lastLocalTs > 0;
    }

    //---------------------------------------
    // private
    private IEnumerator get_server_time(bool forceSync)
    {
        int localTs = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
        // On the first call m_lastLocalTs is 0, so the difference is the whole clock value, far
        // above 1800, and a request is made.
        int timeSinceLastCheck = Mathf.Abs(localTs - m_lastLocalTs);

        // For example, with a last check at 1000 and a clock of 2500, the difference is 1500, so
        // no request is sent and server time becomes 2500 plus the stored offset.
        if (timeSinceLastCheck < 0 || timeSinceLastCheck > SYNC_TIME_INTERVAL || forceSync)
        {
            m_isBusy = true;
            // Waits until the settings object exists, because the URL and header come from it.
            while (R2Settings.Instance() == null)
            {
                yield return 0;
            }
            string url = R2Settings.Instance().TimeSyncURL();
            HTTP.Request request = new HTTP.Request("GET", url);
            request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
            request.Send();

            while (!request.isDone)
            {
                yield return 0;
            }

            // Cleared before the status checks, so a failed request does not leave the flag set.
            m_isBusy = false;

            if (request.response == null)
            {
                yield break;
            }

            if (request.response.status != 200)
            {
                yield break;
            }
            // The offset is measured against the moment the reply arrived. For example, a server
            // value of 1000050 with a local value of 1000000 gives an offset of 50.
            localTs = (int)CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
            m_syncedTsDelta = int.Parse(request.response.Text) - localTs;
        }

        // Reached both after a successful request and when the interval has not elapsed.
        m_lastLocalTs = localTs;
        m_serverTime = localTs + m_syncedTsDelta;
    }

    //---------------------------------------
    // Mono
    void OnDestroy()
    {
        g_instance = null;
    }

    //=======================================
    // static
    public static R2TimeSync Instance()
    {
        return g_instance;
    }
}
