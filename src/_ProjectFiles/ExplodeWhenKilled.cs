/*
 * Swaps the explosion prefab for an inactive instance, which is shown in place when killed.
 */
using UnityEngine;

class ExplodeWhenKilled : MonoBehaviour {
	public GameObject m_explosion;
	
	void Start() {
		// The field now holds the instance instead of the prefab, so Start must run before
		// OnKilled.
		m_explosion = Instantiate(m_explosion) as GameObject;
		m_explosion.SetActiveRecursively(false);
		m_explosion.transform.parent = WorldGrid.Instance().transform;
		m_explosion.transform.localScale = Vector3.one;
		m_explosion.transform.rotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Hides this object, then moves the explosion to its place and sends OnExplode.
	/// </summary>
	void OnKilled(bool killedByPlayer) {
		gameObject.SetActiveRecursively(false);
		m_explosion.SetActiveRecursively(true);
		m_explosion.transform.position = transform.position;
		m_explosion.transform.rotation = transform.rotation;
		m_explosion.SendMessage("OnExplode");
	}
}
