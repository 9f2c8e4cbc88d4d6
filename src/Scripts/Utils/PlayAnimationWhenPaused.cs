/*
 * Steps the object's legacy Animation by real time while Time.timeScale is zero, so it keeps
 * playing during a pause.
 */
using UnityEngine;

public class PlayAnimationWhenPaused : MonoBehaviour 
{
	private Animation m_anim;
	private AnimationState m_state;

	private float m_timeAtLastFrame = 0.0f;
	private float m_timeAtCurrentFrame = 0.0f;
	private float m_deltaTime = 0.0f;

	private float m_animTime = 0.0f;

	private void Awake ()
	{
		m_anim = gameObject.GetComponent<Animation>();

	}
		
	private void OnEnable()
	{
		// Restarting the clock here keeps time spent disabled from counting as one large step.
		m_timeAtLastFrame = Time.realtimeSinceStartup;
	}

	private void Update () 
	{
		// While unpaused, the clock is only kept current, so the first paused frame advances by
		// one frame of real time.
		if (Time.timeScale > 0.0f)
		{
			m_timeAtLastFrame = Time.realtimeSinceStartup;
			return;
		}

		m_timeAtCurrentFrame = Time.realtimeSinceStartup;
		m_deltaTime = m_timeAtCurrentFrame - m_timeAtLastFrame;
		m_timeAtLastFrame = m_timeAtCurrentFrame;

		if (m_anim != null && m_anim.isPlaying)
		{	
			AnimationState animState = GetState();
			if (animState == null)
			{
				return;
			}

			// Accumulated time divided by clip length gives the position: speed 1, length 2 s and
			// 0.5 s elapsed give normalizedTime 0.25.
			m_animTime += (m_deltaTime * animState.speed);
			animState.normalizedTime = m_animTime / animState.length;
		}
		else
		{
			// When nothing is playing, the cached state and the time are reset, so the next
			// playback starts from zero.
			m_state = null;
			m_animTime = 0.0f;
		}
	}

	private AnimationState GetState()
	{
		// Caches the state of the default clip; with no clip it returns null and Update skips the
		// frame.
		if (m_state == null && m_anim != null)
		{
			AnimationClip clip = m_anim.clip;

			if (clip)
			{
				m_state = m_anim[clip.name];
			}
		}

		return m_state;
	}
}
