/*
 * Static build switches. IsRelease returns true, so the others follow from it: mission simulation
 * and the marketing check are off, and production servers are chosen.
 */
using UnityEngine;

public class BuildSettings
{
	public static string GameVersion()
	{
		return "1.1.8";
	}
	
	public static bool IsRelease()
	{
		return true;
	}
	
	public static bool SimulateMissions()
	{
		if( IsRelease() ) return false;
		return true;
	}
	
	public static bool IsMarketingBuild()
	{
		if( IsRelease() ) return false;
		return string.Compare( ProfileManager.Instance().GetPlayerName().Trim(), "Dev", true ) == 0;
	}
	
	public static bool UseProductionServers()
	{
		if( IsRelease() ) return true;
		return false;
	}
	
	public static bool UseLocalisedStrings()
	{
		return true;
	}
}
