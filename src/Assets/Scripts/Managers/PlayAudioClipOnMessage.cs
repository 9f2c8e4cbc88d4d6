/*
 * Plays one clip once when the object explodes or is killed, either relative to the player or as a
 * plain clip.
 */
using UnityEngine;

class PlayAudioClipOnMessage : MonoBehaviour
{
	public AudioClip m_clip;
	public float m_volume = 1.0f;
	public bool m_playRelativeToPlayer = true;

	bool m_played = false;

	/// <summary>
	/// Re-enabling the object rearms the clip so it can play again.
	/// </summary>
	void OnEnable()
	{
		m_played = false;
	}

	void OnKilled(bool causedByPlayer)
	{
		OnExplode();
	}

	void OnExplode()
	{
		if(m_played)
			return;

		if(m_playRelativeToPlayer)
		{
			AudioManager.Instance().PlayOneShotRelativeToPlayer(
				m_clip, m_volume, transform.position, 
				10.0f, 50f, true);
		}
		else
		{
			AudioManager.Instance().PlayClip(m_clip, 
			                                 m_volume, 
			                                 true);
		}

		m_played = true;
	}
}
