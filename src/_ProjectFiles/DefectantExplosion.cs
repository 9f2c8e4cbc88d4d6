/*
 * Turns enemies within the radius to the player's side, both on Start and when killed.
 */
using UnityEngine;

class DefectantExplosion : MonoBehaviour {	
	public float m_exlosionRadius = 5.0f;
	
	void OnKilled(bool causedByPlayer) {
		Explode();
	}
	
	void Start() {
		Explode();
	}
	
	private void SetRadius(float radius) {
		m_exlosionRadius = radius;
	}

	private void Explode() {
		Collider [] cols = Physics.OverlapSphere(transform.position, 
												 m_exlosionRadius, 
												 LayerManager.m_explosionEffectedLayers);
		// The stat is counted once per matching collider, not once per enemy.
		foreach (Collider col in cols) {
			EnemySight sight = col.GetComponentInChildren<EnemySight>();
			if (sight != null) {
				sight.DefectToPlayersSide();
				StatsData.Instance().OnDefectantHit();
			}
		}
	}
}
