/*
 * Completes purchases at once without contacting a store. Buy calls the callback straight away and
 * then shows a success message. GetPriceList returns a fixed four-entry list that it builds on the
 * first request. IsAppStoreDown reports true only for the BAD state, and this class only ever sets
 * the state to UNKNOWN.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreKit : MonoBehaviour 
{
	public enum eProduct
	{
		ONE_MILLION,
		TWO_HUNDRED_K,
		XP_MULTIPLIER,
		CREDITS_MULTIPLIER,
		NUM_PRODUCTS
	};

	private enum eProductState
	{
		OK,
		BAD,
		UNKNOWN
	};

	public delegate void ProductPurchasedCallback();
	public delegate void PriceListCallback( List<string>  priceList );

	private static StoreKit g_instance = null;
	private List<string> m_priceList = null;

	private eProductState m_productState = eProductState.UNKNOWN;

	public void Buy( eProduct product, ProductPurchasedCallback callback )
	{
		// The callback runs before the popup, and the popup is shown only if FrontEndPurchasePopUp
		// has an instance.
		callback();

		if( FrontEndPurchasePopUp.Instance() )
		{
			FrontEndPurchasePopUp.Instance().ShowMessage( "In-App Purchase Successful", 2.0f );
		}
	}

	public void GetPriceList( PriceListCallback callback )
	{
		if( m_priceList == null )
		{
			// Built once and then reused, so every caller receives the same list instance.
			m_priceList = new List<string>(4) { "3.99", "1.99", "0.69", "0.69" };
		}
		
		callback( m_priceList );
	}
	
	public bool IsAppStoreDown()
	{
		return m_productState == eProductState.BAD;
	}
	
	void Awake()
	{
		g_instance = this;
	}

	public static StoreKit Instance()
	{
		return g_instance;
	}
}
