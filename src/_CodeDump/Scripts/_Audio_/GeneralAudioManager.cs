/*
 * Singleton that plays short clips by string ID from a fixed pool of AudioSources added to its own
 * object. Awake builds the pool and an ID lookup from the inspector list; PlayClip takes a free
 * source, or the last one when all are busy, and sets its volume from the clip, the caller and the
 * player's SFX preference.
 */
using UnityEngine;
using System.Collections.Generic;

class GeneralAudioManager : MonoBehaviour
{
	public int m_maxNumSources = 4;

	public Clip[] m_clips;

	private Dictionary<string, Clip> m_idToClip;
	private AudioSource[] m_sources;

	//---------------------
	[System.Serializable]
	public class Clip
	{
		public AudioClip m_clip;
		public string m_ID = "";
		public float m_volume = .75f;
		public float m_pitch = 1f;
	}

	//---------------------
	private static GeneralAudioManager g_instance = null;

	//---------------------
	public static GeneralAudioManager Instance()
	{
		return g_instance;
	}
	
	//---------------------
	void Awake()
	{
		g_instance = this;

		// Pool size is fixed here, so later changes to m_maxNumSources have no effect.
		m_sources = new AudioSource[m_maxNumSources];

		for(int i=0; i<m_sources.Length; ++i)
		{
			m_sources[i] = gameObject.AddComponent<AudioSource>();
		}

		m_idToClip = new Dictionary<string, Clip>(m_clips.Length);

		foreach(Clip clip in m_clips)
		{
			// Add throws on a repeated ID, so each m_ID in m_clips must be unique.
			m_idToClip.Add(clip.m_ID, clip);
		}
	}

	//---------------------
	void OnDestroy()
	{
		// Clearing lets callers such as PlayAudioClipOnEnable detect that the manager is gone.
		g_instance = null;
	}

	//---------------------
	AudioSource FindFreeSource()
	{
		for (int i = 0; i < m_sources.Length; ++i)
		{
			if (!m_sources[i].isPlaying)
				return m_sources[i];
		}

		// If all places are full then return then overwrite the last one, 'cause we don't really care :)
		return m_sources[m_sources.Length - 1];
	}

	//---------------------
	public void StopClip(string id)
	{
		Clip clip;

		if (m_idToClip.TryGetValue(id, out clip))
		{
			for (int i = 0; i < m_sources.Length; ++i)
			{
				// Stops every source playing that clip, not only the most recent one.
				if (m_sources[i].isPlaying && m_sources[i].clip == clip.m_clip)
				{
					m_sources[i].Stop();
				}
			}
		}
	}

	//---------------------
	public AudioSource PlayClip(string id, float volume = 1f, bool looped = false)
	{
		Clip clip;

		if (m_idToClip.TryGetValue(id, out clip))
		{
			AudioSource source = FindFreeSource();

			// A clip volume of 0.75, caller volume 0.5 and SFX setting 1 give 0.375.
			source.volume = clip.m_volume * volume * PlayerPreferences.Instance().m_sfxVolume;
			source.loop = looped;
			source.pitch = clip.m_pitch;
			source.clip = clip.m_clip;
			source.Play();

			return source;
		}
		else
		{
			Debug.LogError("Failed to find audio clip with ID="+id);
		}

		return null;
	}
}
