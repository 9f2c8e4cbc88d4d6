/*
 * Shop entry for a premium soldier bought with real money through the store. OnEnable reads the
 * soldier's parameters and shows the mission count on the button label. It hides the entry once a
 * soldier with that name is in the roster. A successful store callback creates the soldier or
 * extends its missions, as IAPEliteSoldierData.Create does, but with -1 as the outpost ID.
 */
using UnityEngine;

class IAPEliteSoldierWidget : MonoBehaviour 
{
	public string m_soldierName = "Bob";
	public int m_modelID = 5;
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
 
	int m_numMissions = 0;
	int m_soldierLevel = 0;
	string m_primaryWeapon = "M60";
	string m_secondaryWeapon = "SteyrAug";

	private void Awake()
	{
		if (Purchases.IsSoldier(m_productID) == false)
		{
			Debug.LogError("IAPEliteSoldierWidget: Product ID is not a soldier on: " + name);
		}
	}
	
	private void OnEnable()
	{
		// The fields are loaded only when both singletons exist; otherwise the defaults stay and
		// the label is left unchanged.
		if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_numMissions = InAppPurchaseParams.Instance().GetExpiryInMissions(m_productID);
			m_soldierLevel = InAppPurchaseParams.Instance().GetSoldierLevel(m_productID);
			m_primaryWeapon = InAppPurchaseParams.Instance().GetSoldierPrimaryWeapon(m_productID);
			m_secondaryWeapon = InAppPurchaseParams.Instance().GetSoldierSecondaryWeapon(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			
			if (BuildSettings.UseLocalisedStrings())
			{
				label.text = string.Format(Localization.instance.Get("TEXT_Duration_Missions"), m_numMissions);
			}
			else
			{
				label.text = m_numMissions.ToString() + " Missions";
			}
		}


		SoldierRoster soldierRoster = SoldierRoster.Instance();

		// With no roster to check, the entry stays visible.
		if (soldierRoster == null)
		{
			gameObject.SetActiveRecursively(true);
		}
		else if(soldierRoster.FindSoldierByName(m_soldierName) == null)
		{
			gameObject.SetActiveRecursively(true);
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	private void OnBuyWithMoneyClicked()
	{
		if (Purchases.IsSoldier(m_productID))
		{
			GooglePlayStore.Instance().Buy(m_productID, PurchaseCallback);			
			AnalyticsTracker.Instance().LogPurchaseStarted(m_productID,0,0,null,null);
		}
	}

	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// Accepts any soldier product, not only m_productID; every other outcome is logged as
		// cancelled.
		if (success && Purchases.IsSoldier(product))
		{
			OnSuccessfullPurchase();
			AnalyticsTracker.Instance().LogPurchaseConfirmed(m_productID,0,0,null,null);
		}
		else
		{
			AnalyticsTracker.Instance().LogPurchaseCancelled(m_productID,0,0,null,null);
		}
	}
	
	private void OnSuccessfullPurchase()
	{
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		
		SoldierData soldier = soldierRoster.FindSoldierByName(m_soldierName);
		
		if (soldier == null)
		{
			soldier = soldierRoster.CreateNewSoldier(m_soldierName, m_soldierLevel, -1);
			soldier.SetPremiumMissions(m_numMissions);
			
			soldier.BuyWeapon(m_primaryWeapon);
			soldier.BuyWeapon(m_secondaryWeapon);		
			soldier.SetWeapon(m_primaryWeapon,true);
			soldier.SetWeapon(m_secondaryWeapon,false);
			soldier.SetModelID(m_modelID);
			
			// Only a newly created soldier removes the entry; extending an existing soldier leaves
			// it shown.
			RemoveFromList();
		}
		else
		{
			soldier.AddPremiumMissions(m_numMissions);
		}

		MusicManager.Instance().OnIAP();
	}

	private void RemoveFromList()
	{
		this.gameObject.SetActiveRecursively(false);

		// Repositioning the parent grid closes the gap left by the hidden entry; with no grid on
		// the parent, the entry is only hidden.
		SRUIGrid grid = this.transform.parent.GetComponent<SRUIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}		
	}
	
}
