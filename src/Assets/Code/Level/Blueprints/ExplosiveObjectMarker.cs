/*
 * Marker component that holds a prefab reference; its gizmo hook draws nothing.
 */
using UnityEngine;

public class ExplosiveObjectMarker : MonoBehaviour 
{
	public GameObject m_prefab;

	void OnDrawGizmos()
	{
	}
}
