/*
 * Seeds a cluster of potential outbreaks from a chosen city. StartPotentialOutbreak filters
 * eligible cities and narrows them with the epicentre-distance scorer, then the infection-distance
 * scorer. It then picks one at random. CreateOutbreaks spreads from that city along city links
 * until m_numOutbreaks locations are chosen or no candidates remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageStartPotentialOutbreak : MonoBehaviour
{
    public void StartPotentialOutbreak()
    {
        GlobeDataController globeData = GlobeDataController.Instance();
        List<GlobeLocationData> availableLocations = new List<GlobeLocationData>(128);
        foreach (GlobeLocationData loc in globeData.GetLocations())
        {
            if (loc.GetLocationType() == GlobeLocationData.eLocationType.CITY &&
                !loc.IsInfected() &&
                !loc.IsOutbreakWaitingOrInProgress() &&
                !loc.IsProtectionMission() &&
                !loc.IsAnyLinkedLocationPotentialOrZomPod())
            {
                availableLocations.Add(loc);
            }
        }

        // Returning here matters: ReduceToBestLocations leaves an empty list empty, and the random
        // pick below would then read index 0 of an empty list.
        if (availableLocations.Count == 0)
        {
            Debug.LogWarning("Failed to find potential start for " + name);
            return;
        }

        m_epicentreDistanceScore.ReduceToBestLocations(ref availableLocations);
        m_infectionDistanceScore.ReduceToBestLocations(ref availableLocations);

        // Pick one of the remaining
        int index = Random.Range(0, availableLocations.Count);
        // Integer Random.Range excludes its upper bound, so the index stays inside the list, which
        // the reductions leave non-empty.
        GlobeLocationData startLocation = availableLocations[index];

        CreateOutbreaks(startLocation);
    }

    void CreateOutbreaks(GlobeLocationData startLocation)
    {
        List<GlobeLocationData> usedLocations = new List<GlobeLocationData>(128);
        List<GlobeLocationData> availableLocations = new List<GlobeLocationData>(128);
        List<GlobeLocationData> chosenLocations = new List<GlobeLocationData>(m_numOutbreaks);

        startLocation.CreatePotentialOutbreak();
        chosenLocations.Add(startLocation);

        usedLocations.Add(startLocation);
        availableLocations.Add(startLocation);

        GlobeLocationData lastLocation = startLocation;
        // Each outer round takes up to m_maxLinkedLocations picks from the current pool, then
        // replaces the pool with the cities linked to the last chosen location. The first pool
        // holds only the start location, so that location is checked and removed before any
        // neighbours are considered.
        while (chosenLocations.Count < m_numOutbreaks && availableLocations.Count > 0)
        {
            for (int addedForLocation = 0; addedForLocation < m_maxLinkedLocations;)
            {
                if (availableLocations.Count <= 0 || chosenLocations.Count >= m_numOutbreaks)
                {
                    break;
                }

                int index = UnityEngine.Random.Range(0, availableLocations.Count);
                if (!availableLocations[index].IsInfected() &&
                    !availableLocations[index].IsOutbreakWaiting())
                {
                    lastLocation = availableLocations[index];
                    lastLocation.CreatePotentialOutbreak();
                    chosenLocations.Add(lastLocation);
                    ++addedForLocation;
                }
                // A candidate is removed whether or not it was chosen, so each inner loop ends
                // once the pool runs dry.
                availableLocations.RemoveAt(index);
            }
            startLocation = lastLocation;

            availableLocations.Clear();
            lastLocation.AddLinkedCitiesToList(ref availableLocations, ref usedLocations);
            usedLocations.AddRange(availableLocations);
        }
    }

    public int m_numOutbreaks = 3;

    public int m_maxLinkedLocations = 2;

    public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();
    public LocationScoreTools.ScoreLocationsByInfectionDistance m_infectionDistanceScore = new LocationScoreTools.ScoreLocationsByInfectionDistance();
}
