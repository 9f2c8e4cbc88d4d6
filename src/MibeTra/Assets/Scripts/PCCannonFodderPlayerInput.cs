/*
 * Turns mouse buttons into player commands. Both buttons are first routed through PlayerControls
 * touch bidding, and the rest runs only when the left button was not already claimed by an actor
 * and the game is not paused. A short or still left click sets a move target, a held drag aims
 * shooting at the ground point under the cursor, two quick clicks flag cancelling fire, and a held
 * right drag zooms.
 */
using UnityEngine;

class PCCannonFodderPlayerInput : MonoBehaviour
{
	private PlayerControls	m_controls;
	private PlayerCamera	m_camera;
	private float			m_mouseDownTime = 0.0f;
	private Vector3			m_mouseScreenStartPosition = Vector3.zero;
	Vector3					m_rightMouseLastZoomPosition = Vector3.zero;	
	/// <summary>
	/// Starting at -100 keeps the first press outside the 0.15 s and 0.2 s windows.
	/// </summary>
	float					m_rightButtonDownTime = -100.0f;
	float 					m_lastTapTime = -100.0f;		

	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_camera = FindObjectOfType( typeof( PlayerCamera ) ) as PlayerCamera;
	}
	
	void HandleMouseButton( int i )
	{
		Vector2 screenPos = Vector2.zero;
		screenPos.x = Input.mousePosition.x;
		screenPos.y = Input.mousePosition.y;

		if( Input.GetMouseButton(i) )
		{	
			if( Input.GetMouseButtonDown(i) )
			{	
				m_controls.BeginTouch( i, screenPos );
			}
			else
			{
				m_controls.UpdateTouch( i, screenPos );
			}
		}
		else if( Input.GetMouseButtonUp(i) )
		{
			m_controls.EndTouch( i, screenPos );
		}
	}		
	
	void Update()
	{
		if( m_controls.m_ignorePlayerInput )
		{
			return;
		}
		
		// Sampled before this frame's routing, so on the frame an actor claims a new press the
		// code below still runs once.
		bool fingerUsed = m_controls.IsTouchUsed(0);
		HandleMouseButton(0);
		
		HandleMouseButton(1);
		
		// Cleared every frame, so these flags only last one frame.
		m_controls.m_action = false;
		m_controls.m_cancelShooting = false;
		
		// A time scale near zero is treated as paused.
		if( fingerUsed || Time.timeScale < 0.01f )
		{
			return;
		}
		
		if( Input.GetMouseButtonDown(0) )
		{
			m_mouseScreenStartPosition = Input.mousePosition;
			// Two left presses less than 0.2 s apart set cancelShooting for that frame only.
			m_controls.m_cancelShooting = (Time.time - m_lastTapTime) < 0.2f;
			m_lastTapTime = Time.time;
		}
		
		// Check if mouse has moved
		bool mouseHasMoved = (m_mouseScreenStartPosition - Input.mousePosition).sqrMagnitude > 150.0f;		
		
		if( Input.GetMouseButton(0 ) )
		{
			m_mouseDownTime += Time.deltaTime;	
			
			// Movement counts once the cursor is over about 12.2 pixels (squared 150) from where
			// the press began.
			if( mouseHasMoved )
			{
				m_controls.m_wantsToShoot = true;
				m_controls.m_shootTargetPosition = InputUtils.GetMousePositionOnXZPlane();
			}
		}
		else
		{			
			m_controls.m_wantsToShoot = false;
		}
		
		if( Input.GetMouseButtonUp(0) )
		{	
			// Set path node
			if( (mouseHasMoved == false || m_mouseDownTime < 0.15f) )
			{
				// A release sets a move target if the cursor stayed near its start or the press
				// lasted under 0.15 s.
				m_controls.m_moveTarget = InputUtils.GetMousePositionOnXZPlane();
			}
			
			// Reset mouse down time
			m_mouseDownTime = 0.0f;
		}
		
		if( Input.GetMouseButtonDown(1) )
		{
			m_rightButtonDownTime = Time.time;
			m_rightMouseLastZoomPosition = Input.mousePosition;
		}
		
		// After 0.15 s held, horizontal motion since last frame zooms: 50 pixels right gives
		// Zoom(0.5) around the ground point under the cursor.
		if( Input.GetMouseButton(1) && Time.time - m_rightButtonDownTime > 0.15f )
		{
			float diff = Input.mousePosition.x - m_rightMouseLastZoomPosition.x;
			m_camera.Zoom( diff * 0.01f, InputUtils.GetMousePositionOnXZPlane() );
		}
		
		// Updated every frame, so the zoom delta is always per frame.
		m_rightMouseLastZoomPosition = Input.mousePosition;
	}
}
