/*
 * Drives one node of the equipment research tree, tied to the equipment whose name matches this
 * GameObject's name. Awake resolves that equipment, fills in its icon and name, and points every
 * child button at this object so its messages reach OnUnlockedClicked. OnEnable shows the locked,
 * unlocked and upgrade-availability child states. A click records the equipment as selected in
 * FrontEndStateController and pushes the upgrade tree screen, which reads that selection when it
 * starts.
 */
using UnityEngine;

internal class ResearchTreeNodeWidget : MonoBehaviour
{
	private GameObject m_lockedState;

	private GameObject m_unlockedState;

	private GameObject m_upgradeAvailableState;

	private GameObject m_upgradeUnavailableState;

	private Equipment m_equipment;

	private void Awake()
	{
		EquipmentDatabase equipmentDatabase = EquipmentDatabase.Instance();
		this.m_equipment = equipmentDatabase.FindEquipment(base.name);
		EquipmentIconWidget iconWidget = base.gameObject.GetComponentInChildren<EquipmentIconWidget>();
		iconWidget.OnSetEquipment(this.m_equipment);
		this.m_lockedState = GameObjectUtils.FindChildGameObject(base.transform, "LockedState");
		this.m_unlockedState = GameObjectUtils.FindChildGameObject(base.transform, "UnLockedState");
		this.m_upgradeAvailableState = GameObjectUtils.FindChildGameObject(base.transform, "UpgradeAvailableState");
		this.m_upgradeUnavailableState = GameObjectUtils.FindChildGameObject(base.transform, "UpgradeUnavailableState");
		UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "Name");
		nameLabel.text = this.m_equipment.GetNiceName();
		// Passing true includes inactive children, so buttons under states that are currently
		// hidden are also redirected here.
		UIButtonMessage[] buttons = base.gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		for (int i = 0; i < buttons.Length; i++)
		{
			UIButtonMessage button = buttons[i];
			button.target = base.gameObject;
		}
	}

	/// <summary>
	/// The states are refreshed on every enable, so affordability reflects the player's current
	/// resources each time the screen is shown.
	/// </summary>
	private void OnEnable()
	{
		ResearchTree15 researchTree = this.m_equipment.GetComponentInChildren<ResearchTree15>();
		if (researchTree != null)
		{
			bool unlocked = this.m_equipment.IsUnlocked();
			this.m_lockedState.SetActiveRecursively(!unlocked);
			this.m_unlockedState.SetActiveRecursively(unlocked);
			// The upgrade hints appear only for unlocked equipment whose tree still has something
			// left to unlock. They then show whether any of it is affordable right now.
			if (unlocked && !researchTree.IsFullyUnlocked())
			{
				bool anythingAffordable = researchTree.IsAnythingAffordable();
				this.m_upgradeAvailableState.SetActiveRecursively(anythingAffordable);
				this.m_upgradeUnavailableState.SetActiveRecursively(!anythingAffordable);
			}
			else
			{
				this.m_upgradeAvailableState.SetActiveRecursively(false);
				this.m_upgradeUnavailableState.SetActiveRecursively(false);
			}
		}
		else
		{
			this.m_upgradeAvailableState.SetActiveRecursively(false);
			this.m_upgradeUnavailableState.SetActiveRecursively(false);
		}
	}

	private void OnUnlockedClicked()
	{
		// Ignored while a dialog is up, so clicks cannot change screens behind it.
		if (!DialogManager.Instance().IsShowing())
		{
			FrontEndStateController.Instance().SetSelectedEquipment(this.m_equipment);
			FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
		}
	}
}
