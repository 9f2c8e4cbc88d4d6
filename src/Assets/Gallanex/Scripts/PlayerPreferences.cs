/*
 * Holds the player's camera zoom scale and music and sound-effect volumes. The values are saved to
 * and loaded from the profile and reset to their defaults. The single instance is reached through
 * Instance().
 */
using UnityEngine;

class PlayerPreferences : MonoBehaviour 
{
	public float m_playerCameraZoomScale = 0.70f;
	public float m_musicVolume = 1.0f;
	public float m_sfxVolume = 1.0f;

	

	private static PlayerPreferences g_instance = null;

	//-------------------------------------------------------------
	public static PlayerPreferences Instance() 
	{
		return g_instance;
	}
	
	//-------------------------------------------------------------
	void Awake() 
	{
		g_instance = this;
	}
	
	//-------------------------------------------------------------
	private void OnResetProfile()
	{
		// These must stay the same as the field initialisers so that a reset profile matches a
		// fresh install.
		m_playerCameraZoomScale = 0.70f;
		m_musicVolume = 1.0f;
		m_sfxVolume = 1.0f;
	}
	
	
	//-------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue<float>("m_musicVolume", ref m_musicVolume);
		profile.SerialiseValue<float>("m_sfxVolume", ref m_sfxVolume);
		profile.SerialiseValue<float>("m_playerCameraZoomScale", ref m_playerCameraZoomScale);
	}
	//-------------------------------------------------------------
	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue<float>("m_musicVolume", ref m_musicVolume);
		profile.SerialiseValue<float>("m_sfxVolume", ref m_sfxVolume);
		profile.SerialiseValue<float>("m_playerCameraZoomScale", ref m_playerCameraZoomScale);
	}
}
