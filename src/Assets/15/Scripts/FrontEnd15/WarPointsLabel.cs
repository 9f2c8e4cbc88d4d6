/*
 * Shows the player's points, animating over one second to each new value that Update sees, and
 * opens the leaderboard screen when clicked.
 */
using UnityEngine;

class WarPointsLabel : MonoBehaviour
{
	UILabel m_label;
	UILabelNumberTicker m_numberTicker;
	int m_showingNum;
	
	void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();

		m_numberTicker = gameObject.AddComponent<UILabelNumberTicker>();
		m_numberTicker.m_time = 1.0f;
		m_numberTicker.Set( PlayerData15.Instance().GetPoints() );
		
		m_showingNum = PlayerData15.Instance().GetPoints();
	}
	
	void Update()
	{
		int points = PlayerData15.Instance().GetPoints();
		if(m_showingNum!=points)
		{
			m_numberTicker.Go( m_showingNum, points );
			m_showingNum = points;
		}
	}
	
	void OnClick()
	{
		// The click is ignored during the tutorial, when no stage is in progress, or when there is
		// no front-end state controller.
		if(FrontEndStateController.Instance()!=null && !GameStateDataController.Instance().IsTutorial() && GameStateDataController.Instance().IsStageInProgress())
		FrontEndStateController.Instance().TransitionToNewScreen("LeaderboardScreen");
	}
}
