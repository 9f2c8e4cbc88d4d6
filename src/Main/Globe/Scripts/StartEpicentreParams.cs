/*
 * Chooses and registers a new epicentre. Every city that is not already an epicentre is scored by
 * angular distance to the base and the existing epicentres, and the best run is kept. One of these
 * is drawn at random, added to the outbreak data and returned; null is returned when no candidate
 * exists.
 */
using UnityEngine;

[System.Serializable]
public class StartEpicentreParams
{
    public LocationScoreTools.ScoreLocationsByEpicentreDistance m_epicentreDistanceScore = new LocationScoreTools.ScoreLocationsByEpicentreDistance();

    public GlobeLocationData CreateEpicentre()
    {
        GlobeDataController globeData = GlobeDataController.Instance();
        OutbreakDataController outbreakData = OutbreakDataController.Instance();

        System.Collections.Generic.List<GlobeLocationData> availableLocations = new System.Collections.Generic.List<GlobeLocationData>(128);
        foreach (GlobeLocationData loc in globeData.GetLocations())
        {
            if (loc.GetLocationType() == GlobeLocationData.eLocationType.CITY &&
                !outbreakData.IsEpicentre(loc))
            {
                availableLocations.Add(loc);
            }
        }

        if (availableLocations.Count == 0)
        {
            Debug.LogWarning("Failed to find potential start position");
            return null;
        }

        // Scores stay on the locations, so the score logged below is the epicentre-distance score.
        m_epicentreDistanceScore.ReduceToBestLocations(ref availableLocations);

        // Pick one of the remaining
        int index = Random.Range(0, availableLocations.Count);
        GlobeLocationData loc2 = availableLocations[index];
        Debug.Log("CREATED EPICENTRE " + loc2.name + " score=" + loc2.GetSortScore(), loc2);
        outbreakData.AddEpicentreLocation(loc2);
        return loc2;
    }
}
