/*
 * Static helpers that classify and identify the running device. The screen's width-to-height ratio
 * decides pad or phone. Android lookups go through JNI calls on the current UnityPlayer activity,
 * and other platforms fall back to .NET network interfaces or Unity's SystemInfo. Nothing is
 * cached, so each call queries the device again.
 */
using UnityEngine;
using System.Net.NetworkInformation;

public class Device
{
    private static float GetScreenAspect()
    {
        return (float)Screen.width / (float)Screen.height;
    }

    public static bool IsPad()
    {
        // The ratio is width over height, so 1024x768 gives 1.33 and counts as pad, while 960x640
        // gives 1.5 and counts as phone; any portrait screen falls below 1.45 and counts as pad.
        return GetScreenAspect() < 1.45f;
    }

    public static bool IsPhone()
    {
        return GetScreenAspect() >= 1.45f; // iPhone 4S aspect is 1.5
    }

    public static bool IsTouchScreen()
    {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

	public static string GetMacAddress()
	{
        // On Android the address comes from a static Java getMACAddress helper, which is passed
        // the current activity.
        if( JNIUtils.RunningOnAndroid() )
        {
            using(AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

                using(AndroidJavaClass deviceClass = new AndroidJavaClass("com.prinetia.android.DeviceUtils"))
                {
                    return deviceClass.CallStatic<string>("getMACAddress", activity);
                }
            }
        }

		// Elsewhere the first interface whose PhysicalAddress string is non-empty wins; that
		// string is bare hex digits with no separators, and an empty string is returned when no
		// interface has one.
		NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
		
		foreach (NetworkInterface adapter in adapters)
		{
			PhysicalAddress address = adapter.GetPhysicalAddress();
			if (address.ToString() != string.Empty)
			{
				return address.ToString();
			}
		}
		
		return string.Empty;
	}
	
	public static string GetMacAddressNice()
	{
		string nice = GetMacAddress();
		
		// If there is no ':' in the mac address, it must be the iphone version.
		// Add those bad boys in there to be standalone with the web counterpart.
		if (!string.IsNullOrEmpty(nice) && !nice.Contains(":"))
		{
			// Each insert makes the string one character longer, so stepping by 3 lands after
			// every pair: "A1B2C3D4E5F6" becomes "A1:B2:C3:D4:E5:F6", and the loop ends at i=17.
			for (int i=2;i<nice.Length;i+=3)
			{
				nice = nice.Insert(i, ":");
			}
		}
		
		// Easier to read in a DB if lower cased
		return nice.ToLower();
	}

    public static string GetAndroidSDKVersion()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            // format: "Android OS 4.1.1 / API-16 (JRO03C/eng.root.20121114.144650)"
            if( SystemInfo.operatingSystem.Contains("Android OS") )
            {
                // Removing the prefix and splitting on spaces leaves the version as the first
                // word, "4.1.1" for the sample format; a string without the prefix is returned
                // whole.
                string[] words = SystemInfo.operatingSystem.Replace("Android OS", string.Empty).Trim().Split(' ');
                if(words.Length > 0)
                {
                    return words[0];
                }
            }

            return SystemInfo.operatingSystem;
        }

        // Every platform other than Android gets this fixed value.
        return "4.1.1";
    }

    public static bool IsAndroidTablet()
    {
        // Android parameters,
        // http://developer.android.com/reference/android/view/Surface.html

        if(JNIUtils.RunningOnAndroid())
        {
            // Compares the display's current rotation with the configured orientation to find the
            // natural orientation: landscape at rotation 0 or 180, or portrait at 90 or 270, means
            // the screen is naturally landscape, which is taken to mean a tablet.
            AndroidJavaObject config = null;
            AndroidJavaObject windowService = null;

            using(AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
            {
                windowService = activity.Call< AndroidJavaObject >("getSystemService", "window");
                config = activity.Call< AndroidJavaObject >("getResources").Call< AndroidJavaObject >("getConfiguration");
            }

            int rotation = windowService.Call<AndroidJavaObject>("getDefaultDisplay").Call<int>("getRotation");
            int orientation = config.Get<int>("orientation");

            // These values match Android's Configuration ORIENTATION_* and Surface ROTATION_*
            // constants.
            int androidConfigOrientationLandscape = 2;
            int androidConfigOrientationPortrait = 1;

            int androidSurfaceRotation0 = 0;
            int androidSurfaceRotation90 = 1;
            int androidSurfaceRotation180 = 2;
            int androidSurfaceRotation270 = 3;

            if( ( ( rotation == androidSurfaceRotation0 ) || ( rotation == androidSurfaceRotation180 ) ) &&
                ( orientation == androidConfigOrientationLandscape ) )
            {
                return true; // tablet
            }

            if( ( ( rotation == androidSurfaceRotation90 ) || ( rotation == androidSurfaceRotation270 ) ) &&
                ( orientation == androidConfigOrientationPortrait ) )
            {
                return true; // tablet
            }

            return false; // phone
        }

        // Whenever JNIUtils.RunningOnAndroid is false, the result is true, including in the
        // editor.
        return true; ///Assume Apple devices are tablets
    }

	public static string GetDeviceID()
	{
		// Android reads getAndroidID from the Java helper; every other platform uses
		// SystemInfo.deviceUniqueIdentifier.
		if( JNIUtils.RunningOnAndroid() )
		{
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
				
				using (AndroidJavaClass deviceClass = new AndroidJavaClass("com.prinetia.android.DeviceUtils"))
				{
					return deviceClass.CallStatic<string>("getAndroidID", activity);
				}
			}
		}
		
		return SystemInfo.deviceUniqueIdentifier;
	}
}
