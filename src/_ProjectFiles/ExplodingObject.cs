/*
 * Swaps an object between intact and destroyed models: the OnKilled message hides the intact
 * model, shows the destroyed one, spawns an explosion copy under this object and hides any
 * TargetIcon child, while Reset restores the intact state.
 */
using UnityEngine;

class ExplodingObject : MonoBehaviour {
	public GameObject m_activeModel = null;
	public GameObject m_destroyedModel= null;
	public GameObject m_explosion = null;
	
	void Awake() {
		m_destroyedModel.SetActiveRecursively(false);
	}
	
	void Start() {
		m_destroyedModel.SetActiveRecursively(false);
		// OnKilled instantiates this prefab, so an object without one destroys itself at start.
		if (m_explosion == null) {
			Debug.LogWarning("null explosion on " + name);
			Destroy(gameObject);
		}
	}
	
	public void Reset() {
		// Turns the root back on, since OnKilled switched it off.
		gameObject.active = false;
		gameObject.active = true;
		
		m_destroyedModel.SetActiveRecursively(false);
		m_activeModel.SetActiveRecursively(true);
	}
	
	void OnKilled(bool causedByPlayer) {
		gameObject.active = false;
		
		m_activeModel.SetActiveRecursively(false);
		m_destroyedModel.SetActiveRecursively(true);
		
		GameObject explosion = Instantiate(m_explosion, transform.position, transform.rotation) as GameObject;
		explosion.transform.parent = transform;
		explosion.SendMessage("OnExplode");
		
		Transform targetIcon = transform.FindChild("TargetIcon");
		if (targetIcon) {
			targetIcon.gameObject.SetActiveRecursively(false);
		}
	}
}
