/*
 * Each frame sets the AudioSource volume from the distance to the local player, fading linearly
 * from full at m_minDistance to silent at m_maxDistance, scaled by master SFX volume.
 */
using UnityEngine;

class AudioDistanceToVolumeDropOff : MonoBehaviour
{
	public AudioSource m_source;

	public float m_minDistance = 10f;
	public float m_maxDistance = 60f;
	public float m_maxVolume = 1f;
	
	LocalPlayer m_player;
	
	void Awake()
	{
		m_player = LocalPlayer.Instance();
	}

	void Update()
	{
		if (m_player == null)
			return;

		Vector3 toPlayer = transform.position - m_player.transform.position;

		// The squared compare skips a square root when out of range; at 35 units InverseLerp(10,
		// 60, 35) is 0.5, so volume is half of m_maxVolume.
		if (toPlayer.sqrMagnitude < m_maxDistance*m_maxDistance)
		{
			m_source.volume = m_maxVolume * (1f - Mathf.InverseLerp(m_minDistance, m_maxDistance, toPlayer.magnitude)) * AudioManager.Instance().GetMasterSFXVolume();
		}
		else
		{
			m_source.volume = 0f;
		}
	}
}
