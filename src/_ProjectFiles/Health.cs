/*
 * Tracks health from 1 (full) down to 0 or below (dead). Damage applies only positive amounts.
 * Each hit records its time and sends either OnHurt or, on the hit that kills, OnKilled, which the
 * explosion and intel drop components listen for.
 */
using UnityEngine;

public class Health : MonoBehaviour {
	private const byte PICKUP_HEALTH = 0;
	private const byte DAMAGE = 1;
	private const byte DAMAGE_AND_KICK = 1;
	
	private float m_localDamageAmount = 0.0f;
	private float m_health = 1.0f;
	private float m_lastHealthChangeTime = -5.0f;
	
	void Start() {
	}
	
	void OnEnable() {
		// A time far in the past makes GetTimeSinceLastChange large after each enable.
		m_lastHealthChangeTime = -1000.0f;
	}
	
	public void Revive() {
		m_health = 1.0f;
		gameObject.active = true;
		gameObject.SendMessage("OnRevived");
	}
	
	public void SetHealth(float newHealth) {
		m_health = newHealth;
	}
	
	/// <summary>
	/// Returns the damage applied, or 0 if the amount is not positive or the object was already
	/// dead.
	/// </summary>
	public float Damage(GameObject attackingObject, float damage, bool causedByPlayer) {
		if (damage > 0.0f) {
			m_localDamageAmount += damage;
			return DoDamageAction(attackingObject, damage, causedByPlayer);
		}
		
		return 0.0f;
	}
	
	public bool IsDead() {
		return m_health <= 0.0f;
	}
	
	private float DoDamageAction(GameObject attackingObject, float damage, bool causedByPlayer) {
		if (IsDead()) {
			return 0.0f;
		}
		
		// For example, health 0.3 hit for 0.5 goes to -0.2, is set to -1, sends OnKilled and
		// returns the full 0.5.
		m_health -= damage;
		m_lastHealthChangeTime = Time.time;
		if (IsDead()) {
			m_health = -1.0f;
			gameObject.SendMessage("OnKilled", causedByPlayer, SendMessageOptions.DontRequireReceiver);
		} else {
			OnHurtParams hurtParams;
			hurtParams.m_damage = damage;
			hurtParams.m_attacker = attackingObject;
			hurtParams.m_newHealth = m_health;
			gameObject.SendMessage("OnHurt", hurtParams, SendMessageOptions.DontRequireReceiver);
		}
		
		return damage;
	}

	public void AwardHealth(float amount) {
		// Capped at 1. Adding health here does not send OnRevived.
		m_health = Mathf.Min(m_health + amount, 1.0f);
	}
	
	public float GetHealth() {
		return m_health;
	}
	
	public float GetTimeSinceLastChange() {
		return Time.time - m_lastHealthChangeTime;
	}
}
