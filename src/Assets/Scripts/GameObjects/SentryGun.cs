/*
 * Drives an automated turret. Every half second it asks the SightCone for the nearest visible
 * target, leads that target by its velocity, yaws toward it in LateUpdate, and fires through
 * BulletManager once it faces the aim direction and recoil has run out. Each shot uses one round
 * of ammo. At zero ammo it hides the sight cone and sets its Health below zero.
 */
using UnityEngine;

class SentryGun : MonoBehaviour
{
	public float		m_turnSpeed = 60f;
	public int 			m_ammo = 200;
	public float 		m_damage = 0.2f;
	public float 		m_knockBackForce = 5f;
	public float 		m_bulletSpeed = 50f;
	public float 		m_recoilTime = 0.1f;
	public bool			m_awardKillsToPlayer = true;
	
	Vector3				m_targetDirection = Vector3.zero;
	BulletManager		m_effect;
	SightCone			m_sight;
	Health 				m_health;
	Muzzle 				m_muzzle;
	GameObject 			m_target;
	float 				m_currentRecoil;
	float 				m_targetRefreshTime;
	
	void Start()
	{
		m_effect = gameObject.GetComponent<BulletManager>();
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
		// The sight cone is found under the grandparent, and its cone length becomes the bullet
		// range, so bullets reach as far as the turret can see.
		m_sight = transform.parent.parent.GetComponentInChildren<SightCone>();
		
		m_effect.m_layerMask = (int) LayerManager.m_playerBulletCollisionLayers;
		m_effect.m_bulletSpeed = m_bulletSpeed;
		m_effect.m_range = m_sight.m_coneLength;
		
		m_health = GameObjectUtils.FindComponentInParents( transform, typeof(Health) ) as Health;
	}
	
	public int GetAmmo()
	{
		return m_ammo;
	}
	
	void Update()
	{		
		// The timer starts at zero, so a target is chosen on the first frame.
		m_targetRefreshTime -= Time.deltaTime;
		if ( m_targetRefreshTime < 0f )
		{
			m_target = m_sight.GetTarget();
			m_targetRefreshTime = 0.5f;
		}

		// A dot above 0.95 means within about 18 degrees. This check uses last frame's direction
		// and only drives the cone's model state.
		bool withinAim = Vector3.Dot(transform.forward, m_targetDirection) > 0.95f;
		m_sight.SetActive(withinAim);

		if ( m_ammo > 0 )
		{
			m_currentRecoil -= Time.deltaTime;
			if ( m_currentRecoil < 0f )
			{
				// Can fire (reloaded)...or preparing to fire.
				if ( m_target != null )
				{
					// We have a target.
					
					// Work out where we think the target will be.
					Vector3 targetedPoint = m_target.transform.position;
					if ( m_target.rigidbody != null )
					{
						// Try to use prediction.
						float flightTime = ( targetedPoint - transform.position ).magnitude / m_bulletSpeed;
						
						Vector3 targetVel = m_target.rigidbody.velocity;
						targetedPoint += targetVel * flightTime;
					}
					
					targetedPoint.y += 1f;
					m_targetDirection = targetedPoint - transform.position;
					m_targetDirection.y = 0f;
					m_targetDirection.Normalize();
				
					withinAim = Vector3.Dot(transform.forward, m_targetDirection) > 0.95f;
					// If the turret has not turned far enough yet, recoil stays negative and
					// firing is retried next frame.
					if ( withinAim )
					{
						// Reset reload.
						m_currentRecoil = m_recoilTime;
					
						// Flash muzzle.
						m_muzzle.PlayAnimation();
					
						// Fire.
						Vector3 muzzlePosition = m_muzzle.transform.position;
						m_effect.Shoot ( muzzlePosition, transform.parent.position, targetedPoint
							         + transform.right * Random.Range(-0.5f,0.5f), OnBulletHitCallback );
						m_ammo--;
						
						AudioManager.Instance().SetSentryFiring(transform.position);
					}
				}
				else
				{
					// No target, so make sure we track the cone of view.
					m_targetDirection = m_sight.transform.forward;
				}
			}
		}
		else
		{
			// We're done.
			m_sight.gameObject.SetActiveRecursively(false);
			if ( m_health != null )
			{
				// Auto-destruct.
				m_health.SetHealth(-1f);
			}
		}
	}
	
	void LateUpdate()
	{
		// A paused frame skips turning. RotateTowards caps each step, for example 60 degrees per
		// second × 0.02 s = 1.2 degrees.
		if ( Time.deltaTime > 0f )
		{
			// Head towards.
			Quaternion target = Quaternion.LookRotation( m_targetDirection );
			Quaternion next = Quaternion.RotateTowards( transform.rotation, target, m_turnSpeed * Time.deltaTime );
			transform.rotation = next;
		}
	}
	
	void OnBulletHitCallback( GameObject hitObject, Vector3 hitPoint )
	{
		CanBeShotByPlayer shootableObject = hitObject.GetComponent<CanBeShotByPlayer>();
		
		if ( shootableObject )
		{
			shootableObject.Damage( gameObject, m_damage, m_awardKillsToPlayer );
			// A kill is counted only when kills are awarded to the player and the object reports
			// dead after this hit.
			if (m_awardKillsToPlayer && shootableObject.IsDead())
			{
				StatsData.Instance().OnSentryGunKill();
			}
        }
	}
}
