using UnityEngine;

// Helpers for calls into Android (Java) code.
public class JNIUtils
{
	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}
}
