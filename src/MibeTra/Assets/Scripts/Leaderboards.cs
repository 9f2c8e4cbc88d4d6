/*
 * Enumerates the leaderboards, whose values index the ID table below; Post only logs which
 * leaderboard was named and ignores the result.
 */
using UnityEngine;

public class Leaderboards : MonoBehaviour {

	public enum eLeaderboard
	{
		CREDITS_EARNED,
		SUCCESSFUL_MISSIONS,
		SCIENTISTS_SAVED,
		WEAPONS_INSTALLATIONS_REPAIRED,
		ENEMIES_KILLED,
		SOLDIERS_ESCORTED,
		EXPLOSIVE_KILLS,
		SKILL_SHOTS,
		SPECIAL_WEAPON_KILLS,
		
		/// <summary>
		/// NUM_LEADERBOARDS equals the count of entries above, nine, matching the nine strings in
		/// the ID table.
		/// </summary>
		NUM_LEADERBOARDS,
	};
	
	private static string[] m_leaderboardIDs = new string[]
	{
		"<LEADERBOARD_ID_1>",
		"<LEADERBOARD_ID_2>",
		"<LEADERBOARD_ID_3>",
		"<LEADERBOARD_ID_4>",
		"<LEADERBOARD_ID_5>",
		"<LEADERBOARD_ID_6>",
		"<LEADERBOARD_ID_7>",
		"<LEADERBOARD_ID_8>",
		"<LEADERBOARD_ID_9>",
	};
		
	public static void Post( eLeaderboard id, int result )
	{
		Debug.Log( "Post leaderboard " + id );
	}
}
