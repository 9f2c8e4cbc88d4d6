/*
 * On startup, sets a 30 fps target, stops the on-screen keyboard from rotating to portrait, and
 * lowers texture filtering on devices judged weak. The static checks read SystemInfo and Screen,
 * so they can be called from anywhere. The model checks are case-sensitive substring matches on
 * SystemInfo.deviceModel.
 */
using UnityEngine;
using System.Collections;

public class DeviceTweaks : MonoBehaviour
{
	void Awake()
	{
        SetupQualityByDevice();

        //Set the framerate to 30 (default frame rate is 60, since we don't need 60, specify 30)
        Application.targetFrameRate = 30;
        
        TouchScreenKeyboard.autorotateToPortrait = false;
        TouchScreenKeyboard.autorotateToPortraitUpsideDown = false;
	}

	/// <summary>
	/// Apart from that wait, the coroutine does nothing and then ends.
	/// </summary>
	IEnumerator Start()
    {
    	//wait for the atlasswitcher to register
        while (AtlasSwitcher.Instance() == null)
        {
            yield return 0;
        }
    }
	
	public static void SetupQualityByDevice()
    {
        Debug.Log("Tweaking quality settings for: " + SystemInfo.deviceModel);

        // Low quality means only turning anisotropic filtering off; other devices keep their
        // settings.
        bool useLowQuality = IsSmallDevice() || IsXoomModel() || IsXperiaPlayModel();

        if (useLowQuality)
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }
    }

    public static bool IsTegra3()
    {
        string graphicsDeviceName = SystemInfo.graphicsDeviceName;
        string graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;

        // Needs at least four processor cores, and the uppercased vendor and renderer names must
        // both contain the expected text.
        return
            SystemInfo.processorCount >= 4 &&
            graphicsDeviceVendor.ToUpper().IndexOf("NVIDIA") != -1 &&
            graphicsDeviceName.ToUpper().IndexOf("TEGRA 3") != -1;
    }

	public static bool IsXperiaPlayModel()
	{
        // && binds tighter than ||, so this is true when the first two substrings are both present
        // or the third is present alone.
        return 
            SystemInfo.deviceModel.Contains("Sony Ericsson") && SystemInfo.deviceModel.Contains("R800") ||
            SystemInfo.deviceModel.Contains("Z1i");
    }

	public static bool IsXoomModel()
	{
        return 
            SystemInfo.deviceModel.Contains("Motorola") && SystemInfo.deviceModel.Contains("MZ604");
	}

    public static bool IsSamsungS3Model()
    {
        return
            SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("GT-I9300");
    }

    public static bool IsSamsungGalaxyNexus()
    {
        return
            SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("Galaxy Nexus");
    }    

    public static bool IsSamsungNexusS()
    {
        return
            SystemInfo.deviceModel.Contains("samsung") && SystemInfo.deviceModel.Contains("Nexus S");
    }    

	public static bool IsMotoDroidBionic()
	{
        return
            SystemInfo.deviceModel.Contains("motorola") && SystemInfo.deviceModel.Contains("DROID BIONIC");
	}

	public static bool IsSmallDevice()
	{
		// Compares the longer screen side in pixels, so 960 by 640 counts as small and 1024 by 768
		// does not.
		return Mathf.Max( Screen.width, Screen.height ) < 1024;
	}
	
	/// <summary>
	/// Always returns false, as does the method below.
	/// </summary>
	public static bool IsOldIPhone()
	{
        return false;
	}
	
	public static bool IsFastIPad()
	{
        return false;
	}
}
