/*
 * Runs the build screen, where the player can sell an outpost or open the tower purchase screen.
 * Picking an outpost node, or a helicopter that is at base, leads to TrySellOutpost. That method
 * works out the price, stores it with the tower, and asks for a yes or no. OnConfirmSellOutpost
 * then acts on that stored state, so each prompt must be answered before the next sale starts.
 */
using UnityEngine;

/// <summary>
/// Build screen follows FE build conventions
/// </summary>
class BuildScreen : MonoBehaviour 
{
	/// <summary>
	/// Sale price and tower stored by TrySellOutpost. They stay set until the confirmation callback
	/// answers.
	/// </summary>
	int m_salePrice;
	GlobeOutPostTowerData m_outpostData;
	
    /// <summary>
    /// The tower buy buttons are shown only while this screen is fully on, and hidden as soon as it
    /// starts to leave.
    /// </summary>
    void OnTransitionToScreenFinished()
    {
        GlobeTowerRenderer.Instance().TurnOnTowerBuyButtons();
    }
    void OnTransitionAwayFromScreenStarted()
    {
        GlobeTowerRenderer.Instance().TurnOffTowerBuyButtons();
    }

    void OnExitClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}
	
	void OnHelicopterSelected(HelicopterData helicopterData)
	{
		// A helicopter away from base is ignored here, and no dialog is shown.
		if (helicopterData.IsAtBase())
		{
			GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(helicopterData.GetOutpostLocationID());
			TrySellOutpost( locationData );
		}
	}

	void OnOutpostNodeSelected( GlobeLocationData locationData )
	{
		TrySellOutpost( locationData );
	}

    /// <summary>
    /// In the tutorial this does nothing, so no dialog appears and the stored state is left alone.
    /// </summary>
    void TrySellOutpost( GlobeLocationData locationData )
    {
		GlobeTowerLocationData location = locationData.GetComponent<GlobeTowerLocationData>();
		GlobeOutPostTowerData tower = location.GetTower().GetComponent<GlobeOutPostTowerData>();
		
        if (!GameStateDataController.Instance().IsTutorial())
        {
			if (tower.GetHelicopter() != null)
			{
				// It has a chopper. The Chopper must be at base to allow selling.
				HelicopterData helicopter = tower.GetHelicopter();
				if (helicopter.IsAtBase())
				{
					Equipment equipment = EquipmentDatabase.Instance().FindEquipment(helicopter.GetEquipmentID());
					// A tower with a helicopter sells for both prices added together. For example,
					// equipment at 500 plus a tower at 300 gives a price of 800.
					m_salePrice = equipment.GetSellingPrice();
					m_salePrice += tower.GetSellingPrice();
					m_outpostData = tower;
					
					if (BuildSettings.UseLocalisedStrings())
					{
						DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Sell_Heli_Tower"), NGUIUtils.GetNiceCredits(m_salePrice)),
								Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmSellOutpost);
					}
					else
					{
						DialogManager.Instance().ShowYesNo("Sell the helicopter and tower for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?\n\nThe soldiers will be returned to HQ.",
								"YES", "NO", OnConfirmSellOutpost);
					}
				}
				else
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Heli_Cant_Sell"), false, 0);
					}
					else
					{
						DialogManager.Instance().ShowCharacter("The helicopter needs to be at the outpost before you can sell it.", false, 0);
					}
					return;	// Cannot be sold until the Helicopter returns.
				}
			}
			else
			{
				// A tower with no helicopter sells for the tower's own price only.
				m_salePrice = tower.GetSellingPrice();
				m_outpostData = tower;
				if (BuildSettings.UseLocalisedStrings())
				{
					DialogManager.Instance().ShowYesNo( string.Format( Localization.instance.Get("TEXT_Sell_Outpost"), NGUIUtils.GetNiceCredits(m_salePrice)),
							Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmSellOutpost);				
				}
				else
				{
					DialogManager.Instance().ShowYesNo("Sell this outpost for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?", "YES", "NO", OnConfirmSellOutpost);				
				}
			}
		}
	}
	
	void OnConfirmSellOutpost(bool yes)
	{
		if (yes)
		{
			// The helicopter is removed only when the tower has one. The tower is always removed
			// by its location ID.
			if (m_outpostData.GetHelicopter() != null)
			{
				HelicopterDataController.Instance().RemoveHelicopter(m_outpostData.GetHelicopter());
			}
			TowerLocationDataController.Instance().RemoveTower(m_outpostData.GetLocationID());
			PlayerData15.Instance().AwardCredits(m_salePrice);
			// Once credits are awarded, the screen returns to the mission screen.
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
		// The stored tower is cleared on both yes and no, so a later callback can't act on an old
		// outpost.
		m_outpostData = null;
	}
	
	void OnBuyTowerNodeSelected( GlobeLocationData locationData )
	{
		FrontEndStateController.Instance().PushScreen( "TowerPurchaseScreen" );
	}
};
