/*
 * Picks a city that passes the same eligibility checks as StageStartPotentialOutbreak and turns it
 * into a potential outbreak. Candidates pass three chained reductions: by epicentre distance, by
 * infection distance and by link count. An early exit applies when even the best epicentre score
 * is below m_minimumEpicentreScore, and null means nothing was created. The three scorers and the
 * minimum are saved and loaded under a path named by the caller.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StartPotentialOutbreakParams
{
    public float m_minimumEpicentreScore = 0;
    public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();
    public LocationScoreTools.ScoreLocationsByInfectionDistance m_infectionDistanceScore = new LocationScoreTools.ScoreLocationsByInfectionDistance();
    public LocationScoreTools.ScoreLocationsByNumLinks m_locationLinksScore = new LocationScoreTools.ScoreLocationsByNumLinks();

    public void SaveToProfile(string curveName, SaveProfileUtil profile)
    {
        profile.PushPath(curveName);

        m_epicentreDistanceScore.SaveToProfile("m_epicentreDistanceScore", profile);
        m_infectionDistanceScore.SaveToProfile("m_infectionDistanceScore", profile);
        m_locationLinksScore.SaveToProfile("m_locationLinksScore", profile);
        profile.SerialiseValue("m_minimumEpicentreScore", ref m_minimumEpicentreScore);

        profile.PopPath();
    }

    public void LoadFromProfile(string curveName, LoadProfileUtil profile)
    {
        profile.PushPath(curveName);

        m_epicentreDistanceScore.LoadFromProfile("m_epicentreDistanceScore", profile);
        m_infectionDistanceScore.LoadFromProfile("m_infectionDistanceScore", profile);
        m_locationLinksScore.LoadFromProfile("m_locationLinksScore", profile);
        profile.SerialiseValue("m_minimumEpicentreScore", ref m_minimumEpicentreScore);

        profile.PopPath();
    }

    public GlobeLocationData CreatePotentialOutbreak()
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

        if (availableLocations.Count == 0)
        {
            Debug.LogWarning("Failed to find potential start position");
            return null;
        }

        m_epicentreDistanceScore.ReduceToBestLocations(ref availableLocations);

        // The score read here is still the epicentre-distance score, because the next reductions
        // overwrite each location's sort score. After sorting, index 0 holds the best candidate,
        // so failing here means none can pass. For example, with a minimum of 0.5, a best score of
        // 0.4 returns null.
        if (availableLocations[0].GetSortScore() < m_minimumEpicentreScore)
        {
            return null;
        }

        // Order matters: each reduction only ranks the survivors of the previous one.
        m_infectionDistanceScore.ReduceToBestLocations(ref availableLocations);
        m_locationLinksScore.ReduceToBestLocations(ref availableLocations);

        if (availableLocations.Count == 0)
        {
            return null;
        }

        // Pick one of the remaining
        int index = Random.Range(0, availableLocations.Count);
        GlobeLocationData newOutbreak = availableLocations[index];

        // The outbreak is created only after all checks, so a null return leaves the globe
        // unchanged.
        newOutbreak.CreatePotentialOutbreak();
        return newOutbreak;
    }
}
