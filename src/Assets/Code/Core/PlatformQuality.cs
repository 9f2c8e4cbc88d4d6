/*
 * Runs ApplySettings when the component wakes and again after every scene load.
 */
using UnityEngine;

public class PlatformQuality : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		ApplySettings();
	}

	void OnLevelWasLoaded( int level )
	{
		ApplySettings();
	}


	void ApplySettings()
	{
	}
}
