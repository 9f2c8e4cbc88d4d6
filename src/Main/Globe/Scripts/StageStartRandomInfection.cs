/*
 * Infects a starting group of linked cities at scenario start. Uninfected cities are scored by
 * angle from the base and cut to those above 80% of the best. When infected locations already
 * exist, the survivors are rescored by distance to them, and one city is drawn at random from the
 * best run. Infection then spreads along city links, each new location taking the next level from
 * m_levels. Finally, every pair of newly infected locations is linked.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageStartRandomInfection : MonoBehaviour
{
    private void OnStartScenario()
    {
        // Find start position - the globe location closest to the base
        GlobeDataController globeData = GlobeDataController.Instance();
        List<GlobeLocationData> potentialStartLocations = new List<GlobeLocationData>(128);
        List<GlobeLocationData> infectedLocations = new List<GlobeLocationData>(64);
        foreach (GlobeLocationData loc in globeData.GetLocations())
        {
            // Infected locations of any type serve only as reference points for the second
            // scoring; only uninfected cities can start.
            if (loc.IsInfected())
            {
                infectedLocations.Add(loc);
            }
            else if (loc.GetLocationType() == GlobeLocationData.eLocationType.CITY)
            {
                potentialStartLocations.Add(loc);
            }
        }

        if (potentialStartLocations.Count == 0)
        {
            Debug.LogWarning("Failed to find potential start for " + name);
            return;
        }

        Vector3 basePosition = GlobeDataController.Instance().GetBasePosition();
        foreach (GlobeLocationData loc in potentialStartLocations)
        {
            float score = 0;

            float distanceFromBase = Vector3.Angle(loc.transform.position, basePosition);
            score += m_scoreForBaseAngle.Evaluate(distanceFromBase);

            loc.SetSortScore(score);
        }

        potentialStartLocations.Sort(GlobeLocationData.SortByScore);

        // Unlike ReduceToBestLocations there is no 0.1 margin, so with a top score of 0 every
        // other location is at or below 0 and only the first is kept.
        float minScore = potentialStartLocations[0].GetSortScore() * 0.8f;

        int selectionSize = 1;
        for (; selectionSize < potentialStartLocations.Count; ++selectionSize)
        {
            if (potentialStartLocations[selectionSize].GetSortScore() <= minScore)
            {
                break;
            }
        }

        potentialStartLocations.RemoveRange(selectionSize, potentialStartLocations.Count - selectionSize);

        // With no infected locations, the base-angle scores stay in place and the re-sort below
        // works on them again.
        if (infectedLocations.Count > 0)
        {
            // Sort by distance to previous infected areas
            foreach (GlobeLocationData loc in potentialStartLocations)
            {
                // Go through all infected locations and work out the closest one
                float infectionDistance = 180;
                foreach (GlobeLocationData infectedLocation in infectedLocations)
                {
                    // Distance here is Quaternion.Angle between location coordinates, not
                    // Vector3.Angle between positions; 180 is the starting bound.
                    infectionDistance = Mathf.Min(infectionDistance, Quaternion.Angle(loc.GetCoords(), infectedLocation.GetCoords()));
                }

                float score = m_scoreForNearestInfectionAngle.Evaluate(infectionDistance);
                loc.SetSortScore(score);
            }
        }

        // Now find the new minimum value
        potentialStartLocations.Sort(GlobeLocationData.SortByScore);
        minScore = potentialStartLocations[0].GetSortScore() * 0.8f;

        // This second cut only limits the random draw; the list itself is not trimmed.
        selectionSize = 1;
        for (; selectionSize < potentialStartLocations.Count; ++selectionSize)
        {
            if (potentialStartLocations[selectionSize].GetSortScore() <= minScore)
            {
                break;
            }
        }

        GlobeLocationData startLocation = null;
        // For example, sorted scores 1.0, 0.9 and 0.7 give a threshold of 0.8 and a selectionSize
        // of 2, so the index is drawn from 0 or 1.
        int index = UnityEngine.Random.Range(0, selectionSize);
        startLocation = potentialStartLocations[index];

        List<GlobeLocationData> usedLocations = new List<GlobeLocationData>(128);
        List<GlobeLocationData> availableLocations = new List<GlobeLocationData>(128);
        List<GlobeLocationData> chosenLocations = new List<GlobeLocationData>(m_levels.Length);

        // m_levels must have at least one entry, because its first value is read unconditionally.
        // Its length sets the most locations that can be infected.
        startLocation.Infect(m_levels[0]);
        chosenLocations.Add(startLocation);

        usedLocations.Add(startLocation);
        availableLocations.Add(startLocation);

        GlobeLocationData lastLocation = startLocation;
        int chosenIndex = 1;
        // Each round infects up to m_maxLinkedLocations cities from the current pool, then builds
        // a new pool from the cities linked to the last infected one. Spreading stops when the
        // levels or the candidates run out.
        while (chosenIndex < m_levels.Length && availableLocations.Count > 0)
        {
            for (int numThisLocation = 0; numThisLocation < m_maxLinkedLocations; )
            {
                if (availableLocations.Count <= 0 || chosenIndex >= m_levels.Length)
                {
                    break;
                }

                int locIndex = UnityEngine.Random.Range(0, availableLocations.Count);
                if (!availableLocations[locIndex].IsInfected())
                {
                    lastLocation = availableLocations[locIndex];
                    lastLocation.Infect(m_levels[chosenIndex]);
                    chosenLocations.Add(lastLocation);
                    ++chosenIndex;
                    ++numThisLocation;
                }
                availableLocations.RemoveAt(locIndex);
            }
            startLocation = lastLocation;

            availableLocations.Clear();
            lastLocation.AddLinkedCitiesToList(ref availableLocations, ref usedLocations);
            usedLocations.AddRange(availableLocations);
        }

        for (int infectedIndex = 0; infectedIndex < chosenLocations.Count; ++infectedIndex)
        {
            GlobeLocationData infectedLoc = chosenLocations[infectedIndex];

            // Put in links to all other infected locations
            for (int otherIndex = infectedIndex + 1; otherIndex < chosenLocations.Count; ++otherIndex)
            {
                // Each unordered pair is linked once: 3 chosen locations give the links 0-1, 0-2
                // and 1-2.
                infectedLoc.InfectLinkToLocation(chosenLocations[otherIndex]);
            }

            Debug.Log(name + " infecting " + infectedLoc.GetLocationName());
        }
    }

    public float[] m_levels;

    public int m_maxLinkedLocations = 2;

    public NormalisedAnimationCurve m_scoreForBaseAngle = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_scoreForNearestInfectionAngle = new NormalisedAnimationCurve();
}
