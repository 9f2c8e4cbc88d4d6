// Lets the player's side (soldiers' guns, melee, droids, sentries, escorts) damage this object through its Health.
using UnityEngine;

[RequireComponent(typeof(Health))]
public class CanBeShotByPlayer : MonoBehaviour
{
	public float	m_damageScale		= 1.0f;
	public bool		m_canBeMeleed		= true;
	public bool		m_alwaysAccurate	= false;

	private Health	m_health;

	void Awake()
	{
		m_health = gameObject.GetComponent<Health>();
	}

	private Health GetHealth()
	{
		if ( m_health == null )
		{
			m_health = gameObject.GetComponent<Health>();
		}
		return m_health;
	}

	// Returns the damage actually done.
	public float Damage( GameObject attacker, float damage, bool causedByPlayer = false )
	{
		if ( !enabled || GetHealth() == null )
		{
			return 0.0f;
		}
		return m_health.Damage( attacker, damage * m_damageScale, causedByPlayer );
	}

	public bool IsDead()
	{
		Health health = GetHealth();
		return health == null || health.IsDead() || !health.enabled;
	}
}
