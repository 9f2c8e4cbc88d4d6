using UnityEngine;

// A soldier's gun on the squad select list: shows the gun's name; pressing it opens the weapon select screen for that soldier.
class GunSelectionWidget : MonoBehaviour
{
	public bool m_primary = true;

	SoldierData m_soldier;
	UILabel m_nameLabel;
	string m_showingWeapon;

	void Awake()
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "WeaponNameLabel" );
		if ( m_nameLabel == null )
		{
			m_nameLabel = gameObject.GetComponentInChildren<UILabel>();
		}
	}

	void OnSetSoldier( SoldierData soldier )
	{
		m_soldier = soldier;
		UpdateView();
	}

	void Update()
	{
		// the weapon select screen changes the soldier's gun
		if ( m_soldier != null && m_soldier.GetWeapon( m_primary ) != m_showingWeapon )
		{
			UpdateView();
		}
	}

	void UpdateView()
	{
		m_showingWeapon = m_soldier.GetWeapon( m_primary );

		Equipment gun = EquipmentDatabase.Instance().FindEquipment( m_showingWeapon );
		if ( m_nameLabel != null )
		{
			m_nameLabel.text = gun != null ? gun.GetNiceName() : string.Empty;
		}
		if ( gun != null )
		{
			GameObjectUtils.SendMessageToChildren( transform, "OnSetEquipment", gun, true );
		}
	}

	void OnClick()
	{
		if ( m_soldier == null )
		{
			return;
		}

		FrontEndStateController.Instance().SetSelectedSoldier( m_soldier );
		WeaponSelectList.SetWeaponType( m_primary ? Equipment.eType.PRIMARY : Equipment.eType.SECONDARY );
		FrontEndStateController.Instance().PushScreen( "WeaponSelectScreen" );
	}
}
