/*
 * HUD button for one of the local player's two guns, chosen by m_isPrimary. Each frame, Update
 * reads ammo and armed state from the player's PlayerGunManager. It then moves a small state
 * machine between three child buttons: selected, not selected and out of ammo. Click handlers arm
 * the gun, request a reload, or spend gold on an ammo refill.
 */
using UnityEngine;

class WeaponWidget : MonoBehaviour
{		
	GameObject 				m_notSelectedButton;
	GameObject 				m_outOfAmmoButton;
	GameObject 				m_selectedButton;
	
	UILabel 				m_ammoLabel;
	UILabel 				m_nameLabel;
	
	LocalPlayer				m_currentPlayer;
	PlayerGunManager		m_gunManager;
	
	/// <summary>
	/// Starts as INITIALISE, which none of the update methods treat as current. The first Update
	/// therefore always switches to and shows the right button.
	/// </summary>
	eState					m_state;
	enum eState
	{
		INITIALISE,
		NOT_SELECTED,
		OUT_OF_AMMO,
		SELECTED
	}
	
	static bool	g_showingGoldButton = false;
	
	//--------------------------------
	// PUBLIC INTERFACE
	//--------------------------------

	public bool m_isPrimary = true;
	
	void Awake()
	{
		m_notSelectedButton = transform.FindChild( "NotSelectedButton" ).gameObject;
		m_outOfAmmoButton 	= transform.FindChild( "OutOfAmmoButton" ).gameObject;
		m_selectedButton 	= transform.FindChild( "SelectedButton" ).gameObject;

		m_ammoLabel = GameObjectUtils.GetChildComponent<UILabel>( transform ,"AmmoLabel" );
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>( transform ,"NameLabel" );

		// set magnitude text
		{
			UILabel labelText = GameObjectUtils.GetChildComponent<UILabel>( transform ,"GoldButton" );
			// Shows the refill price from CalbemexParams, the same amount OnGoldClicked spends.
			labelText.text = "" + CalbemexParams.Instance().m_goldForAmmoRefill; 
		}
		
		m_notSelectedButton.SetActiveRecursively( true );
		m_outOfAmmoButton.SetActiveRecursively( false );
		m_selectedButton.SetActiveRecursively( false );
		
		m_state = eState.INITIALISE;
		
		m_currentPlayer = LocalPlayer.Instance();
		// Takes the first PlayerGunManager under the player, inactive objects included.
		m_gunManager = m_currentPlayer.GetComponentsInChildren<PlayerGunManager>(true)[0];
		
		if( m_isPrimary )
		{
			m_nameLabel.text = m_gunManager.GetPrimaryName();
		}
		else
		{
			m_nameLabel.text = m_gunManager.GetSecondaryName();		
		}
	}
	
	void Update()
	{
		// When LocalPlayer.Instance() returns a different player, the widget rebinds to that
		// player's gun manager and refreshes the gun name.
		if( m_currentPlayer != LocalPlayer.Instance() )
		{
			m_currentPlayer = LocalPlayer.Instance();
			m_gunManager = m_currentPlayer.GetComponentsInChildren<PlayerGunManager>(true)[0];
		
			if( m_isPrimary )
			{
				m_nameLabel.text = m_gunManager.GetPrimaryName();
			}
			else
			{
				m_nameLabel.text = m_gunManager.GetSecondaryName();		
			}
		}
		
		if( m_gunManager == null )
			return;
		
		int ammo = 0;
		int clipSize = 0; 
		int spareAmmo = 0;
		bool isArmed = false;
		bool reloading = false;
		
		if( m_isPrimary )
		{
			ammo = m_gunManager.GetPrimaryAmmo();
			clipSize = m_gunManager.GetPrimaryClipSize();
			spareAmmo = m_gunManager.GetPrimarySpareAmmo();
			isArmed = m_gunManager.IsPrimaryArmed();
			reloading = m_gunManager.IsPrimaryReloading();
		}
		else
		{
			ammo = m_gunManager.GetSecondaryAmmo();
			clipSize = m_gunManager.GetSecondaryClipSize();
			spareAmmo = m_gunManager.GetSecondarySpareAmmo();
			// The secondary counts as armed whenever the primary is not. A primary and a secondary
			// widget on the same player therefore never both show as selected.
			isArmed = !m_gunManager.IsPrimaryArmed();
			reloading = m_gunManager.IsSecondaryReloading();
		}
		
		if( isArmed )
		{
			// The decision uses total ammo, clip plus spare. For example, 0 in the clip with 30
			// spare still counts as usable, not out of ammo.
			if( spareAmmo + ammo > 0 )
			{
				UpdateSelected( ammo, spareAmmo, reloading );
			}
			else
			{
				UpdateOutOfAmmo();
			}
		}
		else
		{
			if( spareAmmo + ammo > 0 )
			{
				UpdateNotSelected( ammo, spareAmmo, reloading );
			}
			else
			{
				UpdateOutOfAmmo();
			}
		}
		
		// Red means less than one full clip remains in total. For example, 20 rounds left with a
		// 30-round clip shows red.
		if( ( spareAmmo + ammo) < clipSize )
		{
			m_ammoLabel.color = Color.red; 
		}
		else
		{
			m_ammoLabel.color = Color.white; 
		}
	}

	void UpdateSelected( int ammo, int spareAmmo, bool reloading )
	{
		// Buttons change only on a state change, but the ammo text is refreshed every frame while
		// selected.
		if( m_state != eState.SELECTED )
		{
			m_state = eState.SELECTED;
			
			m_notSelectedButton.SetActiveRecursively( false );
			m_outOfAmmoButton.SetActiveRecursively( false );
			m_selectedButton.SetActiveRecursively( true );
		}
		
		UpdateAmmoText( ammo, spareAmmo, reloading );
	}

	void UpdateNotSelected( int ammo, int spareAmmo, bool reloading )
	{
		// Here the ammo text is written only on entering the state, so while unselected it keeps
		// the value from that moment.
		if( m_state == eState.NOT_SELECTED )
			return;
		
		m_state = eState.NOT_SELECTED;
		
		m_notSelectedButton.SetActiveRecursively( true );
		m_outOfAmmoButton.SetActiveRecursively( false );
		m_selectedButton.SetActiveRecursively( false );
		
		UpdateAmmoText( ammo, spareAmmo, reloading );
	}
	
	void UpdateOutOfAmmo()
	{
		if( m_state == eState.OUT_OF_AMMO )
			return;
		
		m_state = eState.OUT_OF_AMMO;
		
		m_notSelectedButton.SetActiveRecursively( false );
		m_outOfAmmoButton.SetActiveRecursively( true );
		m_selectedButton.SetActiveRecursively( false );
		
		// UseLocalisedStrings returns true, so the localised string is the one shown.
		if( BuildSettings.UseLocalisedStrings() )
		{
			m_ammoLabel.text = Localization.instance.Get("TEXT_No_Ammo"); // "NO AMMO";
		}
		else
		{
			m_ammoLabel.text = "NO AMMO";
		}
	}
	
	void OnNotSelectedClicked()
	{
		if( m_isPrimary )
		{
			m_gunManager.ArmPrimary();
		}
		else
		{
			m_gunManager.ArmSecondary();
		}
	}

	void UpdateAmmoText( int ammo, int spareAmmo, bool reloading )
	{
		if( !reloading )
		{
			m_ammoLabel.text = ammo + "/" + spareAmmo;
		}
		else
		{
			// While reloading, the count is replaced by RELOAD.
			m_ammoLabel.text = "RELOAD";
		}
	}

	void OnReloadClicked()
	{
		LocalSoldierController.Instance().Reload();
	}
	
	void OnGoldClicked()
	{	
		// The refill for this widget's gun is requested only if the gold spend succeeds.
		if( InGameGoldIAPDialog.Instance().SpendZomberries( CalbemexParams.Instance().m_goldForAmmoRefill, "Ammo Refill" ) )
		{
			LocalSoldierController.Instance().RefillAmmo( m_isPrimary );
		}
	}
}
