/*
 * Heals the object after 5 seconds without damage.
 */
using UnityEngine;

public class RegenerateHealth : MonoBehaviour {
	private Health m_health;
	
	public float m_healthPerSecond = 0.01f;
	
	private float m_lastHealth = 1.0f;
	private float m_timeLastHurt = -10000.0f;
	
	private void Awake() {
		m_health = gameObject.GetComponent<Health>();
	}
	
	private void Update() {
		// Any drop since last frame resets the timer. For example, 0.01 per second takes 100
		// seconds to go from 0 to full.
		if(m_health.GetHealth() < m_lastHealth)
		{
			m_timeLastHurt = Time.time;
		}
		else if(Time.time - m_timeLastHurt > 5.0f)
		{
			m_health.AwardHealth(m_healthPerSecond * Time.deltaTime);
		}
				
		m_lastHealth = m_health.GetHealth();
	}
}
