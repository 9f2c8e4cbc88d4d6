/*
 * A shop entry for a credit pack. It shows the pack size and, for packs other than the first, a
 * sticker comparing this pack with pack one. It buys through the store, and on success it awards
 * the pack's credits plus any extra, records the purchase and re-initialises through an OnInit
 * message.
 */
using UnityEngine;

internal class IAPCreditsWidget : MonoBehaviour
{
	public Purchases.eProduct	m_productID = Purchases.eProduct.NUM_PRODUCTS;
	
	private int	m_numCredits = 0;

	private void Awake()
	{
		if ( !Purchases.IsCreditPack( m_productID ) )
		{
			Debug.LogError( "IAPCreditsWidget: Product ID is not a credits pack on: " + name );
		}
	}

	private void OnEnable()
	{
		if ( Purchases.Instance() && InAppPurchaseParams.Instance() )
		{
			m_numCredits = InAppPurchaseParams.Instance().GetCreditsInPack( m_productID );

			// Set Button text to amount
			UILabel	priceLabel = GameObjectUtils.GetChildComponent<UILabel>( this.transform, "Button" );
			priceLabel.text = NGUIUtils.GetNiceCredits( m_numCredits );

			//find extra free sticker, if any
			if ( m_productID != Purchases.eProduct.CREDITS_PACK_1 )
			{
				int base_cred_amount = InAppPurchaseParams.Instance().GetCreditsInPack( Purchases.eProduct.CREDITS_PACK_1 );

				IAPPurchaseWidget.SetExtraFreeSticker( transform, base_cred_amount, Purchases.eProduct.CREDITS_PACK_1, m_numCredits, m_productID );
			}
		}
	}

	void OnBuyWithMoneyClicked()
	{
		if ( Purchases.IsCreditPack( m_productID ) )
		{
			GooglePlayStore.Instance().Buy( m_productID, PurchaseCallback, "Credits", m_numCredits );

			AnalyticsTracker.Instance().LogPurchaseStarted( m_productID, 0, m_numCredits, null, null );
		}
	}

	void PurchaseCallback( Purchases.eProduct product, bool success )
	{
		// The product reported by the store must itself be a credit pack. Otherwise the result is
		// logged as cancelled, even when success is true.
		if ( success && Purchases.IsCreditPack( product ) )
		{
			OnSuccessfullPurchase();

			AnalyticsTracker.Instance().LogPurchaseConfirmed( m_productID, 0, m_numCredits, null, null );
		}
		else
		{
			AnalyticsTracker.Instance().LogPurchaseCancelled( m_productID, 0, m_numCredits, null, null );
		}
	}

	void OnSuccessfullPurchase()
	{
		// Awards the pack plus its extra free amount. For example, a 500-credit pack with 100
		// extra awards 600.
		PlayerData15.Instance().AwardIAPCredits( m_numCredits + InAppPurchaseParams.Instance().GetExtraFree( m_productID, m_numCredits ), m_productID );

		MusicManager.Instance().OnIAP();

		// Recorded only after the credits are awarded.
		InAppPurchaseParams.Instance().ItemPurchased( m_productID );

		// Sent without DontRequireReceiver, so Unity reports an error if no script on this object
		// handles OnInit.
		gameObject.SendMessage( "OnInit" );
	}
}
