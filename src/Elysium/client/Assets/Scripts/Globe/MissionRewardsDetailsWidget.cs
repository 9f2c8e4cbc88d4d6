/*
 * Init writes the reward amounts into child labels found by name. If an Unlock_Item child exists,
 * it is shown only when the mission unlocks equipment the database knows; that equipment's name
 * goes on its label and the equipment is passed to its children as OnSetEquipment.
 */
using UnityEngine;

// The rewards of a mission on its details dialog: credits, research points, gold and the equipment it unlocks.
internal class MissionRewardsDetailsWidget : MonoBehaviour
{
	public void Init(MissionRewards rewards)
	{
		SetLabel("CreditsLabel", "+" + NGUIUtils.GetNiceCredits(rewards.m_credits));
		SetLabel("ResearchLabel", "+" + rewards.m_researchPoints);
		SetLabel("R2Label", "+" + rewards.m_zomberries);

		// Without the unlock item the labels above are still set, and only the unlock part is
		// skipped.
		GameObject unlockItem = GameObjectUtils.FindChildGameObject(transform, "Unlock_Item");
		if (unlockItem == null)
		{
			return;
		}

		// Both a mission that unlocks nothing and an unlock ID the database doesn't find give
		// null, which hides the unlock item.
		Equipment unlock = rewards.IsUnlockMission() ? EquipmentDatabase.Instance().FindEquipment(rewards.m_equipmentUnlock) : null;
		unlockItem.SetActiveRecursively(unlock != null);
		if (unlock != null)
		{
			UILabel unlockLabel = unlockItem.GetComponentInChildren<UILabel>();
			if (unlockLabel != null)
			{
				unlockLabel.text = unlock.GetNiceName();
			}
			GameObjectUtils.SendMessageToChildren(unlockItem.transform, "OnSetEquipment", unlock, true);
		}
	}

	private void SetLabel(string name, string text)
	{
		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, name);
		if (label != null)
		{
			label.text = text;
		}
	}
}
