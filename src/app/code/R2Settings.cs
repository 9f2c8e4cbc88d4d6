/*
 * Holds the server URLs, developer tokens and keys for the app and builds every endpoint URL from
 * them. The public string fields are serialized by Unity and filled in on the component; the
 * player token is private and changes only through SetPlayerToken. Each URL is the base from
 * R2URL, which picks the production or staging value according to
 * BuildSettings.UseProductionServers, followed by a fixed path, so switching servers moves every
 * endpoint together. Instance returns the most recently awoken component, or null before any
 * Awake.
 */
using UnityEngine;

/*
 *  R2Settings.cs
 *
 *  Supplies developer settings for the application.
 */

public class R2Settings : MonoBehaviour
{
    public string MAIN_STAGING_URL = string.Empty;
    public string MAIN_PRODUCTION_URL = string.Empty;
    public string BI_STAGING_URL = string.Empty;
    public string BI_PRODUCTION_URL = string.Empty;
    public string STAGING_DEV_TOKEN = string.Empty;
    public string PRODUCTION_DEV_TOKEN = string.Empty;
    public string GAME_TOKEN = string.Empty;
    /// <summary>
    /// This starts empty, so player URLs built before a token is set contain an empty segment, as
    /// in "/api/v2/players//games/" followed by the game token.
    /// </summary>
    private string PLAYER_TOKEN = string.Empty;
    public string SR_GOOGLE_PLAY_PUBLIC_KEY = string.Empty;
    public string ZALTAVAN_GOOGLE_PLAY_PUBLIC_KEY = string.Empty;

    //---------------------------------------
    // static
    private static R2Settings g_instance = null;

    //---------------------------------------
    // public
    public string DevToken()
    {
        // Like BiURL and R2URL, this reads the server choice on every call instead of caching it.
        if (BuildSettings.UseProductionServers())
        {
            return PRODUCTION_DEV_TOKEN;
        }
        else
        {
            return STAGING_DEV_TOKEN;
        }
    }

    //---------------------------------------
    public string LeaderboardURL()
    {
        return (R2URL() + "/api/v2/games/" + GAME_TOKEN);
    }

    //---------------------------------------
    public string LeaderboardPlayerURL()
    {
        // With base B, player P and game G this yields "B/api/v2/players/P/games/G".
        return (R2URL() + "/api/v2/players/" + PLAYER_TOKEN + "/games/" + GAME_TOKEN);
    }

    //---------------------------------------
    public string PaymentsURL()
    {
        return (R2URL() + "/api/v2/players/" + PLAYER_TOKEN + "/payment/verification/");
    }

    //---------------------------------------
    public string BiURL()
    {
        if (BuildSettings.UseProductionServers())
        {
            return BI_PRODUCTION_URL;
        }
        else
        {
            return BI_STAGING_URL;
        }
    }

    //---------------------------------------
    public string TimeSyncURL()
    {
        return (R2URL() + "/v1/sync/");
    }

    //---------------------------------------
    public string DownloadTweakFileURL()
    {
        return (R2URL() + "/v1/content/");
    }

    //---------------------------------------
    public string TweakFileVersionURL()
    {
        return (R2URL() + "/v1/content/version");
    }

    //---------------------------------------
    public string InventoryPurchasedURL()
    {
        return (R2URL() + "/v1/inventory/purchase");
    }

    //---------------------------------------
    public string InventoryConsumedURL()
    {
        return (R2URL() + "/v1/inventory/consume");
    }

    //---------------------------------------
    public string UserURL()
    {
        return (R2URL() + "/v1/user");
    }

    //---------------------------------------
    public string OfferURL()
    {
        // The device identifier is embedded in the path; R2Offerwall strips the base from this
        // string and signs the remaining path.
        return R2URL() + "/v3/apps/" + GAME_TOKEN + "/users/" + (SystemInfo.deviceUniqueIdentifier) + "/offer_walls.json";
    }

    //---------------------------------------
    public string PublicKey()
    {
        // Returns the ZALTAVAN key whichever server is in use.
        return ZALTAVAN_GOOGLE_PLAY_PUBLIC_KEY;
    }

    //---------------------------------------
    public void SetPlayerToken(string token)
    {
        // Null or empty tokens are ignored, so a previously set token is kept.
        if (!string.IsNullOrEmpty(token))
        {
            PLAYER_TOKEN = token;
        }
    }

    //---------------------------------------
    public string PlayerToken()
    {
        return PLAYER_TOKEN;
    }

    //---------------------------------------
    public string GameToken()
    {
        return GAME_TOKEN;
    }

    //---------------------------------------
    public string R2URL()
    {
        if (BuildSettings.UseProductionServers())
        {
            return MAIN_PRODUCTION_URL;
        }
        else
        {
            return MAIN_STAGING_URL;
        }
    }

    //---------------------------------------
    // Mono
    void Awake()
    {
        // A second R2Settings would replace this one as the instance.
        g_instance = this;
    }

    //=======================================
    // static
    public static R2Settings Instance()
    {
        return g_instance;
    }
}
