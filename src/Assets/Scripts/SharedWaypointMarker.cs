/*
 * Shows one shared waypoint model at the average target position of every WaypointMarker that is
 * registered as moving, and rotates that model while at least one is registered. Awake stores this
 * component as the static instance that the markers call.
 */
using System.Collections.Generic;
using UnityEngine;

// Common waypoint marker
class SharedWaypointMarker : MonoBehaviour
{
	private GameObject						m_waypointModel = null;
	private Vector3							m_rotationSpeed = Vector3.zero;

	private Vector3							m_targetPos		= Vector3.zero;

	/// <summary>
	/// Maps each moving marker to its target. Adding the same marker again overwrites its target.
	/// </summary>
	private Dictionary<WaypointMarker, Vector3>	m_movingMarkers = new Dictionary<WaypointMarker, Vector3>(3);

	private static SharedWaypointMarker		g_instance		= null;

	public void Initialise (GameObject model, Vector3 size, Vector3 rotSpeed)
	{
		m_waypointModel = Instantiate(model, Vector3.zero, Quaternion.identity) as GameObject;
		m_waypointModel.transform.localScale = size;

		m_rotationSpeed = rotSpeed;
	}

	void Awake() { g_instance = this; }

	void Start()
	{
		// Make sure we load the waypoint model at the start, because we might need to
		// show it before it is ever visible on screen
		GameObjectUtils.ForceMaterialsToLoad(transform);
	}

	void Update()
	{
		if (m_movingMarkers.Count > 0 && m_rotationSpeed != Vector3.zero)
		{
			// Quaternion style
			Quaternion rotation = m_waypointModel.transform.rotation;
			rotation *= Quaternion.Euler(
							m_rotationSpeed.x * Time.deltaTime,
							m_rotationSpeed.y * Time.deltaTime,
							m_rotationSpeed.z * Time.deltaTime);
			m_waypointModel.transform.rotation = rotation;
		}
	}

	public void SetMoving(WaypointMarker marker, bool state, Vector3 targetPos)
	{
		if (!state)
		{
			// Removing a marker leaves m_targetPos at the last average. The model is hidden only
			// when no marker remains.
			if (m_movingMarkers.ContainsKey(marker)) m_movingMarkers.Remove(marker);
		}
		else
		{
			m_movingMarkers[marker] = targetPos;
			m_targetPos = Vector3.zero;
			foreach (KeyValuePair<WaypointMarker, Vector3> movingMarker in m_movingMarkers)
			{
				m_targetPos += movingMarker.Value;
			}
			// The count is at least 1 here. For example, targets (0,0,0) and (4,0,2) average to
			// (2,0,1).
			m_targetPos /= m_movingMarkers.Count;
		}

		// Before Initialise runs there is no model, so only the map changes.
		if (m_waypointModel != null)
		{
			m_waypointModel.transform.position = m_targetPos;
			m_waypointModel.GetComponentInChildren<MeshRenderer>().enabled = m_movingMarkers.Count > 0;
		}
	}

	public static SharedWaypointMarker Instance() { return g_instance; }
}
