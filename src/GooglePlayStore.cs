/*
 * Runs an Android in-app purchase from request to result. Buy stores the product, the currency
 * details and the callback in fields, shows a busy dialog and starts StartPurchase, which waits
 * for IABAndroid to finish initialising before it asks the store for the product. The
 * IABAndroidManager events subscribed in OnEnable drive the rest. A verified signature goes to
 * R2InAppPayments for server validation, while cancel and failure events report failure and close
 * the dialog themselves. ProcessValidationComplete waits until a store event has moved
 * m_transactionState off WORKING, and only a SUCCEEDED state lets it report the validation result.
 * Outside release Android builds, Buy runs a two-second simulated flow instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GooglePlayStore : MonoBehaviour 
{
	/// <summary>
	/// Product of the current transaction. It stays NUM_PRODUCTS until Buy sets it, and Purchases
	/// treats that value as an unknown product.
	/// </summary>
	private Purchases.eProduct m_product = Purchases.eProduct.NUM_PRODUCTS;
	/// <summary>
	/// The caller's callback. Each handler clears it after calling it, so later events for the same
	/// transaction do not call it again.
	/// </summary>
	private PurchaseCallback m_purchaseCallback;
	private R2InAppPayments m_r2Payments;
	/// <summary>
	/// Blocks overlapping purchases: Buy refuses while the state is WORKING, and
	/// ProcessValidationComplete polls this field until a store event replaces WORKING.
	/// </summary>
	private eState m_transactionState;
	private float m_inGameCurrencyAmount;
	private string m_inGameCurrencyType = string.Empty;

	private enum eState
	{
		NONE,
		WORKING,
		CANCELLED,
		SUCCEEDED,
		FAILED,
	}

	public delegate void PurchaseCallback( Purchases.eProduct product, bool success );

	/// <summary>
	/// Set in Awake, so the last GooglePlayStore to wake is the one Instance returns.
	/// </summary>
	private static GooglePlayStore g_instance = null;

	void Awake()
	{
		g_instance = this;
		// The validator is added to this same GameObject, so its coroutines run on this object.
		m_r2Payments = gameObject.AddComponent<R2InAppPayments>();
	}

	public void Buy( Purchases.eProduct product, PurchaseCallback callback, string inGameCurrencyType = null, float inGameCurrencyAmount = 0.0f )
	{
		// A copy flagged by AntiPiracy may still buy if InAppPurchaseParams allows pirate
		// purchases.
		bool allowedToMakePurchases = !AntiPiracy.IsPirateCopy() || InAppPurchaseParams.Instance().AllowPiratePurchases();

		// Getting confirm purchase to work on PC in editor is an absolute nightmare so it's turned off in debug
		if( BuildSettings.IsRelease() && 
			Application.platform == RuntimePlatform.Android )
		{
			// A Buy made while a transaction is WORKING takes the failure branch. Its callback
			// gets false, and the busy dialog is ended with the failure text.
			if( allowedToMakePurchases == true &&
				m_transactionState != eState.WORKING )
			{
				// These details are stored in fields because the store events and the validation
				// step read them later from the fields, not from Buy's parameters.
				m_transactionState = eState.WORKING;
				m_product = product;
				m_inGameCurrencyType = inGameCurrencyType;
				m_inGameCurrencyAmount = inGameCurrencyAmount;
				m_purchaseCallback = callback;

				if( BuildSettings.UseLocalisedStrings() == true )
				{
					BusyDialog.Instance().StartBeingBusy( Localization.instance.Get( "TEXT_Store_Busy" ) );
				}
				else
				{
					BusyDialog.Instance().StartBeingBusy( "Please wait..." );
				}
				
				StartCoroutine( StartPurchase( product ) );
			}
			else
			{
				if( callback != null )
				{
					callback( product, false );
				}

				if( BuildSettings.UseLocalisedStrings() == true )
				{
					BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Fail" ), false );
				}
				else
				{
					BusyDialog.Instance().EndBeingBusy( "Transaction failed", false );
				}
			}
		}
		else
		{
			// The simulated flow uses allowedToMakePurchases as its success flag, so a blocked
			// copy still sees a failure after the delay. It never changes m_transactionState.
			StartCoroutine( DebugFakeBuyFlow( product, allowedToMakePurchases, callback ) );

			if( BuildSettings.UseLocalisedStrings() == true )
			{
				BusyDialog.Instance().StartBeingBusy( Localization.instance.Get( "TEXT_Store_Busy" ) );
			}
			else
			{
				BusyDialog.Instance().StartBeingBusy( "Please wait..." );
			}
		}
	}

	/// <summary>
	/// Calls init on every purchase, then checks the IABAndroid state once per frame. It yields
	/// while the state is INITIALISING, reports failure if billing is unavailable, and otherwise
	/// requests the product by the store id from Purchases.
	/// </summary>
	IEnumerator StartPurchase( Purchases.eProduct product )
	{
		IABAndroid.init( R2Settings.Instance().PublicKey() );

		while( true )
		{
			IABAndroid.eState state = IABAndroid.GetState();

			if( state == IABAndroid.eState.INITIALISING )
			{
				yield return 0;
			}
			else 
			{
				if( state == IABAndroid.eState.FINISHED_NO_BILLING )
				{
					// The enum name is passed as the product id. GetProductEnum matches it back
					// case-insensitively, so the callback receives the same product.
					purchaseFailedEvent( product.ToString(), string.Empty );
					yield break;
				}
				
				IABAndroid.purchaseProduct( Purchases.Instance().GetProductID( product ) );
				yield break;
			}
		}
	}

	public void RestoreTransactions()
	{

	}

	/// <summary>
	/// Waits two seconds of real time, which still passes while Time.timeScale is zero. It then
	/// calls back, ends the dialog to match the success flag and saves the profile, whether the
	/// purchase succeeded or not.
	/// </summary>
	IEnumerator DebugFakeBuyFlow( Purchases.eProduct product, bool success, PurchaseCallback callback )
	{
		float timeout = Time.realtimeSinceStartup + 2.0f;
		while( Time.realtimeSinceStartup < timeout )
		{
			yield return 0;
		}

		if( callback != null )
		{
			callback( product, success );
		}

		if( success == true )
		{
			if( BuildSettings.UseLocalisedStrings() == true )
			{
				BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Success" ), true );
			}
			else
			{
				BusyDialog.Instance().EndBeingBusy( "Transaction successful", true );
			}
		}
		else
		{
			if( BuildSettings.UseLocalisedStrings() == true )
			{
				BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Fail" ), false );
			}
			else
			{
				BusyDialog.Instance().EndBeingBusy( "Transaction failed", false );
			}
		}

		ProfileManager.Instance().Save( true );
	}

/////////////////////////////////////////////////////////////////////////////

	// these functions can be used and the correct purchase event will fire in every case. Make sure and poke around the logs
	// to see what is going on.
	public void DebugTestPurchase()
	{
		// The second argument is sent with the request as the developer payload string.
		IABAndroid.purchaseProduct( "android.test.purchased", "my magical payload of extra data" ); 
	}
	
	
	public void DebugTestRefund()
	{
		IABAndroid.purchaseProduct( "android.test.refunded" ); // you'll get the refund event
	}
	
	
	public void DebugTestUnavailableItem()
	{
		IABAndroid.purchaseProduct( "android.test.item_unavailable" ); // this item is not available. you'll get a failed event					
	}


	// utility method to enable high detail logging on the native side in order to debug anything you need.
	public void DebugEnableHighDetailsLogs()
	{
		IABAndroid.enableLogging( true );
		Debug.LogWarning( "YOU HAVE ENABLED HIGH DETAIL LOGS. DO NOT DISTRIBUTE THE GENERATED APK PUBLICLY. IT WILL DUMP SENSITIVE INFORMATION TO THE CONSOLE!" );
	}
	

	/// <summary>
	/// Because the handlers are attached in OnEnable and detached in OnDisable, the static events
	/// never call this component while it is disabled.
	/// </summary>
	void OnEnable()
	{
		// Listen to all impoirtant events to handle responses and update the UI accordingly.
		IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent += purchaseSignatureVerifiedEvent;
		IABAndroidManager.purchaseSucceededEvent += purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent += purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent += transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent += transactionRestoreFailedEvent;
	}
	
	
	void OnDisable()
	{
		// Remove all event handlers
		IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
		IABAndroidManager.purchaseSignatureVerifiedEvent -= purchaseSignatureVerifiedEvent;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelledEvent;
		IABAndroidManager.purchaseRefundedEvent -= purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailedEvent;
		IABAndroidManager.transactionsRestoredEvent -= transactionsRestoredEvent;
		IABAndroidManager.transactionRestoreFailedEvent -= transactionRestoreFailedEvent;
	}

	void billingSupportedEvent( bool isSupported )
	{
		// Passes the store's billing support answer on to IABAndroid.
		IABAndroid.SetBillingSupportedEvent( isSupported );
	}
	

	/// <summary>
	/// The payload must contain both the signedData and the signature keys. The product and
	/// currency sent for validation come from the fields Buy stored, not from this payload.
	/// </summary>
	void purchaseSignatureVerifiedEvent( Hashtable payload )
	{
		string signedData = payload[ "signedData" ].ToString();
		string signature = payload[ "signature" ].ToString();
		m_r2Payments.StartValidation( signedData, signature, m_product, m_inGameCurrencyType, m_inGameCurrencyAmount, ValidationCompleted );
	}

	
	/// <summary>
	/// Only records success. The callback and the dialog wait for ProcessValidationComplete, which
	/// watches this state.
	/// </summary>
	void purchaseSucceededEvent( string productId, string developerPayload )
	{
		m_transactionState = eState.SUCCEEDED;
	}

	
	void purchaseCancelledEvent( string productId, string developerPayload )
	{
		m_transactionState = eState.CANCELLED;

		if( m_purchaseCallback != null )
		{
			// The product is looked up from the store id. An id that matches no enum name gives
			// NUM_PRODUCTS.
			m_purchaseCallback( Purchases.GetProductEnum( productId ), false );
			m_purchaseCallback = null;
		}

		if( BuildSettings.UseLocalisedStrings() == true )
		{
			BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Cancel" ), false );
		}
		else
		{
			BusyDialog.Instance().EndBeingBusy( "Transaction canceled", false );
		}
	}

	
	/// <summary>
	/// A refund marks the transaction CANCELLED without calling back or changing the dialog.
	/// </summary>
	void purchaseRefundedEvent( string productId, string developerPayload )
	{
		m_transactionState = eState.CANCELLED;
	}


	void purchaseFailedEvent( string productId, string developerPayload )
	{
		m_transactionState = eState.FAILED;

		if( m_purchaseCallback != null )
		{
			m_purchaseCallback( Purchases.GetProductEnum( productId ), false );
			m_purchaseCallback = null;
		}

		if( BuildSettings.UseLocalisedStrings() == true )
		{
			BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Fail" ), false );
		}
		else
		{
			BusyDialog.Instance().EndBeingBusy( "Transaction failed", false );
		}
	}


	void transactionsRestoredEvent()
	{
	}
	

	void transactionRestoreFailedEvent( string error )
	{
	}

	void ValidationCompleted( bool success )
	{
		// Runs as a coroutine because the store's success event may arrive after validation has
		// finished.
		StartCoroutine( ProcessValidationComplete( success ) );
	}

	IEnumerator ProcessValidationComplete( bool success )
	{
		// Checks the state once per frame. A success, cancel, refund or failure event ends the
		// wait.
		while( m_transactionState == eState.WORKING )
		{
			yield return 0;
		}

		// If the store did not report success, this returns without calling back or touching the
		// dialog. The cancel and failure handlers do that work themselves.
		if( m_transactionState != eState.SUCCEEDED )
		{
			success = false;
			yield break;
		}

		if( m_purchaseCallback != null )
		{
			m_purchaseCallback( m_product, success );
			m_purchaseCallback = null;
		}

		// The flag is written into the event text, e.g. "IAP VALIDATION True".
		FlurryBinding.logEvent( "IAP VALIDATION " + success, false );

		if( BusyDialog.Instance() != null )
		{
			if( success == true )
			{
				if( BuildSettings.UseLocalisedStrings() == true )
				{
					BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Success" ), true );
				}
				else
				{
					BusyDialog.Instance().EndBeingBusy( "Transaction successful", true );
				}
			}
			else
			{
				if( BuildSettings.UseLocalisedStrings() == true )
				{
					BusyDialog.Instance().EndBeingBusy( Localization.instance.Get( "TEXT_Store_Fail" ), false );
				}
				else
				{
					BusyDialog.Instance().EndBeingBusy( "Transaction failed", false );
				}
			}
		}
		else
		{
			Debug.LogWarning( "BusyDialog null" );
		}

		// The profile is saved only when validation succeeds.
		if( success == true )
		{
			if( ProfileManager.Instance() != null )
			{
				ProfileManager.Instance().Save( true );
			}
			else
			{
				Debug.LogWarning( "ProfileManager null" );
			}
		}
	}

	public static GooglePlayStore Instance()
	{
		return g_instance;
	}
}
