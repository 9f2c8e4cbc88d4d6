/*
 * Shows the rewards for a finished protection mission and grants them. Init looks up the mission
 * spec by the location's index, labels the location, hides the unlock item and calls CountUp,
 * which starts a counting ticker per reward, awards each amount to the player and marks the
 * mission finished. Continue hides the dialog and then runs the optional callback.
 */
using UnityEngine;

class ProtectMissionSuccessDialog : MonoBehaviour 
{
	private ContinueCallback	m_callback;
	public float				m_countUpTime = 3.0f;
	public ProtectMissionSuccessDialog()
	{
	}

	public void Init(GlobeLocationData location, ContinueCallback callback)
	{
		GlobeProtectionMissionData missionSpec = GlobeProtectionMissionDataController.Instance().GetMissionSpec(location.GetProtectionMissionSpecIndex());
	
		m_callback = callback;

		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");	
		locationLabel.text = location.GetLocationName();

		// hide unlocks
		GameObject unlockGO = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item"); 
		unlockGO.SetActiveRecursively(false);

		CountUp(location, missionSpec);
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	private UILabelNumberTicker StartTicker(string labelName, int target)
	{
		UILabelNumberTicker ticker = GameObjectUtils.GetChildComponent<UILabelNumberTicker>(transform, labelName);
		ticker.Go(0, target);
		return ticker;
	}

	void CountUp(GlobeLocationData location, GlobeProtectionMissionData missionData)
	{
		UILabelNumberTicker pointsTicker = StartTicker("PointsLabel", (int)WarPointParams.Instance().m_warpointsPerProtectionMission);
		// Rewards are granted as the tickers start, so the player has them even if the dialog is
		// closed before counting ends.
		PlayerData15.Instance().AwardPoints((int)WarPointParams.Instance().m_warpointsPerProtectionMission);

		// The credits ticker counts to the awarded amount times 1000: 3 credits count up to 3000
		// while 3 are awarded.
		UILabelNumberTicker creditsTicker = StartTicker("CreditsLabel", missionData.m_numCredits * 1000);
		PlayerData15.Instance().AwardCredits(missionData.m_numCredits);
		
		UILabelNumberTicker researchTicker = StartTicker("ResearchLabel", missionData.m_numResearchPoints);
		PlayerData15.Instance().AwardResearchPoints(missionData.m_numResearchPoints);

		UILabelNumberTicker r2Ticker = StartTicker("R2Label", missionData.m_numZomberries);
		PlayerData15.Instance().AwardZomberries(missionData.m_numZomberries, "Protection Mission");

		missionData.MissionFinished(location);
	}

	void OnContinueClicked()
	{
		gameObject.SetActiveRecursively(false);	
		if (m_callback != null)
		{
			m_callback();
		}
	}
}
