/*
 * Drives background music with two looping AudioSources: a primary that carries the current track
 * and a secondary used for crossfades, preloading and short stingers. Game events call the public
 * On methods, which usually call OnChangingState to cancel running fades and then start a
 * coroutine that fades or crossfades to that event's clip and records the new eState. Crossfades
 * swap the two source references, so the new clip ends up on m_primarySource. m_isTransitioning is
 * raised while a fade runs and is read by IsTransitioning and FadeTo. Update rescales both sources
 * whenever the player's music volume preference changes.
 */
using UnityEngine;
using System.Collections;

class MusicManager : MonoBehaviour
{
	public AudioClip m_intensity1;
	public AudioClip m_intensity2;
	public AudioClip m_intensity3;
	public AudioClip m_inGameIntensity1;
	public AudioClip m_inGameIntensity2;
	public AudioClip m_inGameIntensity3;
	public AudioClip m_extraction;

	public AudioClip m_success;
	public AudioClip m_failure;

	public AudioClip m_levelUp;
	public AudioClip m_playerDead;

	enum eState
	{
		OUTBREAK,
		DOOMSDAY,
		RESOURCE_MANAGING,
		PROFILE,
		INTRO_SCENE,
		FRONT_END,
		CRYSTAL,
		WEAPON_SELECT,
		IN_GAME,
		EXTRACTION,
		SUCCESSFULL_RESULTS,
		FAILED_RESULTS,
	}
	/// <summary>
	/// Starts as PROFILE to match the m_intensity1 track that Awake begins playing, so an early
	/// OnEnteredProfileScreen does nothing.
	/// </summary>
	eState m_state = eState.PROFILE;

	bool m_isTransitioning;

	AudioSource m_primarySource;
	AudioSource m_secondarySource;
	/// <summary>
	/// Last applied player music volume; target volumes passed to the fades are multiplied by it.
	/// </summary>
	float m_musicVolume = 1.0f;

	static MusicManager g_instance = null;
	public static MusicManager Instance() 
	{ 
		return g_instance; 
	}

	void Awake()
	{
		g_instance = this;

		m_primarySource = gameObject.AddComponent<AudioSource>();
		m_secondarySource = gameObject.AddComponent<AudioSource>();

		m_primarySource.clip = m_intensity1;
		m_primarySource.loop = true;
		m_primarySource.Play();
		
		m_secondarySource.loop = true;
	}

	void Update()
	{
		// Rescales both sources by the ratio of new to old preference, e.g. 1.0 to 0.5 gives scale
		// 0.5 and a source at 0.8 drops to 0.4.
		if(m_musicVolume != PlayerPreferences.Instance().m_musicVolume)
		{
			// Preferences at or below 0.05 are treated as mute.
			if(PlayerPreferences.Instance().m_musicVolume > 0.05f)
			{
				if(m_musicVolume > 0.0f)
				{
					float scale = PlayerPreferences.Instance().m_musicVolume / m_musicVolume;

					m_musicVolume = PlayerPreferences.Instance().m_musicVolume;
					m_primarySource.volume *= scale;
					m_secondarySource.volume *= scale;
				}
				else
				{
					// Coming back from zero, a ratio would divide by zero, so both sources are set
					// directly to the preference.
					m_musicVolume = PlayerPreferences.Instance().m_musicVolume;
					m_primarySource.volume = m_musicVolume;
					m_secondarySource.volume = m_musicVolume;
				}
			}
			else
			{
				m_musicVolume = 0.0f;
				m_primarySource.volume = 0.0f;
				m_secondarySource.volume = 0.0f;
			}
		}
	}

	public bool IsTransitioning()
	{
		return m_isTransitioning;
	}

	public bool IsInGame()
	{
		return m_state == eState.IN_GAME;
	}

	void OnChangingState()
	{
		// Cancels any fade in progress, including one halfway through a crossfade, so the
		// secondary is stopped and the flag cleared here because the interrupted coroutine can no
		// longer do it.
		StopAllCoroutines();
		m_secondarySource.Stop();
		// Restores looping that extraction, death and stinger playback switch off.
		m_primarySource.loop = true;
		m_secondarySource.loop = true;
		m_isTransitioning = false;
	}

	public void OnDoomsday()
	{
		// Returns early when already in this state so re-entering a screen does not restart the
		// fade.
		if(m_state == eState.DOOMSDAY)
			return;

		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity3, 1.0f, 0.5f));

		m_state = eState.DOOMSDAY;
	}

	public void OnViewingOutbreak()
	{
		if(m_state == eState.OUTBREAK)
			return;

		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity3, 1.0f, 0.5f));

		m_state = eState.OUTBREAK;
	}

	public void OnResourceManaging()
	{
		if(m_state == eState.RESOURCE_MANAGING)
			return;

		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_intensity1, 0.5f, 0.5f));

		m_state = eState.RESOURCE_MANAGING;
	}

	public void OnEnteredFrontEnd()
	{
		if(m_state == eState.FRONT_END)
			return;

		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_intensity2, 1.0f, 0.5f));

		m_state = eState.FRONT_END;
	}

	public void OnEnteredProfileScreen()
	{
		if(m_state == eState.PROFILE)
			return;

		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_intensity1, 1.0f, 0.5f));

		m_state = eState.PROFILE;
	}

	public void OnSelectingWeapon()
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_intensity3, 1.0f, 0.5f));

		m_state = eState.WEAPON_SELECT;
	}

	public void OnHelicopterDropOff()
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity1, 0.5f, 4.0f));

		m_state = eState.IN_GAME;
	}

	public void OnInGameLowIntenisty(float volume)
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity1, volume, 2.0f));
	}

	public void OnInGameMidIntenisty(float volume)
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity2, volume, 2.0f));
	}

	public void OnInGameHighIntenisty(float volume)
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_inGameIntensity3, volume, 2.0f));
	}

	public void OnExtractionCalled()
	{
		OnChangingState();

		StartCoroutine(FadeOutAndInToNewTrack(m_extraction, 1.0f, 1.0f));
		// The coroutine runs up to its first yield inside StartCoroutine, so the primary is
		// already the extraction source here and this makes the extraction clip play once.
		m_primarySource.loop = false;

		AudioManager.Instance().SetMix(0.35f);

		m_state = eState.EXTRACTION;
	}

	public void OnSuccessfullMission()
	{
		OnChangingState();

		// Success clip starts at time zero; the extraction clip above starts one second in.
		StartCoroutine(FadeOutAndInToNewTrack(m_success, 1.0f, 0.0f));

		m_state = eState.SUCCESSFULL_RESULTS;
	}

	public void OnFailedMission()
	{
		OnChangingState();

		StartCoroutine(CrossFadeToNewTrack(m_failure, 1.0f, 0.5f));

		m_state = eState.FAILED_RESULTS;
	}

	public void OnRestartMission()
	{
		OnChangingState();

		StartCoroutine(FadeOut(5.0f));

		AudioManager.Instance().RestoreMix();

		m_state = eState.IN_GAME;
	}

	public void OnLevelUp()
	{
		// Level-up stingers interrupt music only in game; the other reward events below play them
		// in any state.
		if(m_state != eState.IN_GAME)
			return;

		OnChangingState();

		StartCoroutine(PlayLevelUpMusic());
	}

	public void OnIAP()
	{
		OnChangingState();

		StartCoroutine(PlayLevelUpMusic());
	}

	public void OnPayday()
	{
		OnChangingState();

		StartCoroutine(PlayLevelUpMusic());
	}

	public void OnRandomGoldReward()
	{
		OnChangingState();
		
		StartCoroutine(PlayLevelUpMusic());
	}

	public void OnPlayerDead()
	{
		OnChangingState();

		StartCoroutine(PlayDeathMusic());
	}

	public void OnCrystalActivating()
	{
		// Stops both sources without OnChangingState, so any running fade coroutine keeps going.
		m_primarySource.Stop();
		m_secondarySource.Stop();

		m_state = eState.CRYSTAL;
	}

	public void OnCrystalFinishedActivating()
	{
		// Restarts the current primary clip from the beginning.
		StartCoroutine(FadeIn(m_primarySource.clip, m_primarySource.volume, 2.0f));
	}

	void OnLevelWasLoaded(int levelIndex)
	{
		// Entering the intro scene fades the music out over 0.2 seconds.
		if(Application.loadedLevelName == "IntroScene")
		{
			OnChangingState();

			StartCoroutine(FadeOut(0.2f));

			m_state = eState.INTRO_SCENE;
		}
	}

	IEnumerator PreloadMusic()
	{
		// Waits until the secondary is idle so preloading does not cut off a stinger or crossfade.
		while(m_secondarySource.isPlaying)
		{
			yield return null;
		}

		PreloadClip(m_intensity1);
		PreloadClip(m_intensity2);
		PreloadClip(m_intensity3);
		PreloadClip(m_inGameIntensity1);
		PreloadClip(m_inGameIntensity2);
		PreloadClip(m_inGameIntensity3);
		PreloadClip(m_extraction);
		PreloadClip(m_success);
		PreloadClip(m_failure);
		PreloadClip(m_levelUp);
		PreloadClip(m_playerDead);
	}
	
	void PreloadClip(AudioClip clip)
	{
		// Playing and immediately stopping each clip on the secondary makes it load before it is
		// needed.
		m_secondarySource.clip = clip;
		m_secondarySource.Play();
		m_secondarySource.Stop();
	}

	IEnumerator PlayDeathMusic()
	{
		m_isTransitioning = true;

		// Mutes the other game audio mix; this coroutine does not restore it.
		AudioManager.Instance().SetMix(0.0f);
		
		m_primarySource.Stop();
		m_primarySource.clip = m_playerDead;
		m_primarySource.volume = 1.0f;
		m_primarySource.loop = false;
		m_primarySource.Play();
		
		// Polls once per frame until the non-looping death clip ends.
		while(m_primarySource.isPlaying)
		{
			yield return null;
		}
		
		m_primarySource.Stop();
		m_primarySource.loop = true;

		m_isTransitioning = false;
	}

	IEnumerator PlayLevelUpMusic()
	{
		m_isTransitioning = true;

		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().SetMix(0.0f);
		}

		float originalVolume = m_primarySource.volume;

		while(m_primarySource.volume > 0.0f)
		{		
			// Fades the track out at 4 per second, so from full volume this takes a quarter
			// second.
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, 0.0f, 4.0f * Time.deltaTime);

			yield return null;
		}

		m_primarySource.Stop();

		m_secondarySource.clip = m_levelUp;
		m_secondarySource.volume = 1.0f;
		m_secondarySource.loop = false;
		m_secondarySource.Play();

		while(m_secondarySource.isPlaying)
		{
			yield return null;
		}

		m_secondarySource.Stop();
		m_secondarySource.loop = true;

		if(AudioManager.Instance() != null)
		{
			AudioManager.Instance().RestoreMix();
		}

		// The music track resumes and fades back to the volume it had before the stinger.
		m_primarySource.Play();

		while(m_primarySource.volume < originalVolume)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, originalVolume, 4.0f * Time.deltaTime);

			yield return null;
		}

		m_isTransitioning = false;
	}

	IEnumerator CrossFadeToNewTrack(AudioClip clip, float targetVolume, float timeToChange)
	{
		if(m_primarySource.clip != clip)
		{
			// Scaling happens only in this branch because FadeTo applies m_musicVolume itself.
			targetVolume *= m_musicVolume;

			m_isTransitioning = true;

			AudioSource newPrimary = m_secondarySource;
			m_secondarySource = m_primarySource;
			m_primarySource = newPrimary;

			m_primarySource.clip = clip;
			m_primarySource.volume = 0f;

			float lengthDifference = Mathf.Abs(m_primarySource.clip.length - m_secondarySource.clip.length);

			if(m_secondarySource.isPlaying)
			{
				// Matches playback position to the old track: within one second of length they
				// share a position; when the new clip is longer, e.g. 65 s against 60 s with the
				// old at 10 s, it starts at 15 s; when shorter it starts at 5 s, clamped at zero.
				if(lengthDifference < 1.0f)
				{
					m_primarySource.time = m_secondarySource.time;
				}
				else
				{
					if(m_primarySource.clip.length > m_secondarySource.clip.length)
					{
						m_primarySource.time = lengthDifference + m_secondarySource.time;
					}
					else
					{
						m_primarySource.time = Mathf.Max(m_secondarySource.time - lengthDifference, 0.0f);
					}
				}
			}
			else
			{
				m_primarySource.time = 0.0f;
			}
			
			m_primarySource.Play();

			// Per-second rate so the fade lasts timeToChange seconds, e.g. target 0.8 over 0.5 s
			// gives 1.6 per second.
			float volumeInc = Mathf.Abs((targetVolume - m_primarySource.volume) / timeToChange);

			while(m_primarySource.volume < targetVolume)
			{		
				m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, 
				                                           targetVolume, 
				                                           Time.deltaTime * volumeInc);

				// Caps the old track at the headroom left by the new one, e.g. new at 0.3 of 0.8
				// leaves the old at most 0.5.
				m_secondarySource.volume = Mathf.Min(m_secondarySource.volume, 
				                                     targetVolume - m_primarySource.volume);

				yield return null;
			}

			m_secondarySource.Stop();

			m_isTransitioning = false;
		}
		else
		{
			StartCoroutine(FadeTo(targetVolume, timeToChange));
		}
	}

	IEnumerator FadeOutAndInToNewTrack(AudioClip clip, float targetVolume, float startTime)
	{
		targetVolume *= m_musicVolume;

		m_isTransitioning = true;

		if(m_primarySource.clip != clip)
		{
			AudioSource newPrimary = m_secondarySource;
			m_secondarySource = m_primarySource;
			m_primarySource = newPrimary;

			m_primarySource.clip = clip;
			m_primarySource.time = startTime;
			m_primarySource.volume = 0f;
			m_primarySource.Play();

			// Unlike the crossfade, the old track fades out fully at 2 per second before the new
			// one fades in.
			while(m_secondarySource.volume > 0.0f)
			{		
				m_secondarySource.volume = Mathf.MoveTowards(m_secondarySource.volume, 0.0f, Time.deltaTime * 2.0f);

				yield return null;
			}

			while(m_primarySource.volume < targetVolume)
			{		
				m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, targetVolume, Time.deltaTime * 2.0f);

				yield return null;
			}

			m_secondarySource.Stop();
		}

		m_isTransitioning = false;
	}

	IEnumerator FadeTo(float targetVolume, float time)
	{
		// Waits for any other fade to clear the flag so two fades do not drive the primary volume
		// at once.
		while(m_isTransitioning)
		{
			yield return null;
		}

		targetVolume *= m_musicVolume;

		if(!m_primarySource.isPlaying)
		{
			m_primarySource.Play();
		}

		m_isTransitioning = true;

		float volumeDelta = Mathf.Abs((targetVolume - m_primarySource.volume) / time);

		// Stops within 0.05 of the target, so the final volume can differ from it by that much.
		while(Mathf.Abs(m_primarySource.volume - targetVolume) > 0.05f)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, targetVolume, volumeDelta * Time.deltaTime);

			yield return null;
		}

		m_isTransitioning = false;
	}

	IEnumerator FadeOut(float time)
	{
		m_isTransitioning = true;

		// Rate assumes a full-scale start: from 0.5 the fade ends after half of the given time.
		float volumeDelta = 1.0f / time;

		while(m_primarySource.volume > 0.0f)
		{
			m_primarySource.volume = Mathf.MoveTowards(m_primarySource.volume, 0.0f, volumeDelta * Time.deltaTime);

			yield return null;
		}

		m_primarySource.Stop();
		m_isTransitioning = false;
	}

	IEnumerator FadeIn(AudioClip clip, float targetVolume, float timeToFadeIn)
	{
		m_isTransitioning = true;

		targetVolume *= m_musicVolume;
		float volumeDelta = 1.0f / timeToFadeIn;

		m_primarySource.clip = clip;
		m_primarySource.time = 0.0f;
		m_primarySource.Play();

		float intepT = 0.0f;
		while(m_primarySource.volume < targetVolume)
		{
			intepT = Mathf.MoveTowards(intepT, targetVolume, volumeDelta * Time.deltaTime);
			// Squaring the interpolant gives a slow start that speeds up, e.g. 0.5 yields a volume
			// of 0.25.
			m_primarySource.volume = intepT * intepT;

			yield return null;
		}

		m_isTransitioning = false;
	}
}
