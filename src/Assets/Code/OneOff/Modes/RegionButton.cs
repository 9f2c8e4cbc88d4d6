/*
 * Shows one region's name in a scrollable list, with a star when the player has a score there.
 * Drags are passed on to the enclosing list so it still scrolls. A press counts as a selection,
 * telling the enclosing leaderboard screen to switch to this region, only when no drag happened
 * between press and release.
 */
using UnityEngine;

internal class RegionButton : MonoBehaviour
{
	private LeaderboardScreen m_learderboardScreen;
	private UIScrollableList m_list;
	private RegionData m_region;
	private UILabel m_nameLabel;
	private GameObject m_star;
	private bool m_isPlayerInRegion;
	private bool m_isBeingDragged;
	private void Awake()
	{
		m_nameLabel = gameObject.GetComponentInChildren<UILabel>();
		m_star = GameObjectUtils.FindChildGameObject(transform, "Star");
	}
	private void Start()
	{
		m_learderboardScreen = GameObjectUtils.FindComponentInParents(transform, typeof(LeaderboardScreen)) as LeaderboardScreen;
		m_list = GameObjectUtils.FindComponentInParents(transform, typeof(UIScrollableList)) as UIScrollableList;
	}
	private void OnEnable()
	{
		// Reapplies the stored flag, because activating the whole button hierarchy also switches
		// the star on.
		m_star.SetActiveRecursively(m_isPlayerInRegion);
	}
	public void SetRegion(RegionData region, bool playerHasScoreInRegion)
	{
		m_region = region;
		m_nameLabel.text = region.m_name;
		m_isPlayerInRegion = playerHasScoreInRegion;
		m_star.SetActiveRecursively(m_isPlayerInRegion);
	}
	private void OnPress(bool down)
	{
		if (down)
		{
			// A new press clears the flag, so only a drag during this press cancels the selection.
			m_isBeingDragged = false;
		}
		else if (!m_isBeingDragged)
		{
			m_learderboardScreen.SetCurrentRegion(m_region);
		}
	}
	private void OnDrag(Vector2 delta)
	{
		m_isBeingDragged = true;
		m_list.OnDrag(delta);
	}
}
