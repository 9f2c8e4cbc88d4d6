/*
 * Fetches one page of offer-wall entries for the device, labelled as Android, and hands them to
 * the caller one offer at a time. GetOffers refuses while a fetch is running; otherwise it starts
 * do_get_offers, which builds device and locale query fields, signs them together with the offer
 * URL's path, sends a GET and parses the JSON reply. Each record in the recommendations data list
 * becomes one NewOfferCallback call. A failed request, a non-200 meta status or an empty list
 * produces a single NoOffersCallback call instead. m_isBusy is set for the length of the request
 * and is also cleared in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class R2Offerwall : MonoBehaviour
{
    public delegate void NewOfferCallback(String name, String publisher, String url, String icon_url, String description, int price, int payout);
    public delegate void NoOffersCallback();

    private bool m_isBusy;

    public R2Offerwall()
    {
    }

    //---------------------------------------
    void OnDisable()
    {
        // Clearing the flag here lets GetOffers start a new fetch after the component is
        // re-enabled, even if an earlier fetch never cleared it.
        m_isBusy = false;
    }

    //---------------------------------------
    public bool IsBusy()
    {
        return m_isBusy;
    }

    public bool GetOffers(int page, NewOfferCallback callback, NoOffersCallback no_offers)
    {
        if (m_isBusy)
        {
            return false;
        }

        StartCoroutine(do_get_offers(page, callback, no_offers));

        return true;
    }

    //---------------------------------------
    private IEnumerator do_get_offers(int page, NewOfferCallback callback, NoOffersCallback no_offers)
    {
        m_isBusy = true;

        Hashtable parameters = new Hashtable();

        parameters.Add("mac_address", Device.GetMacAddressNice());
        parameters.Add("platform", "android");
        parameters.Add("platform_type", Device.IsAndroidTablet() ? "tablet" : "phone");
        parameters.Add("platform_version", Device.GetAndroidSDKVersion());
        parameters.Add("android_id", Device.GetDeviceID());
        parameters.Add("language_code", LocaleAndroid.GetLanguage());
        // The page number is sent as text, so both the signature and the query use its string
        // form.
        parameters.Add("page", page.ToString());

        string hostURL = R2Settings.Instance().OfferURL();
        // Only the path is signed: removing the R2URL base turns the full offer URL into its path,
        // which GetSigV3 places in front of the sorted parameters.
        string sigURL = hostURL.Replace(R2Settings.Instance().R2URL(), String.Empty);
        parameters.Add("sig", R2Signature.GetSigV3(sigURL, parameters));

        string url = HttpUtils.MakeURL(hostURL, parameters, false);
        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");
        request.Send();

        while (!request.isDone)
        {
			yield return 0;
        }

        // The flag is cleared before any callback runs, so a callback may start the next page
        // fetch.
        m_isBusy = false;

        if (request.response == null || request.response.status != 200)
        {
            no_offers();
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
            if (ht != null)
            {
                int status = (int)(((double)ht["status"]));
                if (status != 200)
                {
                    no_offers();
                    yield break;
                }
            }

            ht = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
            if (ht != null)
            {
                Hashtable recommendations = ht["recommendations"] as Hashtable;

                ArrayList recData = recommendations["data"] as ArrayList;
                // An empty list is reported through no_offers rather than as zero offer callbacks.
                if (recData.Count == 0)
                {
                    no_offers();
                    yield break;
                }

                foreach (object record in recData)
                {
                    String offer_name = string.Empty;
                    String publisher = string.Empty;
                    String offer_url = string.Empty;
                    String icon_url = string.Empty;
                    String description = string.Empty;
                    int price = 0;
                    // Payout defaults to the configured offer-wall reward and is replaced only
                    // when the record supplies a numeric payout; price defaults to zero.
                    int payout = InAppPurchaseParams.Instance().m_offerWallReward;

                    Hashtable recItem = record as Hashtable;
                    // Unknown keys are ignored; a text field whose value is not a string becomes
                    // null through the as cast.
                    foreach (string key in recItem.Keys)
                    {
                        object value = recItem[key];
                        if (key == "name")
                        {
                            offer_name = value as string;
                        }
                        else if (key == "publisher")
                        {
                            publisher = value as string;
                        }
                        else if (key == "url")
                        {
                            offer_url = value as string;
                        }
                        else if (key == "icon_url")
                        {
                            icon_url = value as string;
                        }
                        else if (key == "description")
                        {
                            description = value as string;
                        }
                        else if (key == "price" && value is Double)
                        {
                            // Only double values are taken; other types leave the default in
                            // place. Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5
                            // becomes 4.
                            price = Convert.ToInt32((double)recItem[key]);
                        }
                        else if (key == "payout" && value is Double)
                        {
                            payout = Convert.ToInt32((double)recItem[key]);
                        }
                    }

                    // Text fields missing from a record are passed as empty strings.
                    callback(offer_name, publisher, offer_url, icon_url, description, price, payout);
                }
            }
        }
    }
}
