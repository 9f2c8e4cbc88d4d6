using UnityEngine;

class MissileDroneCamera : MonoBehaviour
{
    public Vector3 m_cameraOffset = new Vector3(0f,20f,0f);
	
	private MissileDrone	m_missileDrone;
	private InGameCamera	m_inGameCamera;
	private PlayerCamera 	m_playerCamera;
	private Vector3			m_lookAtPosition = Vector3.zero;
	private bool			m_forceEnd;
	private bool			m_finishing;
	private float			m_timeToEnd;
	private float			m_timeToStart;
	private bool			m_started;
	
	void Start()
	{
		m_missileDrone = transform.parent.GetComponent<MissileDrone>();
		m_inGameCamera = (FindObjectOfType(typeof(InGameCamera)) as InGameCamera);
		m_playerCamera = (FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera);
		
		if (m_inGameCamera.GetTarget() != m_playerCamera.gameObject)
		{
			// Don't take camera control.
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		transform.parent = null;
		// Delayed start to allow camera to jump to destination first.
		m_timeToStart = Time.time + 0.5f;
	}
	
	void OnEnable()
	{
		if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().AddActor(BidForScreenTouchCallback, BeginScreenTouchCallback, null, null);
		}
	}
	
	void OnDisable()
	{
		if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().RemoveActor(BidForScreenTouchCallback, BeginScreenTouchCallback, null, null);
		}
	}
	
	float BidForScreenTouchCallback(Vector2 screenPosition)
	{
		return 1.0f;
	}
	
	void BeginScreenTouchCallback(Vector2 screenPosition)
	{
		m_forceEnd = true;
	}
	
	void Update()
	{
		if(!m_started)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				gameObject.SetActiveRecursively(false);
				return;
			}
			
			if (Time.time > m_timeToStart)
			{
				m_lookAtPosition = m_missileDrone.transform.position;
				transform.position = m_lookAtPosition + m_cameraOffset;
				transform.LookAt(m_lookAtPosition);
				m_inGameCamera.InterpToNewTarget(gameObject, 0.5f);
				m_started = true;
			}
		}
		else if (!m_finishing)
		{
			// We want to linearly approach the position just infront of the drone.
			Vector3 dronePosition = m_missileDrone.transform.position;
			Vector3 lookAtPosition = dronePosition + (m_missileDrone.GetLastFirePosition() - dronePosition).normalized * 5f;
			m_lookAtPosition = Vector3.Lerp(m_lookAtPosition, lookAtPosition, Time.deltaTime);
			
			transform.LookAt(m_lookAtPosition);
			
			if (!m_missileDrone.gameObject.active || m_missileDrone.IsFinished() || m_forceEnd)
			{
				m_finishing = true;
				// Give a few seconds to watch the missile after it's fired.
				m_timeToEnd = Time.time + 5f;
			}
		}
		else if (Time.time > m_timeToEnd || m_forceEnd)
		{
			// Tell the camera to smoothly return the player's view if we're still in control.
			if (m_inGameCamera.GetTarget() == gameObject)
			{
				// Interp back to the player's view.
				if (m_forceEnd)
				{
					// Force quickly back to the player's view (e.g. on touch).
					m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 0.25f);
				}
				else
				{
					// Return back to the player gently (e.g. timeout).
					m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1f);
				}
			}
			else
			{
				// We've handed control back. Find the point back on the parent and deactivate ourself.
				if (!m_inGameCamera.IsInterpolating())
				{
					transform.parent = m_missileDrone.transform;
					gameObject.active = false;
				} 
			}
		}
	}
}
