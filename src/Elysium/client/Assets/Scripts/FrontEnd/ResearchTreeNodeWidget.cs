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
		EquipmentIconWidget componentInChildren = base.gameObject.GetComponentInChildren<EquipmentIconWidget>();
		componentInChildren.OnSetEquipment(this.m_equipment);
		this.m_lockedState = GameObjectUtils.FindChildGameObject(base.transform, "LockedState");
		this.m_unlockedState = GameObjectUtils.FindChildGameObject(base.transform, "UnLockedState");
		this.m_upgradeAvailableState = GameObjectUtils.FindChildGameObject(base.transform, "UpgradeAvailableState");
		this.m_upgradeUnavailableState = GameObjectUtils.FindChildGameObject(base.transform, "UpgradeUnavailableState");
		UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "Name");
		childComponent.text = this.m_equipment.GetNiceName();
		UIButtonMessage[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			UIButtonMessage uIButtonMessage = componentsInChildren[i];
			uIButtonMessage.target = base.gameObject;
		}
	}

	private void OnEnable()
	{
		ResearchTree15 componentInChildren = this.m_equipment.GetComponentInChildren<ResearchTree15>();
		if (componentInChildren != null)
		{
			bool flag = this.m_equipment.IsUnlocked();
			this.m_lockedState.SetActiveRecursively(!flag);
			this.m_unlockedState.SetActiveRecursively(flag);
			if (flag && !componentInChildren.IsFullyUnlocked())
			{
				bool flag2 = componentInChildren.IsAnythingAffordable();
				this.m_upgradeAvailableState.SetActiveRecursively(flag2);
				this.m_upgradeUnavailableState.SetActiveRecursively(!flag2);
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
		if (!DialogManager.Instance().IsShowing())
		{
			FrontEndStateController.Instance().SetSelectedEquipment(this.m_equipment);
			FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
		}
	}
}
