/*
 * Clamps this object's position each frame to the box between m_minExtents and m_maxExtents, and
 * draws that box as a gizmo when the object is selected.
 */
using UnityEngine;

class LimitCamera : MonoBehaviour
{
	/// <summary>
	/// If both extents are left at zero, the object is pinned to the origin.
	/// </summary>
	public Vector3 m_minExtents = Vector3.zero;
	public Vector3 m_maxExtents = Vector3.zero;

	void Update()
	{
		Vector3 position = Vector3.zero;
		position.x = Mathf.Clamp(transform.position.x, m_minExtents.x, m_maxExtents.x);
		position.y = Mathf.Clamp(transform.position.y, m_minExtents.y, m_maxExtents.y);
		position.z = Mathf.Clamp(transform.position.z, m_minExtents.z, m_maxExtents.z);
		transform.position = position;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube((m_maxExtents + m_minExtents) * 0.5f, (m_maxExtents - m_minExtents) * 0.5f);
	}
}
