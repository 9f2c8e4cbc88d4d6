/*
 * Checks for and fetches the Android expansion (OBB) file once asset bundles have been built.
 * ExpansionNeedsDownloading decides whether a fetch is needed, DoDownload starts it and polls, and
 * the callback gets the result. Instance returns null until Start has run, and the downloader is
 * initialized only after R2Settings exists.
 */
using System.Collections;
using UnityEngine;

public class DownloadObb : MonoBehaviour
{
    public delegate void DownloadComplete(bool success);
    
    static DownloadObb g_instance = null;

    string m_mainObbPath = null;

    IEnumerator Start()
    {
        g_instance = this;
        
        while(R2Settings.Instance() == null)
        {
            yield return 0;
        }
        
        GooglePlayDownloader.Init(R2Settings.Instance().PublicKey());
    }
	
    public bool ExpansionNeedsDownloading()
    {
        //we don't need to wait for the download to download the obb.
        //we have the bundles fallback anyways
        if( !AssetBundleManager.Instance().m_bundlesBuilt )
        {
            return false;
        }

        if (GooglePlayDownloader.RunningOnAndroid() && GetMainObbPath() == null)
        {
            return true;
        }
        
        return false;
    }

    public void DownloadExpansion(DownloadComplete callback)
    {
        StartCoroutine(DoDownload(callback));
    }

    IEnumerator DoDownload(DownloadComplete callback)
    {
        // Off Android, or when nothing is missing, the callback runs right away, inside the
        // DownloadExpansion call.
        if (GooglePlayDownloader.RunningOnAndroid() && ExpansionNeedsDownloading())
        {
            GooglePlayDownloader.FetchOBB();

            // Polls every two seconds for as long as a download is still needed, so the callback
            // that follows gets true.
            do
            {
                yield return
                    new WaitForSeconds(2);
            } while (ExpansionNeedsDownloading());
        }

        if (callback != null)
        {
            callback(!ExpansionNeedsDownloading());
        }
    }

    /// <summary>
    /// Only a found path is cached, so each poll asks the downloader again until the file exists,
    /// and later calls reuse that path.
    /// </summary>
    public string GetMainObbPath()
    {
        if (m_mainObbPath == null && GooglePlayDownloader.RunningOnAndroid())
        {
            string myPath = GooglePlayDownloader.GetExpansionFilePath();
            if (myPath != null)
            {
                m_mainObbPath = GooglePlayDownloader.GetMainOBBPath(myPath);
            }
        }

        return m_mainObbPath;
    }
    
    public static DownloadObb Instance()
    {
        return g_instance;
    }
}
