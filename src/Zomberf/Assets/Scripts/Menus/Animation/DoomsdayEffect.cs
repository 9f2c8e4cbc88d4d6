/*
 * Drives a countdown warning effect from the time remaining reported by TimeData. Child animations
 * and the "DoomsdayBlip" sound are kept stopped and hidden at first. Once less than 300 seconds
 * remain, Update plays a single blip every seven seconds, and once 30 seconds or fewer remain it
 * switches to a continuous loop. Playback runs in coroutines, and Update stops any running
 * coroutine before it starts a new one. OnDisable silences the sound, stops the animations and
 * hides the children again.
 */
using UnityEngine;
using System.Collections;

internal class DoomsdayEffect : MonoBehaviour
{
	private const float	TIME_TO_START_BLIP			= 300.0f;
	private const float TIME_TO_START_BLIP_RECIP	= 1.0f / TIME_TO_START_BLIP;

	private Animation[]		m_animations;
	/// <summary>
	/// Time.time after which Update may start the next blip. Start first sets it 5 seconds ahead,
	/// and float.MaxValue means the loop is running and no more blips are scheduled.
	/// </summary>
	private float			m_nextBlipTime				= 1.0f;
	
	private void Awake()
	{
		// Passing true also collects animations under inactive children, which matters because the
		// children are hidden right after this.
		m_animations = gameObject.GetComponentsInChildren<Animation>( true );

		foreach ( Animation anim in m_animations )
		{
			anim.Stop();
		}

		GameObjectUtils.EnableChildren( transform, false, true );
	}

	private void Start()
	{
		m_nextBlipTime = Time.time + 5.0f;
	}

	private void OnEnable()
	{
		float	timeRemaining = TimeData.Instance().GetTimeRemaining();

		// Enabling the effect with between 2 and 30 seconds left starts the loop at once rather
		// than waiting for Update's blip timer.
		if ( timeRemaining > 2.0f && timeRemaining < 30.0f )
		{
			StartCoroutine( PlayAnimationsLooped() );
		}
	}

	private void OnDisable()
	{
		if ( GeneralAudioManager.Instance() )
		{
			GeneralAudioManager.Instance().StopClip( "DoomsdayBlip" );
		}

		foreach ( Animation anim in m_animations )
		{
			// Animations collected in Awake may have been destroyed by the time this runs, so each
			// one is checked before it is stopped.
			if ( anim != null )
			{
				anim.Stop();
			}
		}

		GameObjectUtils.EnableChildren( transform, false, false );
	}
	
	private void Update()
	{
		float	timeRemaining = TimeData.Instance().GetTimeRemaining();

		if ( timeRemaining > 0.0f )
		{
			// Example: with 120 seconds left and the timer passed, one blip plays and the next is
			// due 7 seconds later. With 25 seconds left the loop starts and m_nextBlipTime becomes
			// float.MaxValue, so Update never restarts it.
			if ( timeRemaining < TIME_TO_START_BLIP && Time.time > m_nextBlipTime )
			{
				if ( timeRemaining > 30.0f )
				{
					m_nextBlipTime = Time.time + 7.0f;

					StopAllCoroutines();
					StartCoroutine( PlayAnimationsOnce() );
				}
				else
				{
					m_nextBlipTime = float.MaxValue;

					StopAllCoroutines();
					StartCoroutine( PlayAnimationsLooped() );
				}
			}
		}
	}

	private IEnumerator PlayAnimationsLooped()
	{
		GeneralAudioManager.Instance().PlayClip( "DoomsdayBlip", 1.0f, true );

		GameObjectUtils.EnableChildren( transform, true, true );

		foreach ( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;

			anim.Rewind();
			anim.Play();
		}

		// The loop keeps playing until time runs out or rises back to 300 seconds or more, then
		// stops the animations, hides the children and stops the sound.
		while ( TimeData.Instance().GetTimeRemaining() > 0.0f && TimeData.Instance().GetTimeRemaining() < TIME_TO_START_BLIP )
		{
			yield return 0;
		}

		foreach ( Animation anim in m_animations )
		{
			anim.Stop();
		}
		
		GameObjectUtils.EnableChildren( transform, false, true );

		GeneralAudioManager.Instance().StopClip( "DoomsdayBlip" );
	}

	private IEnumerator PlayAnimationsOnce()
	{
		// Plays at half volume without looping, and the returned source is polled below so the
		// animations last exactly as long as the clip.
		AudioSource source = GeneralAudioManager.Instance().PlayClip( "DoomsdayBlip", 0.5f, false );

		GameObjectUtils.EnableChildren( transform, true, true );

		foreach ( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;

			anim.Rewind();
			anim.Play();
		}

		while ( source.isPlaying )
		{
			yield return 0;
		}

		foreach ( Animation anim in m_animations )
		{
			anim.wrapMode = WrapMode.Loop;

			anim.Rewind();
			anim.Stop();
		}

		GameObjectUtils.EnableChildren( transform, false, true );
	}
}
