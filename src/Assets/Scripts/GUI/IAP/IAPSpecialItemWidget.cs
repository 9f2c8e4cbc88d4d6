/*
 * Shop entry for a time-limited equipment item bought with real money. OnEnable shows the expiry
 * in days. It hides the entry when the item name is empty, the equipment database is missing or
 * the item is already owned. A confirmed purchase sets the expiry, marks the item owned and hides
 * the entry.
 */
using UnityEngine;
using System;

class IAPSpecialItemWidget : MonoBehaviour
{
	public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;
	public string m_itemName;

	private Equipment m_item;
	private float m_expiryInDays = 0.0f;
	
	private void Awake()
	{
		if (m_productID == Purchases.eProduct.NUM_PRODUCTS)
		{
			Debug.LogError("IAPSpecialItemWidget: Product ID is not setup on: " + name);
		}
	}
	
	private void OnEnable()
	{
		if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_expiryInDays = InAppPurchaseParams.Instance().GetExpiryInDays(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");

			if (BuildSettings.UseLocalisedStrings())
			{
				// Days are truncated to whole numbers, so 3.9 shows as 3.
				label.text = string.Format(Localization.instance.Get("TEXT_Duration_Days"), (int)m_expiryInDays);
			}
			else
			{
				label.text = ((int)m_expiryInDays).ToString() + " days";
			}
		}

		if (String.IsNullOrEmpty(m_itemName) || EquipmentDatabase.Instance() == null || EquipmentDatabase.Instance().IsOwned(m_itemName))
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameObject.SetActiveRecursively(true);
		}
	}
	
	private void OnBuyWithMoneyClicked()
	{
		if (!String.IsNullOrEmpty(m_itemName))
		{
			m_item = EquipmentDatabase.Instance().FindEquipment(m_itemName);
			// The store is opened only for an item that exists in the database and isn't owned
			// yet.
			if (m_item && !EquipmentDatabase.Instance().IsOwned(m_itemName))
			{
				GooglePlayStore.Instance().Buy(m_productID, PurchaseCallback);
				AnalyticsTracker.Instance().LogPurchaseStarted(m_productID,0,0,null,null);
			}
		}		
	}
	
	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// Only the matching product counts; anything else is logged as cancelled.
		if (success && (m_productID == product))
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
		m_item = EquipmentDatabase.Instance().FindEquipment(m_itemName);
		// Expiration is set before MakeOwned, using the days read in OnEnable.
		m_item.SetExpiration(m_expiryInDays);
		
		EquipmentDatabase.Instance().MakeOwned(m_item);

		MusicManager.Instance().OnIAP();
		RemoveFromList();
	}
	
	private void RemoveFromList()
	{
		this.gameObject.SetActiveRecursively(false);
		
		// Repositions the parent grid so the remaining entries close up.
		SRUIGrid grid = this.transform.parent.GetComponent<SRUIGrid>();
		if (grid != null)
		{
			grid.Reposition();
		}		
	}	
}
