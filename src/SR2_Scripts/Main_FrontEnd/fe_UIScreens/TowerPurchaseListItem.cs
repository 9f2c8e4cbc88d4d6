using UnityEngine;

// A tower on the tower purchase list: name and price; locked until researched. The tower is passed on
// as OnSetEquipment to the item's purchase and stats scripts (OutpostPurchaseListItem, GunTurretPurchaseListItem...).
class TowerPurchaseListItem : MonoBehaviour
{
	public void Init(Equipment tower, bool locked)
	{
		UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		if (nameLabel != null)
		{
			nameLabel.text = tower.GetNiceName();
		}

		UILabel costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
		if (costLabel != null)
		{
			costLabel.text = NGUIUtils.GetNiceCredits(tower.m_cost);
		}

		GameObject lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
		if (lockedState != null)
		{
			lockedState.SetActiveRecursively(locked);
		}

		GameObject unlockedState = GameObjectUtils.FindChildGameObject(transform, "UnLockedState");
		if (unlockedState != null)
		{
			unlockedState.SetActiveRecursively(!locked);
		}

		gameObject.BroadcastMessage("OnSetEquipment", tower, SendMessageOptions.DontRequireReceiver);
	}
}
