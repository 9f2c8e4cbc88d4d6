/*
 * Gives the rewards widget the setup rewards scaled by the mode's reward percentage, or null when
 * the mission has none, plus whether the result is anything but a failure. It then waits for the
 * widget to finish, hides itself and tells the screen to move on.
 */
using UnityEngine;
using System.Collections;

public class RewardsPanel : MonoBehaviour {
	public float m_warPointsTime = 2.0f;

	void OnShow(ResultsScreen15 resultsScreen) {
		StartCoroutine(ShowResults(resultsScreen));
	}

	IEnumerator ShowResults(ResultsScreen15 resultsScreen) {
		MissionRewardsWidget rewardsWidget = gameObject.GetComponent<MissionRewardsWidget>();

		ModeResults modeResults = CurrentMissionResults.Instance().m_modeResults;

		float rewardPercentage = modeResults.GetRewardPercentage();
		MissionRewards rewards	= null;

		bool isUnlockMission = false;
		if (CurrentMissionSetup.Instance().m_rewards != null)
		{
			rewards = new MissionRewards(
					CurrentMissionSetup.Instance().m_rewards,
					rewardPercentage);
			// This flag changes how GetResult grades the mission below.
			isUnlockMission = rewards.IsUnlockMission();
		}

		rewardsWidget.Go(
				resultsScreen,
				rewards, 
				modeResults.GetResult(isUnlockMission) != eModeResult.FAILED);

		while(!rewardsWidget.IsFinished()) {
			yield return 0;
		}

		gameObject.SetActiveRecursively(false);

		resultsScreen.PanelFinished();
	}
}
