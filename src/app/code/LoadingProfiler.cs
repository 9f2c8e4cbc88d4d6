/*
 * Collects named timing measurements during loading and logs them. Callers bracket work with Begin
 * and End under a name, and GetTimer creates a ProfTimer the first time a name is seen, so Begin
 * and End share one timer per name. DumpStats logs each timer whose elapsed time reaches a
 * threshold, then Reset stops and discards them all. The dictionary is created in Awake, so every
 * public method needs Awake to have run first; Instance returns the most recently awoken
 * component, or null before Awake and after OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingProfiler : MonoBehaviour
{
    // private
    private Dictionary<string, ProfTimer> m_timers;
    //---------------------------------------
    // static
    private static LoadingProfiler g_instance = null;
    //=======================================
    public LoadingProfiler()
    {
    }
    //---------------------------------------
    // public
    public void Begin(string name)
    {
        GetTimer(name).Start();
    }
    //---------------------------------------
    public void End(string name)
    {
        GetTimer(name).Stop();
    }
    //---------------------------------------
    public void Reset()
    {
        foreach (ProfTimer timer in m_timers.Values)
        {
            timer.Reset();
        }

        m_timers.Clear();
    }
    //---------------------------------------
    public void DumpStats(float minTime = 0.0f)
    {
        Debug.Log("LOADING STATS:");

        foreach (KeyValuePair<string, ProfTimer> pair in m_timers)
        {
            // Timers below minTime are skipped; with the default of zero every timer is logged.
            if (pair.Value.watch.Elapsed.TotalSeconds >= minTime)
            {
                Debug.Log("    " + pair.Key + ": " + TimeString(pair.Value.watch.Elapsed.TotalSeconds));
            }
        }

        // Clearing after the dump means the next loading phase starts with no timers at all.
        Reset();
    }
    //---------------------------------------
    // private
    private ProfTimer GetTimer(string name)
    {
        if (!m_timers.ContainsKey(name))
        {
            m_timers[name] = new ProfTimer();
        }

        return m_timers[name];
    }
    //---------------------------------------
    private string TimeString(double seconds)
    {
        int mins = 0;
        // The comparison is strict: 125.5 seconds gives "2m 5.5s", but exactly 60 stays "0m 60s".
        while (seconds > 60)
        {
            seconds -= 60;
            mins++;
        }

        // The format keeps at most two decimals and drops trailing zeros, so 3.0 prints as "3".
        return mins + "m " + string.Format("{0:0.##}", seconds) + "s";
    }
    //---------------------------------------
    // Mono
    void Awake()
    {
        g_instance = this;
        m_timers = new Dictionary<string, ProfTimer>();
    }
    //---------------------------------------
    void OnDestroy()
    {
        g_instance = null;
    }
    //---------------------------------------
    // static
    public static LoadingProfiler Instance()
    {
        return g_instance;
    }
}
