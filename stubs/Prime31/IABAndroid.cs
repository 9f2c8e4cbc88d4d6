// Stand-in for Prime31's Android in-app billing plug-in: a billing service that never takes payment; a purchase ends in its failed (or, for Google's test id, cancelled) event.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class IABAndroid
{
	public enum eState
	{
		NOT_INITIALISED,
		INITIALISING,
		FINISHED_BILLING,
		FINISHED_NO_BILLING,
	}

	static eState s_state = eState.NOT_INITIALISED;
	static bool s_logging;

	// Starts the service; it answers (billing is supported) through IABAndroidManager.billingSupportedEvent on a later frame.
	public static void init(string publicKey)
	{
		s_state = eState.INITIALISING;
		IABAndroidManager.Post(() => IABAndroidManager.RaiseBillingSupported(true));
	}

	public static eState GetState()
	{
		return s_state;
	}

	public static void SetBillingSupportedEvent(bool isSupported)
	{
		s_state = isSupported ? eState.FINISHED_BILLING : eState.FINISHED_NO_BILLING;
	}

	public static void enableLogging(bool shouldEnable)
	{
		s_logging = shouldEnable;
	}

	public static void purchaseProduct(string productId)
	{
		purchaseProduct(productId, string.Empty);
	}

	// No payment can be taken here: the purchase is reported failed, or cancelled for Google's "android.test.canceled".
	public static void purchaseProduct(string productId, string developerPayload)
	{
		if (s_logging)
		{
			Debug.Log("IABAndroid: purchase of " + productId + " asked for; no payment is taken");
		}
		if (productId == "android.test.canceled")
		{
			IABAndroidManager.Post(() => IABAndroidManager.RaisePurchaseCancelled(productId, developerPayload));
		}
		else
		{
			IABAndroidManager.Post(() => IABAndroidManager.RaisePurchaseFailed(productId, developerPayload));
		}
	}
}

// Receives the billing service's answers and hands them to the listeners on the main loop, one frame after they were asked for.
public class IABAndroidManager : MonoBehaviour
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<Hashtable> purchaseSignatureVerifiedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseRefundedEvent;
	public static event Action<string, string> purchaseFailedEvent;
	public static event Action transactionsRestoredEvent;
	public static event Action<string> transactionRestoreFailedEvent;

	static IABAndroidManager s_instance;
	static List<Action> s_pending = new List<Action>();

	internal static void Post(Action answer)
	{
		s_pending.Add(answer);
		if (s_instance == null)
		{
			GameObject go = new GameObject("IABAndroidManager");
			DontDestroyOnLoad(go);
			s_instance = go.AddComponent<IABAndroidManager>();
		}
	}

	void Update()
	{
		Action[] answers = s_pending.ToArray();
		s_pending.Clear();
		foreach (Action answer in answers)
		{
			answer();
		}
	}

	internal static void RaiseBillingSupported(bool isSupported)
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent(isSupported);
		}
	}

	internal static void RaisePurchaseFailed(string productId, string developerPayload)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(productId, developerPayload);
		}
	}

	internal static void RaisePurchaseCancelled(string productId, string developerPayload)
	{
		if (purchaseCancelledEvent != null)
		{
			purchaseCancelledEvent(productId, developerPayload);
		}
	}

	// For tests only: acts as the store would after a paid purchase (the signed receipt, then the success), at once.
	public static void SimulatePurchaseSucceededForTest(string productId, string signedData, string signature)
	{
		if (purchaseSignatureVerifiedEvent != null)
		{
			Hashtable payload = new Hashtable();
			payload["signedData"] = signedData;
			payload["signature"] = signature;
			purchaseSignatureVerifiedEvent(payload);
		}
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(productId, string.Empty);
		}
	}
}
