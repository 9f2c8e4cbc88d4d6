/*
 * Shop entry for a bonus-grenade pack bought with real money. The button label shows how many days
 * each grenade lasts, and a confirmed purchase adds m_numGrenades of them.
 */
using UnityEngine;

class IAPGrenadeWidget : MonoBehaviour 
{
	public int m_numGrenades = 1;
	Purchases.eProduct m_productID = Purchases.eProduct.GRENADES_1;
	float m_expiryInDays;

	private void OnEnable()
	{
		if (Purchases.Instance() && InAppPurchaseParams.Instance())
		{
			m_expiryInDays = InAppPurchaseParams.Instance().GetExpiryInDays(m_productID);

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");

			if (BuildSettings.UseLocalisedStrings())
			{
				// Days are truncated to whole numbers, so 2.7 shows as 2.
				label.text = string.Format(Localization.instance.Get("TEXT_Duration_Days"), (int)m_expiryInDays);
			}
			else
			{
				label.text = ((int)m_expiryInDays).ToString() + " days";
			}
		}
	}
	
	private void OnBuyWithMoneyClicked()
	{
		GooglePlayStore.Instance().Buy(m_productID, PurchaseCallback);
		AnalyticsTracker.Instance().LogPurchaseStarted(m_productID,0,0,null,null);
	}
	
	private void PurchaseCallback(Purchases.eProduct product, bool success)
	{
		// A failure or a different product is logged as cancelled.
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
		// Each grenade gets the same expiry; for example, m_numGrenades 3 makes three calls.
		for (int i=0; i < m_numGrenades; ++i)
		{
			PlayerData15.Instance().AddBonusGrenade(m_expiryInDays);
		}

		MusicManager.Instance().OnIAP();
	}

}
