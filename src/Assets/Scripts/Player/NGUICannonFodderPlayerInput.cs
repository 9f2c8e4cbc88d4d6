/*
 * Turns touches reported through NGUI callbacks into player commands and camera zoom. OnPress and
 * OnDrag pass each touch to NGUIInput, and Update reads those touches once per frame.
 * HandleTouches forwards each touch to PlayerControls and keeps a per-finger TouchState. Update
 * then zooms the PlayerCamera when two touches are down, or handles shooting and moving when one
 * is down. It finishes by calling NGUIInput.EndFrame.
 */
using UnityEngine;

class NGUICannonFodderPlayerInput : MonoBehaviour
{
	PlayerControls		m_controls;
	PlayerCamera		m_camera;
	float				m_twoFingerZoomDistance;
	/// <summary>
	/// Squared pixel distance, so it can be compared with sqrMagnitude without a square root.
	/// </summary>
	float				m_movementThresholdSq;

	bool				m_pinchZoom;
	
	enum eTwoFingerState
	{
		NONE,
		ZOOMING
	}

	eTwoFingerState		m_twoFingerState;

	int					m_shootingFingerId = -1;
	float				m_lastMoveTime	= -10000.0f;
	Vector2				m_lastMoveScreenPosition = Vector2.zero;
	Vector2				m_nonPinchZoomOrigin = Vector2.zero;

	class TouchState
	{
		public float	downTime;
		public Vector2	m_screenStartPosition = Vector2.zero;
	}

	/// <summary>
	/// Indexed directly by fingerId, so only ids 0 to 7 have a slot.
	/// </summary>
	TouchState [] m_touchStates = new TouchState[ 8 ];

	void Start()
	{
		m_controls = gameObject.GetComponent< PlayerControls >();
		m_camera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;

		for( int ii = 0; ii < 8; ++ii )
		{
			m_touchStates[ ii ] = new TouchState();
		}

		if( Device.IsPad() )
		{
			// 2.5% of screen
			m_movementThresholdSq = Screen.width * 0.025f;
		}
		else
		{
			m_movementThresholdSq = Screen.width * 0.05f;
		}

		// Example: on an 800-pixel-wide phone, 800 * 0.05 = 40 pixels, stored as 1600.
		m_movementThresholdSq *= m_movementThresholdSq;

		// Only mobile players use pinch zoom; other platforms use the single-finger horizontal
		// zoom below.
		if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
		{
			m_pinchZoom = true;
		}

		// Weird Hack on OSX Editor: Not receiving any callbacks - so even though we dont use NGUI we need this...
		UICamera.fallThrough = gameObject;
	}
	
	void OnPress( bool isDown )
	{
		// NGUI sends presses here through fallThrough, tagged with the id of the current touch.
		int fingerId = UICamera.currentTouchID;
		if (isDown)
		{
			NGUIInput.OnPress( fingerId, UICamera.currentTouch.pos );
		}
		else
		{
			NGUIInput.OnUnpress( fingerId, UICamera.currentTouch.pos );
		}
	}
	
	void OnDrag( Vector2 delta )
	{
		int fingerId = UICamera.currentTouchID;
		NGUIInput.OnDrag( fingerId, UICamera.currentTouch.pos );
	}

	void HandleTouches()
	{
		int nTouchCount = NGUIInput.touchCount; 
		for( int i = 0; i < nTouchCount; ++i )
		{
			NGUIInput.Touch touch	= NGUIInput.GetTouch( i );
			TouchState state = m_touchStates[ touch.fingerId ];

			switch( touch.phase )
			{
			case TouchPhase.Began:
				// PlayerControls receives the loop index i, while the TouchState is looked up by
				// fingerId.
				m_controls.BeginTouch( i, touch.position );
				state.m_screenStartPosition = touch.position;
				
				// Reset on Began and accumulated while the finger is held, so the zoom check can
				// tell how long both fingers have been down.
				state.downTime = 0.0f;
				break;
			case TouchPhase.Ended:
				m_controls.EndTouch( i, touch.position );
				break;
			case TouchPhase.Canceled:
				break;

			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				m_controls.UpdateTouch( i, touch.position );
				state.downTime += Mathf.Min( Time.deltaTime, 32.0f/1000.0f ); // NGUI hack, LMAO: some frames dont get called so build up to much time
				break;
			}
		}
	}

	void Update() 
	{	
		// Cleared first so these flags stay true for only the frame in which they are set.
		m_controls.m_action = false;
		m_controls.m_cancelShooting = false;

		// Release the shooting finger if it has lifted or its id now belongs to a new touch.
		if( m_shootingFingerId != -1 )
		{
			bool shootingFingerDown = false;
			for( int i = 0; i < NGUIInput.touchCount; ++i )
			{
				NGUIInput.Touch t = NGUIInput.GetTouch(i);
				// A touch in its Began phase counts as a new finger even if it reuses the id.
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

		// This return comes after the release check, so a lifted shooting finger is still released
		// while input is ignored.
		if( m_controls.m_ignorePlayerInput )
		{
			return;
		}
		
		HandleTouches();

		// NO Zoom and Rot - potentially move to another Class
		if( Time.timeScale < 0.01f)
		{
			// no zoom or rot while paused
			return;
		}
		
		// zoom camera
		int nTouchCount = NGUIInput.touchCount;
		if( nTouchCount == 2 )
		{
			if( m_pinchZoom )
			{
				NGUIInput.Touch touchA			= NGUIInput.GetTouch( 0 );
				TouchState		stateA			= m_touchStates[ touchA.fingerId ];
				NGUIInput.Touch touchB			= NGUIInput.GetTouch( 1 );
				TouchState		stateB			= m_touchStates[ touchB.fingerId ];
				
				Vector2 midPos 					= (touchA.position+touchB.position)*0.5f;
				float amountDown 				= (stateA.downTime + stateB.downTime)*0.5f;
				
				// check distance from start
				float distBetweenFingers 		= (touchA.position-touchB.position).magnitude;
				
				// if first touch set start pos
				if( touchA.phase == TouchPhase.Began || touchB.phase == TouchPhase.Began )
				{
					// The baseline distance is reset whenever either finger lands.
					m_twoFingerZoomDistance = distBetweenFingers;
				}
				
				float deltaDist					= distBetweenFingers - m_twoFingerZoomDistance;
				
				// start if zoom big enough or down for a time
				if( m_twoFingerState == eTwoFingerState.NONE )
				{
					// Example: fingers that spread from 200 to 260 pixels (a change of 60) start
					// zooming, and so do fingers held for more than one second on average.
					if( Mathf.Abs( deltaDist ) > 50.0f || amountDown > 1.0f )
					{
						m_twoFingerState = eTwoFingerState.ZOOMING;
					}
				}
				
				if( m_twoFingerState == eTwoFingerState.ZOOMING )
				{
					m_camera.Zoom( deltaDist * 0.003f, InputUtils.GetScreenPositionOnXZPlane( midPos ) );	
					// Rebasing each frame makes the zoom incremental: a 10-pixel spread gives
					// Zoom(0.03).
					m_twoFingerZoomDistance	= distBetweenFingers;
				}
			}
			else // Cannon fodder OSX style
			{
				// Check if zooming
				if( m_twoFingerState == eTwoFingerState.ZOOMING )
				{
					NGUIInput.Touch touch0				= NGUIInput.GetTouch( 0 );
					// The offset is measured from the origin stored on entry and applied every
					// frame. Example: holding 100 pixels to the right zooms by 0.1 each frame.
					float UD = ( touch0.position.x - m_nonPinchZoomOrigin.x );
					
					m_camera.Zoom( UD*0.001f, InputUtils.GetScreenPositionOnXZPlane( NGUIInput.GetTouch( 0 ).position ) );	
				}
				else
				{
					m_twoFingerState = eTwoFingerState.ZOOMING;
					
					m_nonPinchZoomOrigin = NGUIInput.GetTouch( 0 ).position;
				}
			}

		}
		else
		{
			// Any touch count other than two ends the zoom, so the next two-finger gesture starts
			// fresh.
			m_twoFingerState = eTwoFingerState.NONE;
		}
		
		// shoot
		if( nTouchCount == 1 )
		{
			NGUIInput.Touch touch			= NGUIInput.GetTouch( 0 );
			TouchState state = m_touchStates[ touch.fingerId ];

			// Distance is measured from where this finger began, not from the previous frame.
			bool moved = ( touch.position - state.m_screenStartPosition ).sqrMagnitude > m_movementThresholdSq;
			if( moved && m_shootingFingerId == -1 )
			{
				m_shootingFingerId = touch.fingerId;
			}

			// Once a finger becomes the shooter, its release never becomes a move target.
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
					m_controls.m_shootTargetPosition = InputUtils.GetScreenPositionOnXZPlane( touch.position );
				}
			}
			else
			{
				if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
				{
					m_controls.m_moveTarget = InputUtils.GetScreenPositionOnXZPlane( touch.position );

					// A second tap within 0.3 seconds and within the movement threshold of the
					// previous tap cancels shooting.
					if( Time.time - m_lastMoveTime < 0.3f )
					{
						if( ( m_lastMoveScreenPosition - touch.position).sqrMagnitude < m_movementThresholdSq )
						{
							m_controls.m_cancelShooting = true;
						}
					}
					m_lastMoveTime = Time.time;
					m_lastMoveScreenPosition = touch.position;
				}
			}
		}

		NGUIInput.EndFrame();	
	}
}
