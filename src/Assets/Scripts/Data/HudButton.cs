/*
 * Turns a HUD object into a touchable button. Setup projects the object's bounds through the HUD
 * camera into a screen-space box. BeginTouch, UpdateTouch and EndTouch then track one press
 * against that box and swap between the idle and hold clips. When time is paused, Update advances
 * the active clip by hand using real time.
 */
using UnityEngine;

public class HudButton : MonoBehaviour
{
	private Box2d m_box;
	private Animation m_animation;
	public AnimationClip m_idleClip;
	public AnimationClip m_holdClip;
	private bool m_pressed = true;
	private float m_lastFrameTime;

	private void Start()
	{
		if (m_box == null)
		{
			Setup(Hud.Instance().GetComponentInChildren<Camera>());
		}
	}

	private void OnEnable()
	{
		if (!m_animation)
		{
			m_animation = GetComponentInChildren<Animation>();
			if (m_animation)
			{
				if (m_idleClip && m_animation.GetClip(m_idleClip.name) == null)
				{
					m_animation.AddClip(m_idleClip, m_idleClip.name);
				}

				if (m_holdClip && m_animation.GetClip(m_holdClip.name) == null)
				{
					m_animation.AddClip(m_holdClip, m_holdClip.name);
				}
			}
		}

		m_lastFrameTime = Time.realtimeSinceStartup;

		// SetPressed acts only when the state changes, so forcing true first makes the idle clip
		// play on every enable.
		m_pressed = true;
		SetPressed(false);
	}

	private void Update()
	{
		float elapsedTime = Time.realtimeSinceStartup - m_lastFrameTime;
		// max 15fps
		if (elapsedTime > 0.067)
		{
			elapsedTime = 0.067f;
		}

		m_lastFrameTime = Time.realtimeSinceStartup;

		// A paused timeScale stops normal playback, so the clip time is stepped manually here.
		if (Time.timeScale == 0 && m_animation)
		{
			AnimationState animState = null;

			if (!m_pressed && m_idleClip)
			{
				animState = m_animation.animation[m_idleClip.name];
			}
			else if (m_pressed && m_holdClip)
			{
				animState = m_animation.animation[m_holdClip.name];
			}

			if (animState)
			{
				animState.time += elapsedTime;
			}
		}
	}


	public void Setup(Camera hudCamera)
	{
		// With position (0,0,0) and scale (2,1,1), the world corners are (-1,-0.5) and (1,0.5)
		// before projection.
		Vector3 bottomLeft = hudCamera.WorldToScreenPoint(transform.position - transform.lossyScale * 0.5f);
		Vector3 topRight = hudCamera.WorldToScreenPoint(transform.position + transform.lossyScale * 0.5f);
		m_box = new Box2d(bottomLeft.x, bottomLeft.y, topRight.x, topRight.y);
	}

	public bool IsInside(Vector2 position)
	{
		if (m_box != null)
		{
			return m_box.IsInside(position);
		}
		return false;
	}

	/// <summary>
	/// Expects m_box to have been built by Setup.
	/// </summary>
	public bool BeginTouch(Vector2 position)
	{
		SetPressed(m_box.IsInside(position));
		return m_pressed;
	}

	public void UpdateTouch(Vector2 position)
	{
		if (m_pressed)
		{
			// Dragging off shows idle, but the button stays pressed so it can return to hold.
			SetAnim(!m_box.IsInside(position));
		}
	}

	public bool EndTouch(Vector2 position)
	{
		if (m_pressed)
		{
			SetPressed(false);
			// A press counts as a click only if it is released inside the box.
			return m_box.IsInside(position);
		}
		else
		{
			SetPressed(false);
			return false;
		}
	}

	private void SetPressed(bool state)
	{
		if (m_pressed != state)
		{
			m_pressed = state;
			SetAnim(!m_pressed);
		}
	}

	private void SetAnim(bool idleAnim)
	{
		if (idleAnim == false && m_animation && m_holdClip)
		{
			m_animation.Stop();
			m_animation.Play(m_holdClip.name);
		}

		if (idleAnim == true && m_animation && m_idleClip)
		{
			m_animation.Stop();
			m_animation.Play(m_idleClip.name);
		}
	}
}
