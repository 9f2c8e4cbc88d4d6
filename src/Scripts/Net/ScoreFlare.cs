/*
 * Places a marker on the globe at a score's position and toggles its child blip. It uses the
 * score's own longitude and latitude when present, else its region's.
 */
using UnityEngine;

internal class ScoreFlare : MonoBehaviour
{
    public float longC;
    public float latC;
    private GameObject m_blip;

    void Awake()
    {
        // Needs a child named "Blip"; the blip starts hidden.
        m_blip = base.transform.FindChild("Blip").gameObject;
        m_blip.SetActiveRecursively(false);
    }

    public void Init(LeaderboardData.Score score, int regionID)
    {
        if (score.HasLongLat())
        {
            longC = score.GetLong();
            latC = score.GetLat();
        }
        else
        {
            RegionData rd = WorldLocationData.Instance().GetRegion(regionID);
            longC = rd.m_long;
            latC = rd.m_lat;
        }

        Globe.Instance().SetOnGlobe(longC, latC, this.transform);
        // Each Init hides the blip again, so a reused flare starts without one.
        m_blip.SetActiveRecursively(false);
    }

    public void ShowBlip()
    {
        m_blip.SetActiveRecursively(true);
    }

    public void HideBlip()
    {
        m_blip.SetActiveRecursively(false);
    }

    public void SetFOVScale(float scale)
    {
        // Mathf.Lerp clamps scale to 0..1: 0 gives size 1, 0.5 gives 0.625, 1 gives 0.25.
        m_blip.transform.localScale = Vector3.one * Mathf.Lerp(1, 0.25f, scale);
    }
}
