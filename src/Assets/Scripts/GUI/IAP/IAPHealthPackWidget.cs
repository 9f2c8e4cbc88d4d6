/*
 * Shop entry for a health-pack bundle bought with real money. The label shows the pack count, and
 * a confirmed purchase adds that many packs.
 */
using UnityEngine;

class IAPHealthPackWidget : MonoBehaviour 
{
	int m_numPacks = 5;
	Purchases.eProduct m_productID = Purchases.eProduct.HEALTH_PACK_1;

	private void OnEnable()
	{
		if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			// If either singleton is missing, the default of 5 is what a later purchase adds.
			m_numPacks = InAppPurchaseParams.Instance().GetNumHealthPacks(m_productID);
			
			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
			label.text = m_numPacks.ToString();
		}
	}
	
	private void OnBuyWithMoneyClicked()
	{
		GooglePlayStore.Instance().Buy(m_productID, PurchaseCallback);		
		AnalyticsTracker.Instance().LogPurchaseStarted(m_productID,0,0,null,null);
	}
	
	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// Only the matching product counts as success.
		if (success && (product == m_productID))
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
		PlayerData15.Instance().AddHealthPacks(m_numPacks);
		MusicManager.Instance().OnIAP();
	}
}
