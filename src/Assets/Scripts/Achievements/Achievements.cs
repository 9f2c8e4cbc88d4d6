using System.Collections.Generic;
using UnityEngine;

// The player's achievements: which are unlocked is kept in PlayerPrefs; a newly unlocked one is announced when the caller asks.
public class Achievements
{
	public enum eAcheivement
	{
		SURE_SHOT,
		EAGLE_EYES,
		LIBERATOR,
		SAVIOUR,
		PROTECTOR,
		GUARDIAN,
		HANDYMAN,
		COLONEL_FIX_IT,
		CADET,
		PRIVATE,
		CAPTAIN,
		COMMANDO,
		MONEY_BAGS,
		MASTER_AT_ARMS,
		GRENADIER,
		PUGILIST,
		DESTROYER,
		GUNISHMENT,
		ARMAGEDDON,
		FORSAKEN,
		ROLLING_THUNDER,
		G18_MASTER,
		DESERT_EAGLE_MASTER,
		UZI_LOVER,
		SPAS12_MASTER,
		AA12_MASTER,
		FAMAS_MASTER,
		AK47_MASTER,
		M4A1_MASTER,
		G36_MASTER,
		MG4_MASTER,
		PIMP_MY_ARSENAL,
		ELITE_SOLDIER,
		MAJESTIC,
		HERO,
	}

	private static HashSet<eAcheivement> g_unlocked = null;

	private static string GetKey(eAcheivement achievement)
	{
		return "Achievement_" + achievement;
	}

	// Reads which achievements the player already has.
	public static void Initialise()
	{
		g_unlocked = new HashSet<eAcheivement>();
		foreach (eAcheivement achievement in System.Enum.GetValues(typeof(eAcheivement)))
		{
			if (PlayerPrefs.GetInt(GetKey(achievement), 0) != 0)
			{
				g_unlocked.Add(achievement);
			}
		}
	}

	// Records the achievement; announces it if it is new and showNotification is set (false when re-granting on profile load).
	public static void UnlockAchievement(eAcheivement achievement, bool showNotification)
	{
		if (g_unlocked == null)
		{
			Initialise();
		}
		if (!g_unlocked.Add(achievement))
		{
			return;
		}
		PlayerPrefs.SetInt(GetKey(achievement), 1);
		PlayerPrefs.Save();
		if (showNotification)
		{
			Debug.Log("Achievement unlocked: " + achievement);
		}
	}
}
