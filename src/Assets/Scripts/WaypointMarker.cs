using UnityEngine;

// Marks a location with a glowy cone
class WaypointMarker : MonoBehaviour
{
	public GameObject	m_model;
	public Vector3		m_size				= Vector3.one;
	public Vector3		m_rotationSpeed		= Vector3.zero;

	private Vector3		m_targetPos			= Vector3.zero;

	void Awake()
	{
		if (!SharedWaypointMarker.Instance())
		{	// We are the first marker so make and initialise a shared one which will
			// handle all markers
			SharedWaypointMarker marker = gameObject.AddComponent<SharedWaypointMarker>();
			marker.Initialise(m_model, m_size, m_rotationSpeed);
		}
	}

	void OnEnable()
	{
		SetMoving(false);
	}
	void OnDisable()
	{
		SetMoving(false);
	}

	public void AddMarker(Vector3 targetPos)
	{
		m_targetPos = targetPos;
		SetMoving(true);
	}

	public void SetMoving(bool state)
	{
		if (SharedWaypointMarker.Instance())
			SharedWaypointMarker.Instance().SetMoving(this, state, m_targetPos);
	}
}
