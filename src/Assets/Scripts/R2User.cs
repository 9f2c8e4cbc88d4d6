using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class R2User : MonoBehaviour
{
    bool m_isBusy;

    // different results yielded from a register user request
    public enum eStatus
    {
        OK,
        ERROR,
        NAME_TAKEN,
        NAME_TOO_RUDE,
    }

    // Callback type for user ready notification
    public delegate void UserCallback(eStatus success);

    public R2User()
    {
    }

    // Returns true iff we are currently in the process of connecting to A2 to set a username
    public bool IsBusy()
    {
        return m_isBusy;
    }

    // Attempt to register the user, provided the name provided has not been taken
    // This is not deterministic, as this could be called whilst a username registration is still in progress. Under this circumstance, we simply return false.
    public bool RegisterUserName(string userName, UserCallback callback)
    {
        if (!m_isBusy)
        {	// We can't launch another task while we're busy!

            char[] trimChars = new char[] { '\n', '\r' };
            userName = userName.Trim(trimChars);

            // create a callback parameters hashtable
            Hashtable parameters = new Hashtable();
            parameters.Add("app_token", R2Settings.Instance().GameToken());
            parameters.Add("app_uid", SystemInfo.deviceUniqueIdentifier);
            parameters.Add("name", userName);

            // Time and nonce are used to prevent unauthorized sign-in and packer tampering, respectively.
            parameters.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSeconds()));   
            parameters.Add("nonce", Nonce.GetNonce());
            parameters.Add("sig", R2Signature.GetSig(parameters));

            // asynchronous program to keep us responsive
            StartCoroutine(do_register(parameters, callback));

            return true;
        }

        return false;
    }

    // asynchronous worker function to be run by a co-routine
    System.Collections.IEnumerator do_register(Hashtable parameters, UserCallback callback)
    {
        m_isBusy = true;

        // convert a hashtable into JSON byte array
        byte[] postDataBytes = HttpUtils.GetJsonBytes(parameters);

        // attempt to connect, pass the post data
        HTTP.Request request = new HTTP.Request("PUT", R2Settings.Instance().UserURL(), postDataBytes);

        // add developer token to header to identify us as legit
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        // The content type needs to be set to json, to ensure the JSON encoded POST data is parsed correctly.
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");

        // send the registration request to A2
        request.Send();

        // Wait for us to retrieve our stuff back from the web
        while (!request.isDone)
        {
            yield return 0;
        }

        // if the request completed OK, check the results
        if (request.response != null && request.response.status == 200)
        {
            // Verify Status code
            Hashtable meta = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
            if (meta != null)
            {
                int statusCode = (int)(double)meta["status"];

                if (statusCode != 200)
                {
                    callback(eStatus.ERROR);
                    m_isBusy = false;
                    yield break;
                }
            }

            // Look up the response for our login results
            Hashtable register = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);

            if (register != null)
            {
                string usernameStatus = register["status"] as string;
                if (usernameStatus == "NOT AVAILABLE")
                {
                    callback(eStatus.NAME_TAKEN);
                }
                else if (usernameStatus == "NOT PERMITTED")
                {
                    callback(eStatus.NAME_TOO_RUDE);
                }
                else
                {
                    if (usernameStatus == "ALREADY UP-TO-DATE" || usernameStatus == "NOTHING TO DO")
                    {
                        // log analytics when the user re-enters an existing name
                        Dictionary <string, string > analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
                        analyticsParams.Add("Username", (parameters["name"] as string));
                        AnalyticsTracker.Instance().LogEvent("Username reentered", analyticsParams);

                        if (BuildSettings.IsRelease())
                        {
                            SpecialOfferData.Instance().DisableStarterPack();
                            InAppPurchaseParams.Instance().DisableStarterPack();
                        }
                    }
                    else if (usernameStatus == "UPDATED" && BuildSettings.IsRelease())
                    {
                        SpecialOfferData.Instance().DisableStarterPack();
                        InAppPurchaseParams.Instance().DisableStarterPack();
                    }

                    callback(eStatus.OK);
                }
            }
        }
        else
        {
            // Fail
            callback(eStatus.ERROR);
        }

        m_isBusy = false;
    }
}
