using UnityEngine;

// A gun on the weapon select list for the selected soldier. Pressing it equips the gun, buying it for the
// soldier with credits first if the soldier doesn't own it yet; guns still to be researched are shown locked.
class WeaponSelectItem : MonoBehaviour
{
	enum eState
	{
		LOCKED,
		BUYABLE,
		OWNED,
		EQUIPPED
	}

	SoldierData m_soldier;
	Equipment m_weapon;
	eState m_showingState;

	public void Init(SoldierData soldier, Equipment weapon)
	{
		m_soldier = soldier;
		m_weapon = weapon;

		UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		if (nameLabel != null)
		{
			nameLabel.text = m_weapon.GetNiceName();
		}

		UILabel costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
		if (costLabel != null)
		{
			costLabel.text = NGUIUtils.GetNiceCredits(m_weapon.m_cost);
		}

		GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_weapon, true);
		UpdateView();
	}

	bool IsPrimary()
	{
		return m_weapon.m_type != Equipment.eType.SECONDARY;
	}

	eState GetState()
	{
		if (m_soldier.GetWeapon(IsPrimary()) == m_weapon.name)
		{
			return eState.EQUIPPED;
		}
		if (m_soldier.IsEquipmentOwned(m_weapon.name))
		{
			return eState.OWNED;
		}
		if (EquipmentDatabase.Instance().IsOwned(m_weapon))
		{
			return eState.BUYABLE;
		}
		return eState.LOCKED;
	}

	// Higher comes first: the equipped gun, the soldier's own guns, guns to buy, then locked guns; cheaper first in each
	public int ScoreWeapon()
	{
		return (int)GetState() * 1000000 - Mathf.Clamp(m_weapon.m_cost, 0, 999999);
	}

	void Update()
	{
		if (m_weapon != null && GetState() != m_showingState)
		{
			UpdateView();
		}
	}

	void UpdateView()
	{
		m_showingState = GetState();
		SetStateActive("LockedState", m_showingState == eState.LOCKED);
		SetStateActive("BuyState", m_showingState == eState.BUYABLE);
		SetStateActive("OwnedState", m_showingState == eState.OWNED);
		SetStateActive("EquippedState", m_showingState == eState.EQUIPPED);
	}

	void SetStateActive(string name, bool active)
	{
		GameObject state = GameObjectUtils.FindChildGameObject(transform, name);
		if (state != null)
		{
			state.SetActiveRecursively(active);
		}
	}

	void OnClick()
	{
		if (m_weapon == null)
		{
			return;
		}

		switch (GetState())
		{
			case eState.BUYABLE:
				if (GameCurrencyController.Instance().SpendCredits(m_weapon.m_cost, "Buy weapon " + m_weapon.name))
				{
					m_soldier.BuyWeapon(m_weapon.name);
					m_soldier.SetWeapon(m_weapon.name, IsPrimary());
				}
				break;

			case eState.OWNED:
				m_soldier.SetWeapon(m_weapon.name, IsPrimary());
				break;

			default:
				break;
		}
		UpdateView();
	}
}
