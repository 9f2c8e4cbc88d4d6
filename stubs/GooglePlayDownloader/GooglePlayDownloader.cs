// Stand-in for the Google Play OBB downloader plug-in: there is no Android device here, so there is no expansion storage and nothing to fetch.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	static string s_publicKey;

	public static void Init(string publicKey)
	{
		s_publicKey = publicKey;
	}

	public static bool RunningOnAndroid()
	{
		return false;
	}

	// The device's expansion-file folder: none without a device.
	public static string GetExpansionFilePath()
	{
		return null;
	}

	// The main expansion file (main.*.obb) in the given folder, or null when there is none.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
		{
			return null;
		}
		string[] found = Directory.GetFiles(expansionFilePath, "main.*.obb");
		return (found.Length > 0) ? found[0] : null;
	}

	public static void FetchOBB()
	{
		Debug.LogWarning("GooglePlayDownloader: no Android device, no expansion file to fetch" + (string.IsNullOrEmpty(s_publicKey) ? " (not initialised)" : ""));
	}
}
