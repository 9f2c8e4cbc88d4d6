/*
 * Stores two map positions for the player, each with a name, longitude and latitude: a campaign
 * location and a leaderboard location. Other code reaches the single instance through Instance()
 * and reads and writes the values with the getters and setters. Only the leaderboard location has
 * a validity flag. All seven values are saved to and loaded from the player profile, and a profile
 * reset returns the coordinates to zero.
 */
using UnityEngine;

public class PlayerLocationData : MonoBehaviour
{
	private string m_campaignLocationName = string.Empty;
	private float m_campaignLong = 0.0f;
	private float m_campaignLat = 0.0f;
	
	private bool  m_isValidLeaderboardLocation = false;
	private string  m_leaderboardLocationName = string.Empty;
	private float m_leaderboardLong = 0.0f;
	private float m_leaderboardLat = 0.0f;
	

	/// <summary>
	/// Assigned in Awake; Instance() returns null until then.
	/// </summary>
	private static PlayerLocationData g_instance = null;
	
	//--------------------------------------------------------------------------
	public static PlayerLocationData Instance()
	{
		return g_instance;
	}
	
	//--------------------------------------------------------------------------
	void Awake()
	{
		g_instance = this;
	}
		
	//--------------------------------------------------------------------------
	private void OnResetProfile()
	{
		// Zero coordinates and empty names are the same values the fields start with before any
		// location is set.
		m_campaignLong = 0.0f;
		m_campaignLat = 0.0f;
		m_campaignLocationName = string.Empty;
		
		m_isValidLeaderboardLocation = false;
		m_leaderboardLong = 0.0f;
		m_leaderboardLat = 0.0f;
	}
	
	//--------------------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
		// Each key is the field's name, and it must match the key read in OnLoadProfile or that
		// value will not be restored.
		profile.SerialiseValue<float>("m_campaignLong", ref m_campaignLong);
		profile.SerialiseValue<float>("m_campaignLat", ref m_campaignLat);
		profile.SerialiseValue<string>("m_campaignLocationName", ref m_campaignLocationName);
		
		profile.SerialiseValue<bool>("m_isValidLeaderboardLocation", ref m_isValidLeaderboardLocation);
		profile.SerialiseValue<float>("m_leaderboardLong", ref m_leaderboardLong);
		profile.SerialiseValue<float>("m_leaderboardLat", ref m_leaderboardLat);
		profile.SerialiseValue<string>("m_leaderboardLocationName", ref m_leaderboardLocationName);
	}
	
	//--------------------------------------------------------------------------
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue<float>("m_campaignLong", ref m_campaignLong);
		profile.SerialiseValue<float>("m_campaignLat", ref m_campaignLat);		
		profile.SerialiseValue<string>("m_campaignLocationName", ref m_campaignLocationName);
		
		profile.SerialiseValue<bool>("m_isValidLeaderboardLocation", ref m_isValidLeaderboardLocation);
		profile.SerialiseValue<float>("m_leaderboardLong", ref m_leaderboardLong);
		profile.SerialiseValue<float>("m_leaderboardLat", ref m_leaderboardLat);
		profile.SerialiseValue<string>("m_leaderboardLocationName", ref m_leaderboardLocationName);
	}

	//--------------------------------------------------------------------------
	public void SetLeaderboardLocation(float longC, float latC, string locationName)
	{
		// Setting coordinates marks the leaderboard location valid; the campaign setter has no
		// such flag.
		m_isValidLeaderboardLocation = true;
		m_leaderboardLong = longC;
		m_leaderboardLat = latC;
		m_leaderboardLocationName = locationName;
	}
	
	//--------------------------------------------------------------------------
	public void SetLeaderboardLocationInvalid()
	{
		// Coordinates and name are blanked as well, so stale values are not shown if the flag is
		// ignored.
		m_isValidLeaderboardLocation = false;
		m_leaderboardLong = 0.0f;
		m_leaderboardLat = 0.0f;
		m_leaderboardLocationName = string.Empty;
	}
	
	//--------------------------------------------------------------------------
	public bool IsLeaderboardValid()
	{
		// The getters below return whatever is stored whatever this flag says, so callers check it
		// first.
		return m_isValidLeaderboardLocation;
	}
	
	//--------------------------------------------------------------------------
	public string GetLeaderboardLocationName()
	{
		return m_leaderboardLocationName;
	}
	
	//--------------------------------------------------------------------------
	public float GetLeaderboardLat()
	{
		return m_leaderboardLat;
	}
	
	//--------------------------------------------------------------------------
	public float GetLeaderboardLong()
	{
		return m_leaderboardLong;
	}
	
	//--------------------------------------------------------------------------
	public void SetCampaignLocation(float longC, float latC, string locationName)
	{
		m_campaignLong = longC;
		m_campaignLat = latC;
		m_campaignLocationName = locationName;
	}
	
	//--------------------------------------------------------------------------
	public string GetCampaignLocationName()
	{
		return m_campaignLocationName;
	}
	
	//--------------------------------------------------------------------------
	public float GetCampaignLat()
	{
		return m_campaignLat;
	}
	
	//--------------------------------------------------------------------------
	public float GetCampaignLong()
	{
		return m_campaignLong;
	}	
	
	
}
