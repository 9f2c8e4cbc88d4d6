/*
 * Turns touch input into PlayerControls requests each frame: aiming and shooting, a move target, a
 * shooting cancel, and camera zoom. Update clears the per-frame flags, drops a shooting finger
 * that has lifted, then passes raw touches to PlayerControls through HandleTouches. Gesture
 * handling only runs if touch slot 0 was not already used and the game is not paused. With two
 * fingers it pinch-zooms the camera. With one finger, a drag past the movement threshold claims
 * that finger for shooting, while a tap sets the move target.
 */
using UnityEngine;

class TouchScreenCannonFodderPlayerInput : MonoBehaviour
{
	private class TouchState
	{
		public Vector2									m_screenStartPosition = Vector2.zero;
		public float 									downTime;
	}
	
	enum eTwoFingerState
	{
		NONE,
		ZOOMING,
	}
	
	private PlayerControls									m_controls;
	private PlayerCamera									m_camera;
	private float											m_twoFingerZoomDistance;
	private float											m_movementThresholdSq;
	
	private int												m_shootingFingerId = -1;
	private eTwoFingerState									m_twoFingerState = eTwoFingerState.NONE;
	
	private float											m_lastMoveTime = -10000.0f;
	private Vector2											m_lastMoveScreenPosition = Vector2.zero;
	/// <summary>
	/// Indexed by touch fingerId, so ids must be below 8.
	/// </summary>
	private TouchState[]									m_touchStates = new TouchState[8];
	
	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_camera = FindObjectOfType( typeof( PlayerCamera ) ) as PlayerCamera;
		
		for( int i = 0; i < 8; ++i )
		{
			m_touchStates[i] = new TouchState();
		}
		
		// Pad with more screen real estate can use a larger threshold here as it allows easier target alignment.
		if( Device.IsPad() )
		{
			// A distance in pixels, squared below so it can be compared with sqrMagnitude; on a
			// 1000-pixel-wide phone it is 50, stored as 2500.
			m_movementThresholdSq = Screen.width * 0.025f;
		}
		else
		{
			m_movementThresholdSq = Screen.width * 0.05f;
		}
		
		m_movementThresholdSq *= m_movementThresholdSq;
	}
	
	void HandleTouches()
	{
		int count = Input.touchCount;
		for( int i = 0; i < count; ++i )
		{
			Touch touch = Input.GetTouch(i);
			TouchState touchState = m_touchStates[touch.fingerId];
			switch( touch.phase )
			{
				case TouchPhase.Began:
				{	
					// PlayerControls is given the loop index i, while local state is keyed by
					// fingerId.
					m_controls.BeginTouch( i, touch.position );
					touchState.m_screenStartPosition = touch.position;
					touchState.downTime = 0.0f;
				}
				break;
				
				case TouchPhase.Ended:
				{
					m_controls.EndTouch( i, touch.position );
				}
				break;
				
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
				{
					m_controls.UpdateTouch( i, touch.position );
					// Each frame adds at most 0.032 seconds, so one long frame adds little to the
					// hold time.
					touchState.downTime += Mathf.Min( Time.deltaTime, 0.032f );
				}
				break;
			}
		}
	}
				
	void Update()
	{	
		// Read before HandleTouches runs, so it reflects last frame's use of touch slot 0.
		bool fingerUsed = m_controls.IsTouchUsed(0);
		
		m_controls.m_action = false;
		m_controls.m_cancelShooting = false;
		
		// Release the shooting finger if it has lifted or its id now belongs to a new touch.
		if( m_shootingFingerId != -1 )
		{
			bool shootingFingerDown = false;
			for( int i = 0; i < Input.touchCount; ++i )
			{
				Touch t = Input.GetTouch(i);
				// A Began touch with the same id is a new finger, so the old shooting finger
				// counts as lifted.
				if( t.fingerId == m_shootingFingerId && t.phase != TouchPhase.Began )
				{
					shootingFingerDown = true;
				}
			}
			if( !shootingFingerDown )
			{
				m_shootingFingerId = -1;
				m_controls.m_wantsToShoot = false;
			}
		}
		
		if( m_controls.m_ignorePlayerInput )
		{
			return;
		}
		
		HandleTouches();
		
		// Don't do any input processing after this point
		if( fingerUsed || Time.timeScale < 0.01f )
		{
			return;
		}
		
		// Two fingers?
		int touchCount = Input.touchCount;
		if( touchCount == 2 )
		{		
			Touch touch;
			touch = Input.GetTouch(0);
			TouchState touchState0 = m_touchStates[touch.fingerId];
			Touch touch2 = Input.GetTouch(1);
			TouchState touchState1 = m_touchStates[touch2.fingerId];
			Vector2 centrePosition = ( touch.position + touch2.position ) * 0.5f;
			
			// The two fingers' hold times are averaged.
			float downTime = ( touchState0.downTime + touchState1.downTime ) * 0.5f;
			
			float zoomDistance = ( touch.position - touch2.position ).magnitude;

			// Reset zoom distance at the start of every touch.
			if( touch.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began )
			{
				// A new finger sets the baseline, so the first frame's offset is zero.
				m_twoFingerZoomDistance = zoomDistance;
			}
			
			// Check if the player wants to zoom
			float offset = zoomDistance - m_twoFingerZoomDistance;
			if( m_twoFingerState == eTwoFingerState.NONE )
			{	
				// Zooming starts once the gap between the fingers changes by more than 50 pixels,
				// or once both fingers have been held about a second on average.
				if( Mathf.Abs(offset) > 50.0f || downTime > 1.0f )
				{
					m_twoFingerState = eTwoFingerState.ZOOMING;
				}
			}
			
			// Zoom!			
			if( m_twoFingerState == eTwoFingerState.ZOOMING )
			{
				// Spreading by 100 pixels zooms by 0.3. The baseline is moved next, so each frame
				// zooms only by that frame's change.
				m_camera.Zoom( offset * 0.003f, InputUtils.GetScreenPositionOnXZPlane(centrePosition) );				
				m_twoFingerZoomDistance = zoomDistance;
			}
		}
		else
		{
			// Any touch count other than two ends zooming, so the next pinch must pass the start
			// test again.
			m_twoFingerState = eTwoFingerState.NONE;
		}
		
		// Single finger?
		if( touchCount == 1 )
		{		
			Touch touch = Input.GetTouch(0);
			TouchState touchState = m_touchStates[touch.fingerId];
			bool moved = ( touch.position - touchState.m_screenStartPosition ).sqrMagnitude > m_movementThresholdSq;
			
			if( moved && m_shootingFingerId == -1 )
			{	
				m_shootingFingerId = touch.fingerId;
			}
		
			// If we are the shooting finger, shoot!
			if( m_shootingFingerId == touch.fingerId )
			{
				if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
				{
					m_shootingFingerId = -1;
					m_controls.m_wantsToShoot = false;
				}
				else
				{
					m_controls.m_wantsToShoot = true;
					m_controls.m_shootTargetPosition = InputUtils.GetScreenPositionOnXZPlane(touch.position);				
				}
			}
			// Otherwise move
			else if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
			{
				m_controls.m_moveTarget = InputUtils.GetScreenPositionOnXZPlane(touch.position);
			
				// Check if player wants to cancel shooting
				if( Time.time - m_lastMoveTime < 0.3f )
				{
					if( (m_lastMoveScreenPosition - touch.position).sqrMagnitude < m_movementThresholdSq )
					{ 
						m_controls.m_cancelShooting = true;
					}
				}

				m_lastMoveTime = Time.time;
				m_lastMoveScreenPosition = touch.position;
			}
		}
	}
}
