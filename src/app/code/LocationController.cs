/*
 * RefreshLocation marks the status INITIALISING and then reads the last known location from the
 * current activity's location service through JNI. Because the read is synchronous, the status is
 * FAILED or SUCCESSFULL again by the time it returns. Latitude and longitude keep the last
 * successful values, or 0 until the first success.
 */
using UnityEngine;

// The device's last known position (latitude/longitude), read from Android's LocationManager (network provider first, then GPS).
public class LocationController : MonoBehaviour
{
	public enum eStatus
	{
		NONE,
		INITIALISING,
		SUCCESSFULL,
		FAILED,
	}

	private eStatus m_status = eStatus.NONE;
	private float m_latitude = 0.0f;
	private float m_longitude = 0.0f;

	private static LocationController g_instance = null;

	public static LocationController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public eStatus GetStatus()
	{
		return m_status;
	}

	public float GetLatitude()
	{
		return m_latitude;
	}

	public float GetLongitude()
	{
		return m_longitude;
	}

	public void RefreshLocation()
	{
		m_status = eStatus.INITIALISING;
		if (!JNIUtils.RunningOnAndroid())
		{
			// Off Android there is no location service to ask, so the refresh fails at once.
			m_status = eStatus.FAILED;
			return;
		}

		using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject manager = activity != null ? activity.Call<AndroidJavaObject>("getSystemService", "location") : null;
			AndroidJavaObject location = null;
			if (manager != null)
			{
				// Only the cached last fix is read and no new fix is requested, so a device with
				// no cached fix from either provider fails.
				location = manager.Call<AndroidJavaObject>("getLastKnownLocation", "network");
				if (location == null)
				{
					location = manager.Call<AndroidJavaObject>("getLastKnownLocation", "gps");
				}
			}

			if (location == null)
			{
				m_status = eStatus.FAILED;
				return;
			}
			// Each double is narrowed to float, which keeps about seven significant digits.
			m_latitude = (float)location.Call<double>("getLatitude");
			m_longitude = (float)location.Call<double>("getLongitude");
			m_status = eStatus.SUCCESSFULL;
		}
	}
}
