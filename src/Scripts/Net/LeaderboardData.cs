/*
 * Caches leaderboards fetched by a LeaderboardController, which Awake adds to the same GameObject,
 * and exposes the cache through a static Instance. Two dictionaries keyed by leaderboard id hold
 * the requested region leaderboards and the player's own region leaderboards; the controller fills
 * them through AddLeaderboard and AddPlayerLeaderboard. RegionLeaderboard holds a ranked Score
 * list plus a queue of pending activity that is merged in and re-ranked on demand. Requests return
 * at once, and the RequestLeaderboard callback runs later from AddLeaderboard when replies arrive.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Maintains a cache of the leaderboards that we have got from the server
/// </summary>
public class LeaderboardData : MonoBehaviour
{
    /// <summary>
    /// One leaderboard: m_scores is the ranked list, m_activity is a first-in-first-out queue of
    /// scores waiting to be merged, and m_playerScore is the local player's own entry.
    /// </summary>
    public class RegionLeaderboard
    {
        public enum eScoreType
        {
            WAR_POINTS,
            UNKNOWN,
        }
		
		public eScoreType m_scoreType = eScoreType.WAR_POINTS;

		public int m_id = -1;
		public string m_name = "unnamed";
		public string m_desc = "nodesc";
		public int m_timestamp = -1;
		
		public List<Score> m_scores = new List<Score>(16);
		public List<Score> m_activity = new List<Score>(128);
		public Score m_playerScore = null;
		
        public int GetNumActivityToApply()
        {
            return m_activity.Count;
        }

        public void ApplyAllActivity()
        {
            ApplyActivity(m_activity.Count);
        }

        /// <summary>
        /// Merges the oldest num activity entries, then sorts and re-ranks once. num must not
        /// exceed m_activity.Count, because each step reads index 0.
        /// </summary>
        public void ApplyActivity(int num)
        {
            for (int a = 0; a < num; ++a)
            {
                ApplyNextActivity();
            }

            this.SortScores();
        }

		/// <summary>
		/// Takes the oldest activity entry and either replaces the score with the same player token
		/// or appends it. Ranks stay stale until SortScores runs.
		/// </summary>
		public Score ApplyNextActivity()
		{
			int index = FindPlayerScoreIndex(m_activity[0].GetPlayerToken());
			
			Score score = m_activity[0];
			
			// if the player isn't currently in the list then add them
			if( index != -1)
			{
				m_scores[index] = score;
			}
			else
			{
				m_scores.Add(score);
			}
			
			// remove the first piece of activity as we have now applied it.
			m_activity.RemoveAt(0);
			
            return score;
        }

        /// <summary>
        /// Linear search by player token; returns -1 when the token is absent.
        /// </summary>
        private int FindPlayerScoreIndex(string playerToken)
        {
            int n = m_scores.Count;
            for (int i = 0; i < n; ++i)
            {
                if (m_scores[i].GetPlayerToken() == playerToken)
                {
                    return i;
                }
            }

            return -1;
        }
		
		/// <summary>
		/// Orders scores highest first and sets each rank to its 0-based position. For example,
		/// 500, 900 and 700 become 900 (rank 0), 700 (rank 1) and 500 (rank 2). List.Sort is not
		/// stable, so equal scores may swap places.
		/// </summary>
		public void SortScores()
		{
			// sort by score
			m_scores.Sort(SortScores);
			
			// assign rank based on score
			for( int i = 0, n = m_scores.Count ; i < n ; ++i) 
			{
				m_scores[i].SetRank(i);
			}
		}
		
        /// <summary>
        /// Covers every score, including those without a position, which contribute their stored
        /// coordinates of 0. With no scores, the outputs keep the float.MaxValue and float.MinValue
        /// starting values.
        /// </summary>
        public void GetLongLatBounds(out float minLong, out float maxLong, out float minLat, out float maxLat)
        {
            minLong = float.MaxValue;
            maxLong = float.MinValue;
            minLat = float.MaxValue;
            maxLat = float.MinValue;

            for (int a = 0 ; a < m_scores.Count ; ++a) 
			{
                Score score = m_scores[a];
                minLong = Mathf.Min(minLong, score.GetLong());
                maxLong = Mathf.Max(maxLong, score.GetLong());
                minLat = Mathf.Min(minLat, score.GetLat());
                maxLat = Mathf.Max(maxLat, score.GetLat());
            }
        }
		
		/// <summary>
		/// Returns 1 when a scores lower than b, which puts higher scores first.
		/// </summary>
		private static int SortScores(Score a, Score b)
		{
			int ascore = a.GetScore();
			int bscore = b.GetScore();
			
			if( ascore < bscore )
			{
				return 1;
			}
			else if( ascore > bscore )
			{
				return -1;
			}
			
			return 0;
		}
    }
		
	/// <summary>
	/// All fields are set by the constructor; only the rank can change later, through SetRank.
	/// </summary>
	public class Score
	{
		private string m_playerName;
		private string m_playerToken;
		private int m_rank;
		private int m_score;
		private float m_long;
		private float m_lat;
		private bool m_hasLongLat;

		public Score(string playerToken, string playerName, int rank, int score, float longC, float latC, bool hasLongLat)
		{
			m_playerToken = playerToken;
			m_playerName = playerName;
			m_score = score;
			m_rank = rank;
			
			m_long = longC;
			m_lat = latC;
			
			m_hasLongLat = hasLongLat;
		}

		public string GetPlayerToken()
		{
			return m_playerToken;
		}

		public string GetPlayerName()
		{
			return m_playerName;
		}
		
		public int GetRank()
		{
			return m_rank;
		}
		
		public void SetRank(int rank)
		{
			m_rank = rank;
		}

		public int GetScore()
		{
			return m_score;
		}
		
		public float GetLat()
		{
			return m_lat;
		}
		
		public float GetLong()
		{
			return m_long;
		}
		
		public bool HasLongLat()
		{
			return m_hasLongLat;
		}
	}
	
	private LeaderboardController m_leaderboardController;
    /// <summary>
    /// Keyed by RegionLeaderboard.m_id; a later leaderboard with the same id replaces the earlier
    /// one.
    /// </summary>
    private Dictionary<int, RegionLeaderboard> m_leaderboards = new Dictionary<int, RegionLeaderboard>(32);
	private Dictionary<int, RegionLeaderboard> m_playerLeaderboards = new Dictionary<int, RegionLeaderboard>(32);
	
    public delegate void RequestLeaderboardCallback(RegionLeaderboard leaderboard);
	
	/// <summary>
	/// Only the latest RequestLeaderboard callback is kept. It stays set after it fires and is
	/// called for every leaderboard that AddLeaderboard receives.
	/// </summary>
	private RequestLeaderboardCallback m_readCallback;
	
	#region singleton
	private static LeaderboardData g_instance = null;

	public static LeaderboardData Instance()
	{
		return g_instance;
	}
	
	/// <summary>
	/// Instance returns null until some Awake has run, and the last instance to wake replaces any
	/// earlier one.
	/// </summary>
	void Awake()
	{
		g_instance = this;

		m_leaderboardController = gameObject.AddComponent<LeaderboardController>();
	}
	#endregion
	
	/// <summary>
	/// Identifies the player by device id and the given name. Uploads use the token that this
	/// request stores.
	/// </summary>
	public void Initialise(string playerName)
	{
		LeaderboardController.InitData initData = new LeaderboardController.InitData();
		initData.name = playerName;
		initData.identity = SystemInfo.deviceUniqueIdentifier;
		
		m_leaderboardController.Init(initData);
	}
	
	/// <summary>
	/// Uploads a level_complete event with the score as war_points and experience 0. It is skipped
	/// unless the location status is SUCCESSFULL and AntiPiracy.IsPirateCopy is false. Coordinates
	/// use the invariant culture, so the decimal separator does not depend on device settings.
	/// </summary>
	public void UploadNewScore(int score)
	{
		// only upload scores if there is a legitimate location
		if (LocationController.Instance().GetStatus() != LocationController.eStatus.SUCCESSFULL)
		{
			Debug.Log("UploadNewScore - not uploading as we don't have a real location to use");
			return;
		}
		
		if(AntiPiracy.IsPirateCopy() == true)
		{
			Debug.Log("UploadNewScore - not uploading as pirate version found");
			return;
		}
		
		LeaderboardController.WriteData jsonData = new LeaderboardController.WriteData();
		jsonData.type = "level_complete";
		
		jsonData.timeStamp = CurrentTime.GetCurrentTimeInSeconds().ToString();
		jsonData.experience = "0";
		jsonData.war_points = score.ToString();
		jsonData.latitude = LocationController.Instance().GetLatitude().ToString(CultureInfo.InvariantCulture);
		jsonData.longitude = LocationController.Instance().GetLongitude().ToString(CultureInfo.InvariantCulture);					
		
		m_leaderboardController.Write(jsonData);
	}	
	
	public void RequestLeaderboard(RegionData region, RequestLeaderboardCallback callback)
	{
		m_readCallback = callback;
		m_leaderboardController.Read(region);
	}
	
	public bool IsBusy()
	{
		return m_leaderboardController.IsBusy;
	}
	
	public void RefreshPlayerRegions()
	{
		m_leaderboardController.RefreshPlayerRegions();
	}
	
	public delegate void RequestActivityCallback(RegionLeaderboard leaderboard);
	/// <summary>
	/// Fills the cached leaderboard's activity queue and hands it back at once. An unknown id only
	/// logs the ids held in the cache.
	/// </summary>
	public void RequestActivity(int id, RequestActivityCallback callback)
	{
		if( m_leaderboards.ContainsKey(id) )
		{
			RegionLeaderboard lb = m_leaderboards[id];
			CreateFakeActivity(lb);
			if( callback != null )
			{
				callback(lb);
			}
		}
		else
		{			
			Debug.LogWarning("Leaderboard " + id + " doesn't exist. Leaderboards in cache are:");
			foreach(KeyValuePair<int, RegionLeaderboard> kvp in m_leaderboards)
			{
				Debug.LogWarning("  " + kvp.Key + " = " + kvp.Value.m_id);
			}
		}
	}
	
	/// <summary>
	/// Adds five generated scores at child-region coordinates, or at the region's own coordinates
	/// when a child is null. Because points accumulates, each entry outscores the one before; rolls
	/// of 20000 and 30000 give 20000, then 50000. A region with no children gets none.
	/// </summary>
	private void CreateFakeActivity(RegionLeaderboard leaderboard)
	{
		RegionData region = WorldLocationData.Instance().GetRegion(leaderboard.m_id);
		if(region.GetChildCount() == 0)
		{
			return;
		}
		// now create 5 random scores which are within this region
		int points = 0;
		for(int i = 0 ; i < 5 ; ++i)
		{
			int regionIndex = Random.Range(0, region.GetChildCount()-1);
			RegionData r = region.GetChild(regionIndex);
			
			float lon;
			float lat;
			if( r != null )
			{
				lon = r.m_long;
				lat = r.m_lat;
			}
			else
			{
				lon = region.m_long;
				lat = region.m_lat;
			}
			
			points += Random.Range(10000, 100000);
			// Tokens are "0" to "4", and ApplyNextActivity matches them against existing tokens.
			// All five entries share one name, built from the current score count.
			Score s = new Score(i.ToString(), "Player " + leaderboard.m_scores.Count, -1, points, lon, lat, true);
			leaderboard.m_activity.Add(s);
		}
	}
	
	public void AddLeaderboard(RegionLeaderboard lb)
	{
		m_leaderboards[lb.m_id] = lb;
        if (m_readCallback != null)
        {
            m_readCallback(lb);
        }
	}
	
	public void AddPlayerLeaderboard(RegionLeaderboard leaderboard)
	{
		m_playerLeaderboards[leaderboard.m_id] = leaderboard;
	}
	
	public bool IsPlayerInRegion(int id)
	{
		return m_playerLeaderboards.ContainsKey(id);
	}

	public Score GetPlayersScore(RegionLeaderboard leaderboard)
	{
		RegionLeaderboard lb;
		if( m_playerLeaderboards.TryGetValue(leaderboard.m_id, out lb) ) 
		{
			return lb.m_playerScore;
		}
		return null;
	}
	
	/// <summary>
	/// Picks one player leaderboard at random. The integer Random.Range excludes its upper bound,
	/// so num is always a valid index.
	/// </summary>
	public RegionLeaderboard GetRandomPlayerLeadederboard()
	{
		if( m_playerLeaderboards.Count == 0 )
		{
			return null;
		}
		int num = Random.Range(0, m_playerLeaderboards.Count);
		List<RegionLeaderboard> lb = new List<RegionLeaderboard>(m_playerLeaderboards.Values);
		RegionLeaderboard rlb = lb[num];
		return rlb;
	}
	
	/// <summary>
	/// Returns the larger of the longitude and latitude spans covering the cached leaderboard's
	/// scores plus the player's own score for the same id. For example, longitudes -1..2 and
	/// latitudes 50..51 give 3. If neither cache holds the id, the starting values give a negative
	/// result.
	/// </summary>
	public float GetMaxBounds(int id)
	{
		float minLong = float.MaxValue;
		float maxLong = float.MinValue;
		float minLat = float.MaxValue;
		float maxLat = float.MinValue;
		
		RegionLeaderboard lb;
		if( m_leaderboards.TryGetValue(id, out lb) ) 
		{
			lb.GetLongLatBounds(out minLong, out maxLong, out minLat, out maxLat);
		}
		
		RegionLeaderboard rlb;
		if( m_playerLeaderboards.TryGetValue(id, out rlb) )
		{
			Score s = rlb.m_playerScore;
			
			minLong = Mathf.Min(minLong, s.GetLong());
			maxLong = Mathf.Max(maxLong, s.GetLong());
			minLat = Mathf.Min(minLat, s.GetLat());
			maxLat = Mathf.Max(maxLat, s.GetLat());
		}
		
		return Mathf.Max(maxLong-minLong, maxLat-minLat);
	}
}
