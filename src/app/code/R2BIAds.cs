/*
 * On Android, starts a native analytics session once location is ready, sends a native log call on
 * each scene load except the one named "EmptyScene", and shuts the session down on quit.
 * m_biInitialised gates the later two calls, so nothing reaches the native library before startup
 * has run, or on other platforms.
 */
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

public class R2BIAds : MonoBehaviour
{
    private bool m_biInitialised; // successful startup

    [DllImport("javabridge", EntryPoint = "biStartup")]
    private static extern void biStartup(string APP_TOKEN, string APP_UID, string DEV_TOKEN, bool useStaging, float lat, float lon);
    [DllImport("javabridge", EntryPoint = "biShutdown")]
    private static extern void biShutdown();
    [DllImport("javabridge", EntryPoint = "biDoLog")]
    private static extern void biDoLog();

    IEnumerator Start()
    {
        if (JNIUtils.RunningOnAndroid())
        {
            // Waits a frame at a time until the LocationController exists and has left its NONE
            // and INITIALISING states, so the latitude and longitude passed below come from a
            // settled controller.
            while (LocationController.Instance() == null || LocationController.Instance().GetStatus() == LocationController.eStatus.NONE || LocationController.Instance().GetStatus() == LocationController.eStatus.INITIALISING)
            {
                yield return 0;
            }

            // The staging flag is the inverse of the production server setting.
            biStartup(R2Settings.Instance().GameToken(), SystemInfo.deviceUniqueIdentifier, R2Settings.Instance().DevToken(), !BuildSettings.UseProductionServers(), LocationController.Instance().GetLatitude(), LocationController.Instance().GetLongitude());
            m_biInitialised = true;
        }
    }

    void OnLevelWasLoaded(int levelIndex)
    {
        if (Application.loadedLevelName != "EmptyScene" && JNIUtils.RunningOnAndroid() && m_biInitialised)
        {
            biDoLog();
        }
    }

    void OnApplicationQuit()
    {
        if (JNIUtils.RunningOnAndroid() && m_biInitialised)
        {
            biShutdown();
        }
    }
}
