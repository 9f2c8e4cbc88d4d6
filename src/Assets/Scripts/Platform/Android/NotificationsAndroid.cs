/*
 * Forwards notification requests to the native javabridge library, posting one with a delay or
 * cancelling it by uid. Each public wrapper checks JNIUtils.RunningOnAndroid() first, so calls on
 * other platforms do nothing.
 */
using System.Runtime.InteropServices;

using UnityEngine;

public class NotificationsAndroid : MonoBehaviour
{
	[DllImport("javabridge", EntryPoint="postNotification")]
	
	private static extern System.IntPtr postNotification(int uid, string tickerText, string title, string text, int delayInSeconds);

	[DllImport("javabridge", EntryPoint="cancelNotification")]
	
	private static extern System.IntPtr cancelNotification(int uid);
	
	/// <summary>
	/// The uid here is the key CancelNotification later takes.
	/// </summary>
	public static void SetupNotification(int uid, string tickerText, string title, string message, int delayInSeconds)
	{
		if (JNIUtils.RunningOnAndroid())
		{
			postNotification(uid, tickerText, title, message, delayInSeconds);
		}
	}
	
	public static void CancelNotification(int uid)
	{
		if (JNIUtils.RunningOnAndroid())
		{
			cancelNotification(uid);
		}
	}
	
}
