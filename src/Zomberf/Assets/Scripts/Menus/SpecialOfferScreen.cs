using UnityEngine;

// The special offer (starter pack) the front end shows instead of the MissionScreen: buy it or turn it down, then on to the MissionScreen.
public class SpecialOfferScreen : MonoBehaviour
{
	void OnBuyClicked()
	{
		GooglePlayStore.Instance().Buy( SpecialOfferData.Instance().GetOfferDetails().m_productID, PurchaseCallback );
	}

	void OnNoThanksClicked()
	{
		SpecialOfferData.Instance().OfferRejected();

		FrontEndStateController.Instance().TransitionToNewScreen( "MissionScreen" );
	}

	void PurchaseCallback( Purchases.eProduct product, bool success )
	{
		if ( success )
		{
			SpecialOfferData.Instance().OfferAccepted();
		}

		FrontEndStateController.Instance().TransitionToNewScreen( "MissionScreen" );
	}
}
