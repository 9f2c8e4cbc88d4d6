/*
 * Keeps pools of score markers under this object and places one marker for each leaderboard score
 * on the globe. Awake runs first: it records the static instance and builds one player marker, a
 * pool of 64 score flares and 8 activity markers, all inactive. ShowLeaderboard sends the flares
 * in use back to the pool through Clear, then moves one flare per score into the used list and
 * initializes it. The index-based accessors read that list, so index i is the i-th score of the
 * last leaderboard shown.
 */
using System.Collections.Generic;
using UnityEngine;

internal class LeaderboardGlobeRenderer : MonoBehaviour
{
    public GameObject m_playerScorePrefab;
    public GameObject m_otherPlayerScorePrefab;
    public GameObject m_activityPrefab;
    /// <summary>
    /// Set in Awake, so Instance returns null until this component has woken.
    /// </summary>
    private static LeaderboardGlobeRenderer g_instance = null;
    private ScoreFlare m_playerScore;
	/// <summary>
	/// The capacity given here sets the pool size: Awake fills the available list until Count
	/// reaches Capacity, creating 64 flares.
	/// </summary>
	private List<ScoreFlare> m_usedPlayerScores = new List<ScoreFlare>(64);
    private List<ScoreFlare> m_availablePlayerScores = new List<ScoreFlare>(64);

    private List<ScoreActivity> m_activity = new List<ScoreActivity>(8);
	
    public static LeaderboardGlobeRenderer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;

        GameObject p = Instantiate(m_playerScorePrefab) as GameObject;
        p.transform.parent = this.transform;
        p.transform.localScale = Vector3.one;
        m_playerScore = p.GetComponent<ScoreFlare>();
        p.SetActiveRecursively(false);

        while (m_availablePlayerScores.Count < m_availablePlayerScores.Capacity)
        {
            GameObject o = Instantiate(m_otherPlayerScorePrefab) as GameObject;
            o.transform.parent = this.transform;
            o.transform.localRotation = Quaternion.identity;
            o.transform.localScale = Vector3.one;
            // Flares take this object's layer on every child so they draw with it.
            GameObjectUtils.SetLayersRecursive(o.transform, this.gameObject.layer);
            m_availablePlayerScores.Add(o.GetComponent<ScoreFlare>());
            o.SetActiveRecursively(false);
        }

        // With a capacity of 8, eight activity markers are built, so at most eight can be shown at
        // once.
        while (m_activity.Count < m_activity.Capacity)
        {
            GameObject a = Instantiate(m_activityPrefab) as GameObject;
            a.transform.parent = this.transform;
            a.transform.localRotation = Quaternion.identity;
            a.transform.localScale = Vector3.one;
            GameObjectUtils.SetLayersRecursive(a.transform, this.gameObject.layer);
            m_activity.Add(a.GetComponent<ScoreActivity>());
            a.SetActiveRecursively(false);
        }
    }

    public void ShowLeaderboard(LeaderboardData.RegionLeaderboard leaderboard)
    {
        Clear();

        foreach(LeaderboardData.Score s in leaderboard.m_scores)
        {
            // Takes the front flare of the pool; Clear above has returned every used flare, so all
            // 64 are available when the loop starts.
            ScoreFlare re = m_availablePlayerScores[0];
            m_availablePlayerScores.RemoveAt(0);
			m_usedPlayerScores.Add(re);
            re.gameObject.SetActiveRecursively(true);
            re.Init(s, leaderboard.m_id);
        }
    }

    public void ShowActivity(LeaderboardData.Score score)
    {
        foreach (ScoreActivity a in m_activity)
        {
			// The first inactive marker is reused; if all eight are active, the method returns
			// without showing this score.
			if (a.gameObject.active == false)
            {
                a.gameObject.SetActiveRecursively(true);
                a.Init(score);
                return;
            }
        }
    }
    
    public void Clear()
    {
		foreach(ScoreFlare f in m_usedPlayerScores)
		{
			f.gameObject.SetActiveRecursively(false);
			// Returned flares go back into the pool in the order they were used.
			m_availablePlayerScores.Add(f);
		}
		m_usedPlayerScores.Clear();
    }

    public int GetNumScores()
    {
        return m_usedPlayerScores.Count;
    }

    /// <summary>
    /// i follows the order of m_scores in the last ShowLeaderboard call.
    /// </summary>
    public Vector3 GetScorePosition(int i)
    {
        return m_usedPlayerScores[i].transform.position;
    }

    public void ShowBlip(int i)
    {
        m_usedPlayerScores[i].ShowBlip();
    }

    public void HideBlip(int i)
    {
        m_usedPlayerScores[i].HideBlip();
    }

    public void SetFOVScale(int i, float scale)
    {
        m_usedPlayerScores[i].SetFOVScale(scale);
    }
}
