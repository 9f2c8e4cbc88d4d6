/*
 * Schedules side missions on the globe and picks where they appear. OnStartScenario starts a
 * countdown, and OnApplyTimeLapse runs it down by the elapsed time. When it expires, CreateMission
 * collects candidate locations and origin points, and TryLocations places a mission near an
 * origin. Timing follows the fixed start timeline first, then random gaps between the min and max
 * minutes, and stops once too little scenario time remains. The tuning fields persist under a
 * "SideMissionCreator" path, while the countdown and timeline position persist with the game
 * profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SideMissionCreator : MonoBehaviour
{
    private void OnStartScenario()
    {
        // Restarts the fixed timeline from its first entry for a new scenario.
        m_timelineIndex = 0;
        SetNextSideMissionTime();
    }

    private void OnSaveTweaks(SaveProfileUtil profile)
    {
        profile.PushPath("SideMissionCreator");

        profile.SerialiseValue("m_firstMissionSpecIndex", ref m_firstMissionSpecIndex);
        profile.SerialiseValue("m_lastMissionSpecIndex", ref m_lastMissionSpecIndex);
        profile.SerialiseValue("m_minMinutesTimeBetweenSideMissions", ref m_minMinutesTimeBetweenSideMissions);
        profile.SerialiseValue("m_maxMinutesTimeBetweenSideMissions", ref m_maxMinutesTimeBetweenSideMissions);
        profile.SerialiseValue("m_targetNumSideMissions", ref m_targetNumSideMissions);
        profile.SerialiseValue("m_maxMissionAngle", ref m_maxMissionAngle);
        profile.SerialiseValue("m_startSideMissionTimeline", ref m_startSideMissionTimeline);

        profile.PopPath();
    }

    private void OnLoadTweaks(LoadProfileUtil profile)
    {
        profile.PushPath("SideMissionCreator");

        profile.SerialiseValue("m_firstMissionSpecIndex", ref m_firstMissionSpecIndex);
        profile.SerialiseValue("m_lastMissionSpecIndex", ref m_lastMissionSpecIndex);
        profile.SerialiseValue("m_minMinutesTimeBetweenSideMissions", ref m_minMinutesTimeBetweenSideMissions);
        profile.SerialiseValue("m_maxMinutesTimeBetweenSideMissions", ref m_maxMinutesTimeBetweenSideMissions);
        profile.SerialiseValue("m_targetNumSideMissions", ref m_targetNumSideMissions);
        profile.SerialiseValue("m_maxMissionAngle", ref m_maxMissionAngle);
        profile.SerialiseValue("m_startSideMissionTimeline", ref m_startSideMissionTimeline);

        profile.PopPath();
    }

    private void SaveToProfile(SaveProfileUtil profile)
    {
        // Saving the countdown and timeline position lets a resumed game continue its schedule
        // instead of restarting it.
        profile.SerialiseValue("m_timeForNextMission", ref m_timeForNextMission);
        profile.SerialiseValue("m_timelineIndex", ref m_timelineIndex);
    }

    private void LoadFromProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue("m_timeForNextMission", ref m_timeForNextMission);
        profile.SerialiseValue("m_timelineIndex", ref m_timelineIndex);
    }

    private void OnApplyTimeLapse(float dt)
    {
        // A value of zero or below means nothing is scheduled, so time lapses do nothing until
        // something sets a positive countdown.
        if (m_timeForNextMission > 0)
        {
            m_timeForNextMission -= dt;
            if (m_timeForNextMission <= 0)
            {
                GlobeSideMissionDataController globeMissions = GlobeSideMissionDataController.Instance();
                // After the timeline is used up, SetNextSideMissionTime pins the index to
                // Length+1, so only the target count decides. With three entries the index is 1, 2
                // and then 3 when each timeline mission fires, which always passes.
                if (m_timelineIndex <= m_startSideMissionTimeline.Length ||
                    globeMissions.GetNumActiveMissions() < m_targetNumSideMissions)
                {
                    if (!CreateMission())
                    {
                        // A failed placement retries 120 seconds later without advancing the
                        // timeline or picking a new interval.
                        m_timeForNextMission += 2 * 60;
                        return;
                    }
                }
                // This is reached even when the target count already holds, so the next check
                // still gets scheduled.
                SetNextSideMissionTime();
            }
        }
    }

    private void SetNextSideMissionTime()
    {
        if (m_timelineIndex < m_startSideMissionTimeline.Length)
        {
            // Timeline entries are minutes counted from the previous scheduling. With {8, 20, 32},
            // missions fire 480 s after start, then 1200 s later, then 1920 s after that.
            m_timeForNextMission = MathUtils.MinutesToSeconds(m_startSideMissionTimeline[m_timelineIndex]);
            ++m_timelineIndex;
        }
        else
        {
            // Keeping the index above Length makes the check in OnApplyTimeLapse fall through to
            // the active-mission target.
            m_timelineIndex = m_startSideMissionTimeline.Length + 1;
            float minBetweenMissions = MathUtils.MinutesToSeconds(m_minMinutesTimeBetweenSideMissions);
            float maxBetweenMissions = MathUtils.MinutesToSeconds(m_maxMinutesTimeBetweenSideMissions);
            // Stops scheduling when the scenario time left after the longest gap is under 15
            // minutes. For example, with a max of 1200 s and 2000 s remaining, 800 < 900, so the
            // countdown becomes -1.
            if (TimeData.Instance().GetTimeRemaining() - maxBetweenMissions < MathUtils.HoursToSeconds(0.25f))
            {
                Debug.Log("Not enough time for another side mission");
                m_timeForNextMission = -1;
                return;
            }

            m_timeForNextMission = UnityEngine.Random.Range(minBetweenMissions, maxBetweenMissions);
        }
    }

    private bool CreateMission()
    {
        List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
        // The scratch lists are static and reused, so they must be emptied before each fill.
        g_locationsScratch.Clear();
        g_activeCoordsScratch.Clear();

        // First pass: inactive side-mission sites become candidates, and infected or
        // outbreak-waiting locations of other types become origins.
        foreach (GlobeLocationData location in locations)
        {
            if (location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION)
            {
                if (!location.IsSideMissionActive())
                {
                    g_locationsScratch.Add(location);
                }
            }
            else if (location.IsInfected() || location.IsOutbreakWaiting())
            {
                g_activeCoordsScratch.Add(location.transform.position);
            }
        }

        if (g_activeCoordsScratch.Count > 0)
        {
            if (TryLocations(ref g_locationsScratch, ref g_activeCoordsScratch))
            {
                return true;
            }
        }

        // The lists are rebuilt because TryLocations removes each candidate it draws. The origins
        // are cleared so the second attempt uses only epicentres.
        g_locationsScratch.Clear();
        g_activeCoordsScratch.Clear();

        foreach (GlobeLocationData location in locations)
        {
            if (location.GetLocationType() == GlobeLocationData.eLocationType.SIDE_MISSION &&
                !location.IsSideMissionActive())
            {
                g_locationsScratch.Add(location);
            }
        }

        // If there's not any active origin locations, try an epicentre
        if (g_activeCoordsScratch.Count == 0)
        {
            for (int index = 0; index < OutbreakDataController.Instance().GetNumEpicentreLocations(); ++index)
            {
                g_activeCoordsScratch.Add(OutbreakDataController.Instance().GetEpicentreLocation(index).transform.position);
            }
        }

        if (g_activeCoordsScratch.Count > 0)
        {
            if (TryLocations(ref g_locationsScratch, ref g_activeCoordsScratch))
            {
                return true;
            }
        }

        Debug.LogWarning("Failed to find side mission location");
        return false;
    }

    /// <summary>
    /// Draws candidates at random and removes each one, so each is tried once. It accepts the first
    /// candidate within m_maxMissionAngle degrees of any origin whose mission creation succeeds.
    /// The angle is measured between position vectors from the world origin.
    /// </summary>
    private bool TryLocations(ref List<GlobeLocationData> potentialLocations, ref List<Vector3> activeCoords)
    {
        GlobeSideMissionDataController globeMissions = GlobeSideMissionDataController.Instance();

        while (g_locationsScratch.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, g_locationsScratch.Count);
            GlobeLocationData location = g_locationsScratch[index];
            g_locationsScratch.RemoveAt(index);
            Vector3 coord = location.transform.position;

            foreach (Vector3 originCoord in g_activeCoordsScratch)
            {
                float distance = Vector3.Angle(originCoord, coord);
                if (distance <= m_maxMissionAngle)
                {
                    // If creation fails, the same location is tried again for the next nearby
                    // origin.
                    if (globeMissions.CreateMission(location, m_firstMissionSpecIndex, m_lastMissionSpecIndex))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The spec index bounds are passed straight to GlobeSideMissionDataController.CreateMission.
    /// </summary>
    public int m_firstMissionSpecIndex;
    private int m_timelineIndex;
    public int m_lastMissionSpecIndex = 1000;

    public float m_minMinutesTimeBetweenSideMissions = 5;
    public float m_maxMinutesTimeBetweenSideMissions = 20;
    public int m_targetNumSideMissions = 3;
    public float m_maxMissionAngle = 20;
    /// <summary>
    /// Each entry is in minutes.
    /// </summary>
    public float[] m_startSideMissionTimeline = new float[] { 8, 20, 32 };

    /// <summary>
    /// This value is in seconds, and -1 means no mission is pending.
    /// </summary>
    private float m_timeForNextMission = -1;

    /// <summary>
    /// Static fields, so all instances share these buffers, preallocated for 128 entries.
    /// </summary>
    private static List<GlobeLocationData> g_locationsScratch = new List<GlobeLocationData>(128);
    private static List<Vector3> g_activeCoordsScratch = new List<Vector3>(128);
}
