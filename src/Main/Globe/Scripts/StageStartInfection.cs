/*
 * Holds serialised start-infection entries, each a location name with an infection level, and
 * answers whether a globe location's object name matches any entry.
 */
using System;
using UnityEngine;

public class StageStartInfection : MonoBehaviour
{
    [Serializable]
    public class ZomPodParams
    {
        public string m_locationName = string.Empty;
        public float m_infectionLevel = 0.5f;
    };

    public ZomPodParams[] m_startInfections;

    public void AddLocation(GlobeLocation location)
    {
    }

    /// <summary>
    /// Needs an exact name match; an empty array gives false.
    /// </summary>
    bool IsStartLocation(GlobeLocation location)
    {
        foreach (ZomPodParams zomPodParams in m_startInfections)
        {
            if (location.name == zomPodParams.m_locationName)
            {
                return true;
            }
        }

        return false;
    }

    private void OnStartScenario()
    {
    }

    void CreateInfections()
    {
    }
}
