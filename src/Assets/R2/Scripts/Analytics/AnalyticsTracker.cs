/*
 * Sends game analytics to two back ends: a ZALTAVANAnalytics instance built once R2Settings exist,
 * and the static FlurryBinding calls. Start registers the singleton, waits frame by frame for
 * settings, then starts tracking and picks the purchase provider string and platform id. Callers
 * take the shared base parameters from GetParamsDictionary, add their own keys and pass them to
 * LogEvent or the purchase methods. The Flurry session is started with StartSession, then ended
 * and restarted around application pause and ended on quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsTracker : MonoBehaviour
{
	/// <summary>
	/// Assigned on the first frame of Start, before the settings wait, so Instance() is non-null
	/// while the analytics object may still be missing.
	/// </summary>
	private static AnalyticsTracker g_instance;

	/// <summary>
	/// Null until Start sees R2Settings; NewInstall and LogEvent test it first, so events sent
	/// before then skip this back end.
	/// </summary>
	private ZALTAVANAnalytics m_anaytics;
	private string m_purchaseProvider;
	private int m_platformId;
	
	/// <summary>
	/// Reused buffer: every GetParamsDictionary call clears and refills this same object, so keys a
	/// caller adds last only until the next call.
	/// </summary>
	private Dictionary<string, string> m_paramsDictionary = new Dictionary<string, string>(32);
	
	private IEnumerator Start()
	{
		// Set before the loop so other components can reach the tracker while settings are still
		// loading.
		g_instance = this;
		
		// Init the position which will be read by evergreen later
		float lat = 0.0f;
		float lon = 0.0f;
		
		// Need to wait until R2Settings are present
		while (R2Settings.Instance()==null)
		{
			// Yielding resumes on the next frame, so the check runs once per frame until settings
			// appear.
			yield return 0;
		}

		// Start analytics
		ZALTAVANAnalytics.init_tracking(R2Settings.Instance().BiURL(), true);
		m_anaytics = ZALTAVANAnalytics.new_instance(R2Settings.Instance().DevToken(), R2Settings.Instance().GameToken(), SystemInfo.deviceUniqueIdentifier, string.Empty, lat, lon, this.gameObject);

		// Evergreen specific stuff
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			m_purchaseProvider = "iOS";
			// The platform id goes to session() and the provider string goes to every purchase()
			// call.
			m_platformId = 2;
		}
		else
		{
			// Assume anything other than iPhone is Android
			m_purchaseProvider = "Google";
			m_platformId = 1;
		}
	}

	public Dictionary<string, string> GetParamsDictionary()
	{
		// Cleared first because Add throws on a key left from the previous call.
		m_paramsDictionary.Clear();
		m_paramsDictionary.Add("Segmentation", R2TweakFileDownloader.GetTweakSet().ToString());
		m_paramsDictionary.Add("IsPirateCopy", AntiPiracy.IsPirateCopy().ToString());
		m_paramsDictionary.Add("DeviceModel", GetDeviceDesc());
		m_paramsDictionary.Add("AppVersion", BuildSettings.GameVersion());
		m_paramsDictionary.Add("PlayerName", ProfileManager.Instance().GetPlayerName());

		return m_paramsDictionary;
	}

	// Logs the NewInstall event
	public void NewInstall()
	{
		if (m_anaytics)
		{
			Dictionary<string, string> paramsDictionary = GetParamsDictionary();
			
			m_anaytics.track("account_created", paramsDictionary);
		}
	}
	
	// Logs the StartSession event
	public void StartSession()
	{
		// Uses m_anaytics without a check, so this must run after Start has finished setting it
		// up.
		Dictionary<string, string> paramsDictionary = GetParamsDictionary();
		
		m_anaytics.session("Started", m_platformId, SystemInfo.deviceUniqueIdentifier, BuildSettings.GameVersion(), GetDeviceDesc(), string.Empty, paramsDictionary);
		
		// Paired with endSession in OnApplicationPause and OnApplicationQuit.
		FlurryBinding.startSession(FLURRY_GAME_TOKEN);
		FlurryBinding.setReportLocation(true);
	}
	
	// Logs an arbitrary event
	public void LogEvent(string eventName, Dictionary<string, string> parameters = null)
	{
		// Log event to evergreen
		if (m_anaytics)
		{
			m_anaytics.track(eventName, parameters);
		}

		// Log event to flurry
		if (parameters == null)
		{
			// With no caller parameters the ZALTAVANAnalytics track above gets null, while Flurry
			// gets the base set built here.
			parameters = GetParamsDictionary();
		}
		
		// The indexer overwrites an existing DeviceID instead of throwing, and the change lands in
		// the caller's dictionary.
		parameters["DeviceID"] = "" + SystemInfo.deviceUniqueIdentifier;
		FlurryBinding.logEventWithParameters(eventName, parameters, false);
	}
	
	public void LogPurchaseStarted(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string,string> parameters = null)
	{
		LogPurchase("Started", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}

	public void LogPurchaseConfirmed(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string,string> parameters = null)
	{
		LogPurchase("Confirmed", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}

	public void LogPurchaseCancelled(Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string,string> parameters = null)
	{
		LogPurchase("Cancelled", productID, goldPurchased, creditsPurchased, lastScreenBeforePurchases, parameters);
	}

	/// <summary>
	/// Gold takes priority over credits: gold 0 and credits 50 log "Credits" with amount 50; both
	/// zero log a null item with amount 0.
	/// </summary>
	public void LogPurchase(string action, Purchases.eProduct productID, int goldPurchased = 0, int creditsPurchased = 0, string lastScreenBeforePurchases = null, Dictionary<string,string> parameters = null)
	{
		if (parameters == null)
		{
			parameters = new Dictionary<string, string>();
		}
		
		// The dictionary passed in must not already hold ProductID, since Add throws on a
		// duplicate key.
		parameters.Add("ProductID", productID.ToString());

		string currency = Purchases.Instance().GetCurrencyCode();
		float cost = Purchases.Instance().GetProductPrice(productID);

		// Log to evergreen
		if (goldPurchased > 0)
		{
			m_anaytics.purchase(action, m_purchaseProvider, "Gold", goldPurchased, currency, cost, lastScreenBeforePurchases, parameters);
		}
		else if (creditsPurchased > 0)
		{
			m_anaytics.purchase(action, m_purchaseProvider, "Credits", creditsPurchased, currency, cost, lastScreenBeforePurchases, parameters);
		}
		else
		{
			m_anaytics.purchase(action, m_purchaseProvider, null, 0, currency, cost, lastScreenBeforePurchases, parameters);
		}

		// Log to Flurry
		FlurryBinding.logEventWithParameters("Purchase" + action, parameters, false);
		
		// Only confirmed purchases log RealMoneySpent, through LogEvent so it reaches both back
		// ends with DeviceID added.
		if (action == "Confirmed")
		{
			// Flurry goal: real money spent
			parameters = GetParamsDictionary();
			// Here ProductID is the store id from GetProductID, unlike the enum name used in the
			// first Flurry event.
			parameters.Add("ProductID", Purchases.Instance().GetProductID(productID));
			parameters.Add("ProductTitle", Purchases.Instance().GetProductTitle(productID));
			parameters.Add("Currency", currency);
			parameters.Add("Cost", cost.ToString());
			LogEvent("RealMoneySpent", parameters);
		}
		
		// Send goal to Flurry
		FlurryBinding.logEvent("IAP " + Purchases.Instance().GetProductID(productID) + " " + action, false);
	}

	private void OnApplicationQuit()
	{
		FlurryBinding.endSession();
	}

	/// <summary>
	/// Pausing ends the Flurry session and resuming opens a new one with the same key.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			FlurryBinding.endSession();
		}
		else
		{
			FlurryBinding.startSession(FLURRY_GAME_TOKEN);
		}
	}
	
	/// <summary>
	/// In the editor returns "Unity Editor " plus the Unity version instead of the host machine's
	/// model.
	/// </summary>
	private static string GetDeviceDesc()
	{
		if (Application.isEditor)
		{
			return "Unity Editor " + Application.unityVersion;
		}
		else
		{
			return SystemInfo.deviceModel;
		}
	}
	
	public static AnalyticsTracker Instance()
	{
		return g_instance;
	}
	
	/// <summary>
	/// Key passed to every FlurryBinding.startSession call.
	/// </summary>
	private const string FLURRY_GAME_TOKEN = "FLURRY_API_KEY_PLACEHOLDER";
}
