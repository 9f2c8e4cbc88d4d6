// Lets explosions (ExplosionUtils.CreateExplosion) damage this object through its Health and knock it back.
using UnityEngine;

[RequireComponent(typeof(Health))]
public class CanBeDamagedByExplosion : MonoBehaviour
{
	public float	m_damagedByPlayerScale	= 1.0f;
	public float	m_damagedByEnemyScale	= 1.0f;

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

	public bool IsDead()
	{
		Health health = GetHealth();
		return health == null || health.IsDead() || !health.enabled;
	}

	public void DamageAndKick( float damage, Vector3 kick, bool createdByPlayer )
	{
		if ( !enabled || IsDead() )
		{
			return;
		}

		// The explosion has no object of its own: a player's explosion is blamed on the player, any other on the object itself.
		GameObject attacker = gameObject;
		if ( createdByPlayer && LocalPlayer.Instance() != null )
		{
			attacker = LocalPlayer.Instance().gameObject;
		}

		float scale = createdByPlayer ? m_damagedByPlayerScale : m_damagedByEnemyScale;
		m_health.Damage( attacker, damage * scale, createdByPlayer );

		Rigidbody body = rigidbody;
		if ( body != null && !body.isKinematic )
		{
			body.velocity += kick;
		}
	}
}
