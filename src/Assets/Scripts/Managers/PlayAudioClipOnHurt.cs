/*
 * Plays a random hurt clip at most once every 2 seconds, and a random clip from the whole set when
 * the object is killed.
 */
using UnityEngine;

class PlayAudioClipOnHurt : MonoBehaviour
{
	public AudioClip[] m_clips;
	public float m_volume = 1.0f;

	float m_lastPlayTime = -1000.0f;

	void Start()
	{
		foreach(AudioClip clip in m_clips)
		{
			AudioManager.Instance().PreloadClip(clip);
		}
	}

	void OnKilled(bool causedByPlayer)
	{
		int index = Random.Range(0, m_clips.Length);

		AudioManager.Instance().PlayOneShotRelativeToPlayer(
			m_clips[index], m_volume, 
			transform.position, 2.0f, 35.0f, false);
	}

	void OnHurt(OnHurtParams hurtParams)
	{
		if(Time.time - m_lastPlayTime > 2.0f)
		{
			// Slot 0 holds the last hurt clip and is left out of the pick. The chosen clip is then
			// swapped into slot 0, so the same hurt clip never plays twice in a row.
			int index = Random.Range(1, m_clips.Length);
			AudioClip clip = m_clips[index];

			AudioManager.Instance().PlayOneShotRelativeToPlayer(
				clip, m_volume, 
				transform.position, 2.0f, 25.0f, false);

			m_clips[index] = m_clips[0];
			m_clips[0] = clip;

			m_lastPlayTime = Time.time;
		}
	}
}
