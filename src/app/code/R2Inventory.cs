/*
 * Reports inventory purchases and consumption to the server and returns the resulting balances
 * through a callback. Purchase and Consume each build a request table and start do_upload, which
 * syncs time with the server, adds identity, timestamp, nonce and signature fields, posts the
 * table as JSON and waits for the reply. Only one upload runs at a time: m_isBusy is set when the
 * coroutine starts and cleared once the response arrives, and both entry points return false while
 * it is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class R2Inventory : MonoBehaviour
{
    public delegate void InventoryCallback(bool success, Hashtable balances);

    private bool m_isBusy;

    public R2Inventory()
    {
    }

    //---------------------------------------
    // public
    public bool IsBusy()
    {
        return m_isBusy;
    }

    //---------------------------------------
    public bool Purchase(string item, int amount, string currency, float price, bool realMoney, InventoryCallback callback)
    {
        // StartCoroutine runs do_upload up to its first yield at once, so the busy flag is already
        // set by the time this method returns true.
        if (m_isBusy)
        {
            return false;
        }

        Hashtable purchase = new Hashtable();

        purchase.Add(item, amount);

        Hashtable cost = new Hashtable();
        cost.Add(currency, price);

        Hashtable table = new Hashtable();
        table.Add("purchase", purchase);
        table.Add("cost", cost);
        // The validate entry is added only for real-money purchases; other purchases send no
        // validate field.
        if (realMoney)
        {
            table.Add("validate", false);
        }

        StartCoroutine(do_upload(R2Settings.Instance().InventoryPurchasedURL(), table, callback));

        return true;
    }

    //---------------------------------------
    public bool Consume(string item, int amount, InventoryCallback callback)
    {
        if (m_isBusy)
        {
            return false;
        }

        // Zero or negative amounts are refused before any request is made.
        if (amount < 1)
        {
            return false;
        }

        Hashtable consume = new Hashtable();
        consume.Add(item, amount);

        Hashtable table = new Hashtable();
        table.Add("consume", consume);
        table.Add("validate", false);

        StartCoroutine(do_upload(R2Settings.Instance().InventoryConsumedURL(), table, callback));

        return true;
    }

    private IEnumerator do_upload(string hostURL, Hashtable parameters, InventoryCallback callback)
    {
        m_isBusy = true;

        R2TimeSync.Instance().SyncTimeWithServer();

        while (R2TimeSync.Instance().IsBusy())
        {
            yield return 0;
        }

        parameters.Add("app_token", R2Settings.Instance().GameToken());
        parameters.Add("app_uid", SystemInfo.deviceUniqueIdentifier);
        // ts is floored to whole seconds from CurrentTime, while ts_sent comes from R2TimeSync
        // after the sync above has finished.
        parameters.Add("ts", Mathf.FloorToInt((float)CurrentTime.GetCurrentTimeInSeconds()));
        parameters.Add("nonce", Nonce.GetNonce());
        parameters.Add("ts_sent", R2TimeSync.Instance().GetServerTimeInSeconds());
        // The signature covers every field added so far, so it must stay the last entry; anything
        // added after it would not be signed.
        parameters.Add("sig", R2Signature.GetSig(parameters));

        byte[] postDataBytes = HttpUtils.GetJsonBytes(parameters);
        HTTP.Request request = new HTTP.Request("POST", hostURL, postDataBytes);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Accept", "*/*");
        request.Send();

        while (!request.isDone)
        {
            yield return 0;
        }

        m_isBusy = false;

        // A missing response or any non-200 HTTP status reports failure with no balances.
        if (request.response == null || request.response.status != 200)
        {
            callback(false, null);
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
            if (ht != null)
            {
                int status = (int)(((double)ht["status"]));
                // A meta block with a non-200 status overrides an HTTP 200 and reports failure.
                if (status != 200)
                {
                    callback(false, null);
                    yield break;
                }
            }

            ht = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
            if (ht != null)
            {                
                // Balances come from the inventory entry of the response; the callback receives
                // null for them if that entry is absent or is not a table.
                callback(true, ht["inventory"] as Hashtable);
            }
            else
            {
                callback(false, null);
            }
        }
    }
}
