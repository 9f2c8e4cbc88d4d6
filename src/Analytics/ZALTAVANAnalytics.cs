/*
 * Builds analytics events as key/value tables and sends each one as a GET request to a tracking
 * endpoint. init_tracking sets a static base URL and a test flag that every instance shares, so it
 * must run before any event is posted. new_instance then attaches a component that holds the
 * per-user tokens. Each event method starts from GetParams, adds its own keys and any caller
 * extras, and hands the table to the PostToServer coroutine. Events are fire-and-forget: nothing
 * is returned or retried.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ZALTAVANAnalytics : MonoBehaviour
{
    public static void init_tracking(string queue_path, bool test = false)
    {
        test_mode = test;
        m_hostURL = queue_path;

        // Normalises the base so the path suffix joins cleanly: "api" and "api/" both become
        // "api/v1/track/".
        if (!m_hostURL.EndsWith("/"))
        {
            m_hostURL += "/";
        }

        m_hostURL += "v1/track/";
    }

    /// <summary>
    /// Always adds a new component to target, so calling this twice on one object leaves two
    /// trackers. The coordinates are only starting values; GetParams overwrites them whenever a
    /// location lookup succeeds.
    /// </summary>
    public static ZALTAVANAnalytics new_instance(string token, string app_token, string app_uid, string client_ip, float lat, float lon, GameObject target)
    {
        ZALTAVANAnalytics zaltavanAnalytics = target.AddComponent<ZALTAVANAnalytics>();

        zaltavanAnalytics.m_developerToken = token;
        zaltavanAnalytics.m_gameToken = app_token;
        zaltavanAnalytics.m_userUID = app_uid;
        zaltavanAnalytics.m_lat = lat;
        zaltavanAnalytics.m_long = lon;

        return zaltavanAnalytics;
    }

    public void track(string type, Dictionary<string, string> Params)
    {
        Hashtable p = GetParams();

        p.Add("type", type);

        // Hashtable.Add throws on a duplicate key, so extra keys must not repeat a key already
        // added, such as type, ts or app_token.
        if (Params != null)
        {
            foreach (string k in Params.Keys)
                p.Add(k, Params[k]);
        }

        // Only track checks that the object is active before starting the coroutine; the other
        // event methods start it unconditionally.
        if (gameObject.active == true)
        {
            StartCoroutine(PostToServer(p, false));
        }
    }

	public void install(string user_action, int p_id, string p_uid, string source, Dictionary<string, string> Params)
	{
        // Any action outside these four is logged and dropped without sending anything.
        if (user_action != "Installed" && user_action != "Updated" && user_action != "Cancelled" && user_action != "Visited")
        {
            Debug.LogError("Invalid user action passed to ZALTAVANAnalytics.install: " + user_action);
            return;
        }

        Hashtable p = GetParams();

        p.Add("type", "Install");
		p.Add("user_action", user_action);
		p.Add("p_id", p_id.ToString());
		// Trim is called on p_uid, so a null id throws before anything is sent.
		p.Add("p_uid", p_uid.Trim());
		if (Params != null)
        {
			foreach (string k in Params.Keys)
		    	p.Add(k, Params[k]);
		}
        StartCoroutine(PostToServer(p, false));
    }
		
	public void session(string user_action, int p_id, string p_uid, string app_version, string client, string source, Dictionary<string, string> Params)
	{
        if (user_action != "Started")
        {
            Debug.LogError("Invalid user action passed to ZALTAVANAnalytics.session: " + user_action);
            return;
        }

        Hashtable p = GetParams();

		p.Add("type", "Session");
		p.Add("user_action", user_action);
		p.Add("p_id", p_id.ToString());
		p.Add("p_uid", p_uid.Trim());
		p.Add("app_version", app_version);
		p.Add("client", client);

        // A null or empty source is left out of the request rather than sent blank.
        if (!string.IsNullOrEmpty(source))
        {
            p.Add("source", source);
        }
        if (Params != null)
        {
            foreach (string k in Params.Keys)
                p.Add(k, Params[k]);
        }

        StartCoroutine(PostToServer(p, false));
    }
	
	public void purchase(string user_action, string provider, string currency, float amount,
	                     string cost_currency, float cost, string source, Dictionary<string, string> Params)
	{
        if (user_action != "Started" && user_action != "Cancelled" && user_action != "Confirmed")
        {
            Debug.LogError("Invalid user action passed to ZALTAVANAnalytics.purchase: " + user_action);
            return;
        }

        Hashtable p = GetParams();
        p.Add("type", "Purchase");
		p.Add("user_action", user_action);
		p.Add("provider", provider);
		
		// Money fields are sent only as a pair and only for a positive amount: currency "USD" with
		// amount 0 sends neither key.
		if (!string.IsNullOrEmpty(currency) && amount > 0)
		{
			p.Add("currency", currency);
			p.Add("amount", amount.ToString());			
		}
		
		if (!string.IsNullOrEmpty(cost_currency) && cost > 0)
		{
			p.Add("cost_currency", cost_currency);
			p.Add("cost", cost.ToString());			
		}

        if (!string.IsNullOrEmpty(source))
        {
            p.Add("source", source);
        }
		if (Params != null)
        {
			foreach (string k in Params.Keys)
		    	p.Add(k, Params[k]);
		}
        StartCoroutine(PostToServer(p, false));
    }
	
	public void offer(string user_action, string provider, string offer_type, string offer_desc
	                  , string currency, float amount, string offer_currency, float offer_amount, string source, Dictionary<string, string> Params)
	{
        if (user_action != "Started" && user_action != "Cancelled" && user_action != "Confirmed")
        {
            Debug.LogError("Invalid user action passed to ZALTAVANAnalytics.offer: " + user_action);
            return;
        }

        Hashtable p = GetParams();
		p.Add("type", "Offer");
		p.Add("user_action", user_action);
		p.Add("provider", provider);
		p.Add("offer_type", offer_type);
		p.Add("offer_desc", offer_desc);
		if (!string.IsNullOrEmpty(currency) && amount > 0)
		{
            p.Add("currency", currency);
			p.Add("amount", amount.ToString());
		}
		if (!string.IsNullOrEmpty(offer_currency) && offer_amount > 0)
		{
            p.Add("offer_currency", offer_currency);
			p.Add("offer_amount", offer_amount.ToString());
		}
        if (!string.IsNullOrEmpty(source))
        {
            p.Add("source", source);
        }
		if (Params != null)
        {
			foreach (string k in Params.Keys)
		    	p.Add(k, Params[k]);
		}
        StartCoroutine(PostToServer(p, false));
    }

    /// <summary>
    /// Common fields for every event. ts is the current time in seconds floored to a whole number,
    /// e.g. 1234.9 becomes "1234".
    /// </summary>
    private Hashtable GetParams()
    {
        Hashtable p = new Hashtable();
        p.Add("app_token", m_gameToken);
        p.Add("app_uid", m_userUID);
        p.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSeconds()).ToString());
        p.Add("nonce", Nonce.GetNonce().ToString());
        p.Add("test", test_mode.ToString());
		
        // Location keys are added only after a successful lookup, and that lookup also refreshes
        // the stored coordinates; otherwise lat and lon are left out. Invariant culture keeps the
        // decimal separator a dot on any device locale.
        if (LocationController.Instance().GetStatus() == LocationController.eStatus.SUCCESSFULL)
        {
            m_lat = LocationController.Instance().GetLatitude();
            m_long = LocationController.Instance().GetLongitude();
            p.Add("lat", m_lat.ToString(CultureInfo.InvariantCulture));
            p.Add("lon", m_long.ToString(CultureInfo.InvariantCulture));
        }
		
		return p;
    }

    /// <summary>
    /// secure is passed straight to HttpUtils.MakeURL with the parameters, and every caller here
    /// passes false. The developer token travels as a header rather than in the query, and the
    /// coroutine only waits for completion without reading the response.
    /// </summary>
    private IEnumerator PostToServer(Hashtable parameters, bool secure)
    {
        var request = new HTTP.Request("GET", HttpUtils.MakeURL(m_hostURL, parameters, secure));
		
        request.AddHeader("X-R2-Developer", m_developerToken);
        request.Send();
		
		while (!request.isDone) yield return 0;
    }

    private float m_lat;
    private float m_long;
    private string m_developerToken = string.Empty;
    private string m_gameToken = string.Empty;
    private string m_userUID = string.Empty;
    /// <summary>
    /// Static, so all instances post to the one endpoint set by init_tracking.
    /// </summary>
    private static string m_hostURL = string.Empty;

    private static bool test_mode = false;
}
