// In-game sound effects: one-shots from a small pool of sources (high priority ones may cut off the oldest), sounds faded
// with their distance to the player, looped drone / blender / sentry sounds the game drives every frame, and the SFX mix
// (master volume) that menus, hints and music stings turn down and restore.
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Everything this class plays comes from AudioSource components that Awake adds to this object, so
/// all playing methods depend on Awake having run. Instance returns the manager that woke most
/// recently.
/// </summary>
class AudioManager : MonoBehaviour
{
	/// <summary>
	/// A value of 0 or less still makes a pool of one source, because Awake raises the count to at
	/// least 1.
	/// </summary>
	public int		m_numSources = 8;

	public SFXClip	m_confirmButton;
	public SFXClip	m_cancelButton;
	public SFXClip	m_playerMelee;
	public SFXClip	m_spottedByZombie;
	public SFXClip	m_zombieAttack;
	public SFXClip	m_bullAttack;
	public SFXClip	m_bombAttack;
	public SFXClip	m_blenderAttack;
	public SFXClip	m_soldierAttack;
	public SFXClip	m_specialWeaponDrop;
	public SFXClip	m_invalidSpecialWeaponDrop;
	public SFXClip	m_manualReload;
	public SFXClip	m_autoReload;

	public SFXClip	m_droneLoop;
	public SFXClip	m_blenderLoop;
	public SFXClip	m_sentryFiringLoop;

	public float	m_spottedByZombieInterval	= 5.0f;
	public float	m_blenderMinDistance		= 5.0f;
	public float	m_blenderMaxDistance		= 30.0f;
	public float	m_sentryMinDistance			= 10.0f;
	public float	m_sentryMaxDistance			= 50.0f;
	public float	m_sentryFiringHoldTime		= 0.3f;

	/// <summary>
	/// These four arrays are parallel: the same index refers to one pool source. The stored volume
	/// leaves out the mix, so SetMix can rescale a source that is already playing.
	/// </summary>
	private AudioSource[]	m_sources;
	private float[]			m_sourceVolumes;
	private float[]			m_sourceStartTimes;
	private bool[]			m_sourceHighPriority;

	private AudioSource		m_droneSource;
	private AudioSource		m_blenderSource;
	private AudioSource		m_sentrySource;

	/// <summary>
	/// Every volume is multiplied by this. Awake sets it from PlayerPreferences, or to 1 when no
	/// preferences object exists yet.
	/// </summary>
	private float			m_mix = 1.0f;
	/// <summary>
	/// Infinity means that nothing was reported this frame. The drone then gets 1 - Clamp01(∞) = 0,
	/// and the blender gets sqrt(∞) past its max distance, which also gives a volume of 0.
	/// </summary>
	private float			m_droneProximity = float.PositiveInfinity;
	private float			m_closestBlenderDistanceSq = float.PositiveInfinity;
	private float			m_sentryFrameVolume;
	private float			m_sentryVolume;
	private float			m_sentryTimer;
	/// <summary>
	/// Starting at -1000 lets the first sting play even at Time.time 0, because 0 - (-1000) exceeds
	/// any small interval.
	/// </summary>
	private float			m_lastSpottedTime = -1000.0f;

	private List<AudioClip>	m_preloadedClips = new List<AudioClip>(16);

	private static AudioManager g_instance = null;

	public static AudioManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;

		int numSources = Mathf.Max( m_numSources, 1 );
		m_sources = new AudioSource[numSources];
		m_sourceVolumes = new float[numSources];
		m_sourceStartTimes = new float[numSources];
		m_sourceHighPriority = new bool[numSources];
		for ( int i = 0; i < numSources; ++i )
		{
			m_sources[i] = gameObject.AddComponent<AudioSource>();
			m_sources[i].playOnAwake = false;
		}

		m_droneSource = CreateLoopSource();
		m_blenderSource = CreateLoopSource();
		m_sentrySource = CreateLoopSource();

		// The mix is read only after all sources exist, and it is applied to them when they next
		// play.
		m_mix = GetPreferredMix();
	}

	void OnDestroy()
	{
		// Clears the static only if it still points here, so a manager that woke later stays
		// registered.
		if ( g_instance == this )
		{
			g_instance = null;
		}
	}

	private AudioSource CreateLoopSource()
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = true;
		return source;
	}

	private float GetPreferredMix()
	{
		return PlayerPreferences.Instance() != null ? PlayerPreferences.Instance().m_sfxVolume : 1.0f;
	}

	//-------------------------------------------------------------
	// Mix

	public float GetMasterSFXVolume()
	{
		return m_mix;
	}

	public void SetMix( float mix )
	{
		// Example: SetMix(0.5) turns a source started at 0.8 down to 0.4. RestoreMix later brings
		// it back to 0.8 times the preferred mix. The loops pick up the new mix in their next
		// LateUpdate.
		m_mix = Mathf.Clamp01( mix );
		for ( int i = 0; i < m_sources.Length; ++i )
		{
			if ( m_sources[i].isPlaying )
			{
				m_sources[i].volume = m_sourceVolumes[i] * m_mix;
			}
		}
	}

	public void RestoreMix()
	{
		SetMix( GetPreferredMix() );
	}

	//-------------------------------------------------------------
	// Clips

	public void PreloadClip( AudioClip clip )
	{
		if ( clip != null && !m_preloadedClips.Contains( clip ) )
		{
			m_preloadedClips.Add( clip );
		}
	}

	public void PlayClip( AudioClip clip, float volume, bool highPriority )
	{
		PlayClip( clip, volume, 1.0f, highPriority );
	}

	public void PlayOneShotRelativeToPlayer( AudioClip clip, float volume, Vector3 position, float minDistance, float maxDistance, bool highPriority )
	{
		float distanceScale = 1.0f;
		// With no LocalPlayer, the sound plays at full volume and no distance cut applies.
		if ( LocalPlayer.Instance() != null )
		{
			float distance = ( position - LocalPlayer.Instance().transform.position ).magnitude;
			if ( distance >= maxDistance )
			{
				return;
			}
			// Example with min 5 and max 30: at distance 17.5 the scale is 0.5, and at distance 3
			// the scale is 1.
			distanceScale = 1.0f - Mathf.InverseLerp( minDistance, maxDistance, distance );
		}
		PlayClip( clip, volume * distanceScale, 1.0f, highPriority );
	}

	public void PlayManualReload( float reloadTime )
	{
		PlayTimed( m_manualReload, reloadTime );
	}

	public void PlayAutoReload( float reloadTime )
	{
		PlayTimed( m_autoReload, reloadTime );
	}

	// Plays the clip sped up or slowed down to last the given time.
	private void PlayTimed( SFXClip sfx, float time )
	{
		if ( sfx == null || sfx.m_clip == null )
		{
			return;
		}
		float pitch = 1.0f;
		// Example: a 2 s clip for a 1.5 s reload plays at pitch 1.33. For a 0.5 s reload the pitch
		// would be 4, but it is clamped to 2, so the sound lasts 1 s. A time of zero or less keeps
		// pitch 1.
		if ( time > 0.0f && sfx.m_clip.length > 0.0f )
		{
			pitch = Mathf.Clamp( sfx.m_clip.length / time, 0.5f, 2.0f );
		}
		PlayClip( sfx.m_clip, sfx.m_volume, pitch, sfx.m_highPriority );
	}

	private void PlaySFX( SFXClip sfx )
	{
		if ( sfx != null )
		{
			PlayClip( sfx.m_clip, sfx.m_volume, 1.0f, sfx.m_highPriority );
		}
	}

	private void PlayClip( AudioClip clip, float volume, float pitch, bool highPriority )
	{
		// A silent or missing clip returns before taking any source, so it never steals one.
		if ( clip == null || volume <= 0.0f )
		{
			return;
		}

		int index = FindSource( highPriority );
		if ( index < 0 )
		{
			// The pool is full and the sound is low priority, so it is dropped.
			return;
		}

		AudioSource source = m_sources[index];
		// Stop comes first because the chosen source may be a stolen one that is still playing.
		// Every setting is rewritten because the previous use may have changed it.
		source.Stop();
		source.clip = clip;
		source.loop = false;
		source.pitch = pitch;
		source.volume = volume * m_mix;
		source.Play();

		m_sourceVolumes[index] = volume;
		// FindSource uses this start time to pick the oldest source to steal.
		m_sourceStartTimes[index] = Time.time;
		m_sourceHighPriority[index] = highPriority;
	}

	// A free source; when all are busy, a high priority sound takes the oldest low priority one (or else the oldest of all).
	private int FindSource( bool highPriority )
	{
		for ( int i = 0; i < m_sources.Length; ++i )
		{
			if ( !m_sources[i].isPlaying )
			{
				return i;
			}
		}

		// A low priority sound never cuts off another sound.
		if ( !highPriority )
		{
			return -1;
		}

		int oldest = -1;
		int oldestLowPriority = -1;
		for ( int i = 0; i < m_sources.Length; ++i )
		{
			// Because the comparison is strict, equal start times keep the lower index.
			if ( oldest < 0 || m_sourceStartTimes[i] < m_sourceStartTimes[oldest] )
			{
				oldest = i;
			}
			if ( !m_sourceHighPriority[i] && ( oldestLowPriority < 0 || m_sourceStartTimes[i] < m_sourceStartTimes[oldestLowPriority] ) )
			{
				oldestLowPriority = i;
			}
		}
		// Example: all sources are busy, and the only low priority ones started at 10 s and 4 s.
		// The one from 4 s is taken, even if a high priority sound started at 1 s.
		return oldestLowPriority >= 0 ? oldestLowPriority : oldest;
	}

	//-------------------------------------------------------------
	// Game events

	public void OnConfirmButton()				{ PlaySFX( m_confirmButton ); }
	public void OnCancelButton()				{ PlaySFX( m_cancelButton ); }
	public void OnPlayerMelee()					{ PlaySFX( m_playerMelee ); }
	public void OnZombieAttack()				{ PlaySFX( m_zombieAttack ); }
	public void OnBullAttack()					{ PlaySFX( m_bullAttack ); }
	public void OnBombAttack()					{ PlaySFX( m_bombAttack ); }
	public void OnBlenderAttack()				{ PlaySFX( m_blenderAttack ); }
	public void OnSoldierAttack()				{ PlaySFX( m_soldierAttack ); }
	public void OnSpecialWeaponDrop()			{ PlaySFX( m_specialWeaponDrop ); }
	public void OnInvalidSpecialWeaponDrop()	{ PlaySFX( m_invalidSpecialWeaponDrop ); }

	// A zombie has seen the squad; the sting is not repeated within m_spottedByZombieInterval.
	public void SpottedByZombie()
	{
		// Example with interval 5: a sting at 10 s plays, a call at 13 s is ignored without moving
		// the timestamp, and a call at 15.5 s plays.
		if ( Time.time - m_lastSpottedTime > m_spottedByZombieInterval )
		{
			m_lastSpottedTime = Time.time;
			PlaySFX( m_spottedByZombie );
		}
	}

	//-------------------------------------------------------------
	// Loops, set every frame by their owners

	// How far the drone is from the middle of the screen (0 = centre, about 1 = edge).
	public void SetDroneDistance( float proximity )
	{
		// Each call overwrites the value, so only the last report in a frame counts.
		m_droneProximity = proximity;
	}

	public void SetBlenderToPlayerDistanceSq( float distanceSq )
	{
		// Min keeps the nearest of all the blenders that report in the same frame.
		m_closestBlenderDistanceSq = Mathf.Min( m_closestBlenderDistanceSq, distanceSq );
	}

	// A sentry (or droid) fired a shot; the firing loop keeps going for m_sentryFiringHoldTime after the last one.
	public void SetSentryFiring( Vector3 position )
	{
		float volume = 1.0f;
		if ( LocalPlayer.Instance() != null )
		{
			float distance = ( position - LocalPlayer.Instance().transform.position ).magnitude;
			// Example with min 10 and max 50: at distance 30 the volume is 0.5. At 50 or more it
			// is 0, and the hold timer is not renewed.
			volume = 1.0f - Mathf.InverseLerp( m_sentryMinDistance, m_sentryMaxDistance, distance );
		}
		if ( volume > 0.0f )
		{
			m_sentryTimer = m_sentryFiringHoldTime;
		}
		// Max keeps the loudest of all the shots reported this frame.
		m_sentryFrameVolume = Mathf.Max( m_sentryFrameVolume, volume );
	}

	void LateUpdate()
	{
		// Example: proximity 0.25 gives a volume of 0.75, and proximity 1 or more gives silence.
		float droneVolume = 1.0f - Mathf.Clamp01( m_droneProximity );
		UpdateLoop( m_droneSource, m_droneLoop, droneVolume );

		float blenderVolume = 1.0f - Mathf.InverseLerp( m_blenderMinDistance, m_blenderMaxDistance, Mathf.Sqrt( m_closestBlenderDistanceSq ) );
		UpdateLoop( m_blenderSource, m_blenderLoop, blenderVolume );

		// The last audible volume is kept, so during the hold time with no new shots the loop
		// stays at that loudness.
		if ( m_sentryFrameVolume > 0.0f )
		{
			m_sentryVolume = m_sentryFrameVolume;
		}
		float sentryVolume = 0.0f;
		if ( m_sentryTimer > 0.0f )
		{
			sentryVolume = m_sentryVolume;
			// The timer counts down only after its volume has been used, so a hold of 0.3 lasts
			// about 18 frames at 60 fps.
			m_sentryTimer -= Time.deltaTime;
		}
		UpdateLoop( m_sentrySource, m_sentryFiringLoop, sentryVolume );

		// The owners report again next frame; one that stops reporting goes quiet.
		m_droneProximity = float.PositiveInfinity;
		m_closestBlenderDistanceSq = float.PositiveInfinity;
		m_sentryFrameVolume = 0.0f;
	}

	private void UpdateLoop( AudioSource source, SFXClip sfx, float volume )
	{
		// The mix is applied before the audibility test, so a mix of 0 stops every loop.
		volume *= m_mix;
		if ( sfx != null && sfx.m_clip != null && volume > 0.001f )
		{
			source.volume = sfx.m_volume * volume;
			if ( !source.isPlaying )
			{
				// The clip is assigned only when the loop starts.
				source.clip = sfx.m_clip;
				source.Play();
			}
		}
		else if ( source.isPlaying )
		{
			// The loop is stopped rather than muted, so the next audible frame starts the clip
			// from the beginning.
			source.Stop();
		}
	}
}
