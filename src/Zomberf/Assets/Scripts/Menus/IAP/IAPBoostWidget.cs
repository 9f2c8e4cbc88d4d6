/*
 * A shop entry for a boost product chosen in the inspector. On enable it reads the boost's
 * duration and size and shows them on child labels. Its buy handler starts a store purchase, and
 * the callback awards the boost, refreshes the boost status display and logs the analytics
 * outcome. Awake logs an error if the product is not a boost.
 */
using UnityEngine;


internal class IAPBoostWidget : MonoBehaviour
{
	/// <summary>
	/// The default is the enum's count value, so Awake reports an error unless the field is set to
	/// a boost.
	/// </summary>
	public Purchases.eProduct	m_productID = Purchases.eProduct.NUM_PRODUCTS;

    float   m_expiryInDays = 0.0f;
    float   m_boostAmount = 0.0f;

    private void Awake()
    {
        if (!Purchases.IsABoost(m_productID))
        {
            Debug.LogError("IAPBoostWidget: Product ID is not a boost on: " + name);
        }
    }


    private void OnEnable()
    {
        // If either singleton is missing, the labels are left as they are and the two values keep
        // what they held before, which is 0 at first.
        if(Purchases.Instance() && InAppPurchaseParams.Instance())
        {
            m_expiryInDays = InAppPurchaseParams.Instance().GetExpiryInDays(m_productID);
            m_boostAmount = InAppPurchaseParams.Instance().GetBoostAmount(m_productID);

            // Set Button text to price
            UILabel priceLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "Button");
            if (BuildSettings.UseLocalisedStrings())
            {
                // The label named "Button" shows the duration, truncated to whole days, so 7.9
                // shows as 7.
                priceLabel.text = string.Format(Localization.instance.Get("TEXT_Duration_Days"), (int)m_expiryInDays);
            }
            else
            {
                priceLabel.text = ((int)m_expiryInDays).ToString() + " days";
            }
            UILabel boostLabel = GameObjectUtils.GetChildComponent<UILabel>(this.transform, "Amount");
            // Converts the fraction to a percentage and truncates it: 0.25 shows "+25%" and 0.125
            // shows "+12%".
            boostLabel.text = "+" + ((int)(m_boostAmount * 100.0f)).ToString() + "%";
        }
    }

    private void OnBuyWithMoneyClicked()
    {
        if (Purchases.IsABoost(m_productID))
        {
            GooglePlayStore.Instance().Buy(m_productID, PurchaseCallback, null, 0.0f);

			// Logged as started as soon as the store request is made, before any result arrives.
			AnalyticsTracker.Instance().LogPurchaseStarted( m_productID, 0, 0, null, null );
        }
    }

    private void PurchaseCallback(Purchases.eProduct product, bool success)
    {
        if (success)
        {
            OnSuccessfullPurchase();
            AnalyticsTracker.Instance().LogPurchaseConfirmed( m_productID, 0, 0, null, null );
        }
        else
        {
			AnalyticsTracker.Instance().LogPurchaseCancelled( m_productID, 0, 0, null, null );
        }
    }

    private void OnSuccessfullPurchase()
    {
        // Only XP_BOOST_1 and XP_BOOST_2 award anything. Other boost products still refresh the
        // status display and notify the music manager.
        switch (m_productID)
        {
            case Purchases.eProduct.XP_BOOST_1:
            case Purchases.eProduct.XP_BOOST_2:
                PlayerData15.Instance().AwardBoost(PlayerData15.eBoostType.XP, m_boostAmount, m_expiryInDays);
				break;

			default:
				break;
        }

		if ( BoostStatusWidget.Instance() )
        {
			BoostStatusWidget.Instance().Refresh();
		}

		MusicManager.Instance().OnIAP();
    }
}
