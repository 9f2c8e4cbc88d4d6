/*
 * Downloads a tweak file and then its version number from the content server in two chained
 * requests. DownloadTweakFile refuses while busy; otherwise it starts download_file, which sends a
 * signed GET for the file. A 200 reply without a meta entry is taken as the file itself and passed
 * to get_file_version, which fetches the version with a second signed GET and then calls the
 * callback with both. m_isBusy stays set across the hand-off and is cleared when the chain ends.
 * Each file name gets a per-device tweak set letter, so a device always asks for the same variant.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class R2TweakFileDownloader : MonoBehaviour
{
    public delegate void FileDownloadedCallback(byte[] bytes, int newVersionNumber);

    private bool m_isBusy;

    //---------------------------------------
    public R2TweakFileDownloader()
    {
    }

    //---------------------------------------
    // public
    public bool DownloadTweakFile(string filename, int currentVersion, FileDownloadedCallback callback)
    {
        if (!m_isBusy)
        {
            StartCoroutine(download_file(filename, currentVersion, callback));
            return true;
        }
        return false;
    }

    //---------------------------------------
    public bool IsBusy()
    {
        return m_isBusy;
    }

    //---------------------------------------
    // private
    private IEnumerator download_file(string filename, int currentVersion, FileDownloadedCallback callback)
    {
        m_isBusy = true;

        Hashtable parameters = new Hashtable();
        parameters.Add("app_token", R2Settings.Instance().GameToken());
        parameters.Add("app_uid", SystemInfo.deviceUniqueIdentifier);
        parameters.Add("name", GetCustomFilename(filename));
        // currentVersion is sent only with the file request; the version request below carries no
        // version field.
        parameters.Add("version", currentVersion.ToString());
        // Joining with string.Empty turns nonce and time into strings, and that text is what the
        // signature covers.
        parameters.Add("nonce", string.Empty + Nonce.GetNonce());
        parameters.Add("ts", string.Empty + R2TimeSync.Instance().GetServerTimeInSeconds());
        parameters.Add("sig", R2Signature.GetSig(parameters));
        string url = HttpUtils.MakeURL(R2Settings.Instance().DownloadTweakFileURL(), parameters, false);
        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.Send();

        while (!request.isDone)
        {
            yield return 0;
        }

        if (request.response == null || request.response.status != 200)
        {
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
            // A reply carrying meta is treated as a server message rather than file data. In that
            // case, or when the request fails, control falls through to clear the flag without
            // calling the callback.
            if (ht == null)
            {
                // Returning straight after starting the next coroutine leaves m_isBusy set, so no
                // new download can begin until the version request finishes.
                StartCoroutine(get_file_version(filename, request.response.bytes, callback));

                yield break;
            }
        }

        m_isBusy = false;
    }

    //---------------------------------------
    private IEnumerator get_file_version(string filename, byte[] data, FileDownloadedCallback callback)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add("app_token", R2Settings.Instance().GameToken());
        parameters.Add("app_uid", SystemInfo.deviceUniqueIdentifier);
        parameters.Add("name", GetCustomFilename(filename));
        parameters.Add("nonce", string.Empty + Nonce.GetNonce());
        parameters.Add("ts", string.Empty + R2TimeSync.Instance().GetServerTimeInSeconds());
        parameters.Add("sig", R2Signature.GetSig(parameters));

        string url = HttpUtils.MakeURL(R2Settings.Instance().TweakFileVersionURL(), parameters, false);
        HTTP.Request request = new HTTP.Request("GET", url);
        request.AddHeader("X-R2-Developer", R2Settings.Instance().DevToken());
        request.Send();
        while (!request.isDone)
        {
            yield return 0;
        }

        if (request.response == null || request.response.status != 200)
        {
        }
        else
        {
            Hashtable ht = HttpUtils.GetEntryFromResponse<Hashtable>("meta", request.response.Text);
            if (ht != null)
            {
                // A non-200 meta status ends the chain without a callback.
                int status = (int)(((double)ht["status"]));
                if (status != 200)
                {
                    m_isBusy = false;
                    yield break;
                }
            }

            ht = HttpUtils.GetEntryFromResponse<Hashtable>("response", request.response.Text);
            if (ht != null)
            {
                // The version arrives as a double and is truncated to int before the callback
                // receives it together with the bytes from the first request.
                int version = (int)(((double)ht["version"]));
                callback(data, version);
            }
        }

        m_isBusy = false;
    }

    private string GetCustomFilename(string filename)
    {
        // Every ".bin" occurrence is removed before the letter is added, so "tweaks.bin" becomes
        // "tweaksA" or "tweaksB".
        string the_filename = filename.Replace(".bin", string.Empty);
        the_filename += GetTweakSet();
        return the_filename;
    }

    public static char GetTweakSet()
    {
        string udid = SystemInfo.deviceUniqueIdentifier;
        int ascii_sum = 0;
        for(int i=0; i<udid.Length;i++)
        {
            ascii_sum += ((int)udid[i]);
        }
        // The parity of the summed character codes picks the set: an identifier "ab" sums 97 + 98
        // = 195, which is odd, so it gets 'B'.
        if (ascii_sum % 2 == 0)
        {
            return 'A';
        }
        else
        {
            return 'B';
        }
    }
}
