/*
 * Go starts a coroutine and clears the finished flag; callers poll IsFinished. The coroutine adds
 * the rewards given to the pickup totals held by CurrentMissionResults and starts a count-up on
 * each label. It sets the flag once every count and the results screen's war points count have
 * stopped and m_holdTime has passed. What is shown comes from the rewards passed in; awarding
 * happens separately in ApplyResults.
 */
using UnityEngine;
using System.Collections;

// The rewards panel of the results screen: counts up what the mission earned (its rewards, none if it failed, plus the
// credits, research and gold picked up) and shows the equipment it unlocks. CurrentMissionResults.ApplyResults gives them.
public class MissionRewardsWidget : MonoBehaviour {
	public float m_countUpTime = 2.0f;
	public float m_holdTime = 1.0f;

	/// <summary>
	/// True before Go is ever called, so an unused widget reports itself finished.
	/// </summary>
	bool m_finished = true;

	public void Go(ResultsScreen15 resultsScreen, MissionRewards rewards, bool success) {
		m_finished = false;
		// A failed mission passes null, so only pickups are counted and the unlock item is hidden.
		StartCoroutine(ShowRewards(resultsScreen, success ? rewards : null));
	}

	public bool IsFinished() {
		return m_finished;
	}

	IEnumerator ShowRewards(ResultsScreen15 resultsScreen, MissionRewards rewards) {
		CurrentMissionResults results = CurrentMissionResults.Instance();
		int credits = results.GetPickupCredits();
		int researchPoints = results.GetPickupResearchPoints();
		int zomberries = results.GetPickupCalbemex();
		if (rewards != null) {
			credits += rewards.m_credits;
			researchPoints += rewards.m_researchPoints;
			zomberries += rewards.m_zomberries;
		}

		ShowUnlock(rewards);

		// The credits label counts up to credits times 1000; for example 3 credits tick up to
		// 3000.
		UILabelNumberTicker creditsTicker = StartTicker("CreditsLabel", credits * 1000);
		UILabelNumberTicker researchTicker = StartTicker("ResearchLabel", researchPoints);
		UILabelNumberTicker zomberriesTicker = StartTicker("R2Label", zomberries);

		// A missing label gives a null ticker, and a switched-off label also counts as done, so
		// neither stalls the wait.
		while (IsTicking(creditsTicker) || IsTicking(researchTicker) || IsTicking(zomberriesTicker) ||
			(resultsScreen != null && resultsScreen.IsWarPointsTicking())) {
			// Yielding 0 waits a single frame before checking again.
			yield return 0;
		}

		yield return new WaitForSeconds(m_holdTime);

		m_finished = true;
	}

	void ShowUnlock(MissionRewards rewards) {
		GameObject unlockItem = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item");
		Equipment unlock = null;
		// An unlock is looked up only for unlock missions; a name the database does not find
		// leaves unlock null and hides the item.
		if (rewards != null && rewards.IsUnlockMission()) {
			unlock = EquipmentDatabase.Instance().FindEquipment(rewards.m_equipmentUnlock);
		}

		if (unlockItem == null) {
			return;
		}

		// Shown only when there is equipment to show, hidden otherwise.
		unlockItem.SetActiveRecursively(unlock != null);
		if (unlock != null) {
			UILabel unlockLabel = unlockItem.GetComponentInChildren<UILabel>();
			if (unlockLabel != null) {
				unlockLabel.text = unlock.GetNiceName();
			}
			// includeInactive is true, so widgets under switched-off children also get the
			// equipment.
			GameObjectUtils.SendMessageToChildren(unlockItem.transform, "OnSetEquipment", unlock, true);
		}
	}

	UILabelNumberTicker StartTicker(string labelName, int target) {
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, labelName);
		if (label == null) {
			return null;
		}

		// An existing ticker is reused; otherwise one is added, so any label found always counts
		// up.
		UILabelNumberTicker ticker = label.GetComponent<UILabelNumberTicker>();
		if (ticker == null) {
			ticker = label.gameObject.AddComponent<UILabelNumberTicker>();
		}
		// Every ticker gets the same duration, m_countUpTime, and counts from 0.
		ticker.m_time = m_countUpTime;
		ticker.Go(0, target);
		return ticker;
	}

	static bool IsTicking(UILabelNumberTicker ticker) {
		return ticker != null && ticker.gameObject.active && ticker.IsUpdating();
	}
}
