using UnityEngine;

// The briefing shown when a stage starts: which stage, where, and how long until doomsday.
// Reset fills it in for the stage just loaded; Continue starts the stage's clock and goes to the mission screen.
class StageIntroScreen : MonoBehaviour
{
	UILabel m_stageLabel;
	UILabel m_locationLabel;
	UILabel m_timeLabel;

	void Awake()
	{
		m_stageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "StageLabel");
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");
		m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeLabel");
	}

	public void Reset()
	{
		if (m_stageLabel == null && m_locationLabel == null && m_timeLabel == null)
		{
			Awake();
		}

		int stageNumber = GameStateDataController.Instance().GetCurrentStageIndex() + 1;
		if (m_stageLabel != null)
		{
			m_stageLabel.text = string.Empty + stageNumber;
		}

		if (m_locationLabel != null)
		{
			m_locationLabel.text = PlayerLocationData.Instance().GetCampaignLocationName();
		}

		if (m_timeLabel != null)
		{
			m_timeLabel.text = NGUIUtils.GetNiceTimeHoursMinutes(TimeData.Instance().GetTimeRemaining());
		}
	}

	void OnTransitionToScreenStarted()
	{
		Reset();
	}

	void OnContinueClicked()
	{
		// the stage select screen stopped the globe's clock
		FETimeManager.Instance().enabled = true;
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}
}
