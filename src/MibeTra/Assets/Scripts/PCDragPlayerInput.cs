using UnityEngine;
using System.Collections.Generic;

// Handles player input for the Desktop version of Time Demolition.
//
// Basically it allows for player pathing control and shooting control using click. A "click" is determined by mouse down and mouse up events in succession. 
// This allows the mouse to be released, and the player to continue moving/shooting because the mouse is considered as 'up'.
//
class PCDragPlayerInput : MonoBehaviour
{	
	// This class is basically an FSM (Finite State Machine). I use states instead of variables, because multiple variables are easy to forget and accidently leave on.
	enum eState
	{
		IDLE,
		DRAGGING_PLAYER_PATH,
		SHOOTING
	};
				
	private PlayerControls											m_controls;
	private PhysicalPathInputDragUtil								m_pathDrag = new PhysicalPathInputDragUtil();
	
	// This class creates nodes each frame (from player input), and these nodes are used as the shooting path.
	// I used a shooting within a path so that if the user releases the mouse/finger for a brief moment the player will still shoot towards that point and continue along the path.
	private List<Vector3>											m_shootingPath = new List<Vector3>(128);		
	private float													m_addShootNodeTimer = 0.0f;		// So player input doesn't add path nodes every single frame.
	private float													m_currentPathTime;				// This determines which node we are currently interpolating towards/from (if moving along the shootingPath).		
	private eState													m_state = eState.IDLE;			// FSM state.

	void Start()
	{
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_pathDrag.Init( gameObject );
		gameObject.AddComponent<PhysicalPathRenderer>();
	}
	
	void Update()
	{
		// Detect input. The player path is prioritised over shooting.
		if( m_state == eState.IDLE && Input.GetMouseButtonDown(0) && Input.GetMouseButtonDown(0) ) 
		{
			if( m_pathDrag.IsSelectingObject( Input.mousePosition, transform.position ) )
			{
				m_pathDrag.ClearPath();
				m_state = eState.DRAGGING_PLAYER_PATH;
			}
			else 
			{
				// Set up for new shooting path.
				m_addShootNodeTimer = 0.0f;
				m_currentPathTime = 0.0f;
				m_shootingPath.Clear();
				m_state = eState.SHOOTING;
			}
		}
		
		// This is the FSM for dragging the player path
		if( m_state == eState.DRAGGING_PLAYER_PATH )
		{
			if( Input.GetMouseButtonUp(0) )
			{
				m_state = eState.IDLE;
			}
			else
			{
				m_pathDrag.AddNodeFromScreenInput( Input.mousePosition, transform.position );
			}
		}
		else if( m_state == eState.SHOOTING )
		{
			// Convert mouse/screen coords into world coordinates. 
			Vector3 mouseWorldPos = InputUtils.GetMousePositionOnXZPlane();

			if( Input.GetMouseButton(0) ) // We don't use GetMouseButtonDown here because we don't know if the player will want to move the path.
			{
				m_addShootNodeTimer -= Time.deltaTime;
				if( m_addShootNodeTimer < 0.0f ) 
				{
					m_shootingPath.Add( mouseWorldPos );
					m_addShootNodeTimer = 0.5f; // Delay for minimum 0.5 seconds before collecting another node for the shooting path. Reduces the amount of shooting path nodes created.
				}
			}
			else
			{
				m_controls.m_wantsToShoot = false;
				m_state = eState.IDLE;
			}
		}
		
		// Handles passing the shooting path to player controls.
		if( m_shootingPath.Count > 1 )
		{
			m_currentPathTime += Time.deltaTime;
			if( m_currentPathTime >= 0.75f ) // This '0.75f' is the length of time that we spend travelling between two nodes.
			{
				// We progress to the next node here!
				// First remove the old node.
				m_shootingPath.RemoveAt(0);

				m_currentPathTime -= 0.75f;
			}
			
			// We always use m_shootingPath[0] and m_shootingPath[1] because the previous nodes are removed as we progress along the path.
			if( m_shootingPath.Count > 1 )
			{
				m_controls.m_shootTargetPosition = Vector3.Lerp( m_shootingPath[0], m_shootingPath[1], m_currentPathTime / 0.75f ); 
			}
			m_controls.m_wantsToShoot = true;
		}
		else
		{
			m_controls.m_wantsToShoot = false;

			// Allows user to release mouse and not continue shooting.
			if( Input.GetMouseButtonUp(0) )
			{
				m_addShootNodeTimer = 0.0f; // This is required because after the mouse is released, and another shooting path node is required, the timer may have some residual reduced time. This resets it.
			}
		}
	}
}
