/*
 * Entering the screen refreshes the player's regions and starts at the root region. Each region
 * change goes through SetCurrentRegion, which blanks the labels, rebuilds the pick list, spins the
 * globe and asks for that region's leaderboard; OnLeaderboardReceived then fills the labels from
 * the reply. m_currentRegion is the state they share: back climbs to its parent, and a reply for
 * any other region is dropped.
 */
using System.Text;
using UnityEngine;

// War points leaderboards by region: the region list drills down into sub-regions (RegionButton), the globe spins to
// the region and shows its scores, and the label lists the top scores and the player's rank.
internal class LeaderboardScreen : MonoBehaviour
{
	private SelectableLocationWidget m_regionList;
	private UILabel m_regionLabel;
	private UILabel m_scoresLabel;
	private UILabel m_playerRankLabel;
	/// <summary>
	/// Null until the first SetCurrentRegion; while it is null, every reply is dropped and back
	/// goes straight to MissionScreen.
	/// </summary>
	private RegionData m_currentRegion;

	private void Awake()
	{
		m_regionList = gameObject.GetComponentInChildren<SelectableLocationWidget>();
		m_regionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RegionLabel");
		m_scoresLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ScoresLabel");
		m_playerRankLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "RankLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		LeaderboardData.Instance().RefreshPlayerRegions();
		SetCurrentRegion(WorldLocationData.Instance().GetRootRegion());
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		if (LeaderboardGlobeRenderer.Instance() != null)
		{
			LeaderboardGlobeRenderer.Instance().Clear();
		}
	}

	public void SetCurrentRegion(RegionData region)
	{
		if (region == null)
		{
			// A null region changes nothing, so the current region and the labels stay as they
			// were.
			return;
		}

		m_currentRegion = region;

		if (m_regionLabel != null)
		{
			m_regionLabel.text = region.m_name;
		}
		// Blanked before the request, so a slow reply never leaves the previous region's scores on
		// screen.
		SetText(m_scoresLabel, string.Empty);
		SetText(m_playerRankLabel, string.Empty);

		// the sub-regions to pick from; a region without any keeps the list of its neighbours
		RegionData listed = region;
		if (region.GetChildCount() == 0)
		{
			RegionData parent = WorldLocationData.Instance().GetParentRegion(region.m_id);
			if (parent != null)
			{
				listed = parent;
			}
		}
		if (m_regionList != null)
		{
			m_regionList.Clear();
			for (int i = 0; i < listed.GetChildCount(); ++i)
			{
				RegionData child = listed.GetChild(i);
				m_regionList.Add(child, LeaderboardData.Instance().IsPlayerInRegion(child.m_id));
			}
		}

		if (GlobeController.Instance() != null)
		{
			GlobeController.Instance().AutoSpinToRegion(region);
		}

		LeaderboardData.Instance().RequestLeaderboard(region, OnLeaderboardReceived);
	}

	private void OnLeaderboardReceived(LeaderboardData.RegionLeaderboard leaderboard)
	{
		// Replies are matched by id: after picking region A and then B, a late reply for A is
		// ignored.
		if (m_currentRegion == null || leaderboard.m_id != m_currentRegion.m_id)
		{
			return;
		}

		if (LeaderboardGlobeRenderer.Instance() != null)
		{
			LeaderboardGlobeRenderer.Instance().ShowLeaderboard(leaderboard);
		}

		StringBuilder scores = new StringBuilder();
		foreach (LeaderboardData.Score score in leaderboard.m_scores)
		{
			// Ranks are shown counting from 1, so a rank of 0 prints as "1. name  12,345".
			scores.Append(score.GetRank() + 1).Append(". ").Append(score.GetPlayerName()).Append("  ").Append(NGUIUtils.GetNiceNumber(score.GetScore())).Append('\n');
		}
		// Trims the last newline; a leaderboard with no scores leaves the label empty.
		SetText(m_scoresLabel, scores.ToString().TrimEnd('\n'));

		LeaderboardData.Score playerScore = LeaderboardData.Instance().GetPlayersScore(leaderboard);
		// Without a player score, the rank label stays blank, as SetCurrentRegion left it.
		if (playerScore != null)
		{
			SetText(m_playerRankLabel, "#" + (playerScore.GetRank() + 1) + "  " + NGUIUtils.GetNiceNumber(playerScore.GetScore()));
		}
	}

	private void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}

	private void OnBackClicked()
	{
		RegionData parent = m_currentRegion != null ? WorldLocationData.Instance().GetParentRegion(m_currentRegion.m_id) : null;
		if (parent != null)
		{
			SetCurrentRegion(parent);
		}
		else
		{
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
	}
}
