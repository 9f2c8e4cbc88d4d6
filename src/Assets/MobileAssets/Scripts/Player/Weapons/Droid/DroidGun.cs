/*
 * Drives an automatic droid turret. Every half second it picks a target from nearby attackable
 * colliders, LateUpdate turns it toward that target, and it fires through the BulletManager on the
 * same object once it is aimed closely enough. Each shot uses one unit of ammo, and after every
 * ten shots firing pauses for a reload. A bullet hit damages anything with CanBeShotByPlayer,
 * passing the parent that has CanBeAttackedByEnemy as the attacker, and reports kills to
 * StatsData.
 */
using UnityEngine;

internal class DroidGun : MonoBehaviour {
	public float m_recoilTime = 0.15f;
	public float m_knockBackForce = 1.0f;
	public float m_turnSpeed = 60.0f;
	public float m_damage = 0.3f;
	public float m_range = 20.0f;

	public int m_ammo = 0;
	const int BULLETS_BETWEEN_RELOADS = 10;
	const float RELOAD_TIME = 1.0f;

	BulletManager m_effect;
	Muzzle m_muzzle;
	GameObject m_target;
	GameObject m_owningGameObject;

	Vector3 m_targetDirection = Vector3.forward;
	float m_currentRecoil;
	float m_targetRefreshTime;
	float m_lastFireTime = -10;
	/// <summary>
	/// Shots left before the next reload; at zero, Update only runs the reload.
	/// </summary>
	int m_bulletsForReload = BULLETS_BETWEEN_RELOADS;
	float m_reloadTime = RELOAD_TIME;
	Ray g_ray = new Ray();

	void Start() {
		m_effect = gameObject.GetComponent<BulletManager>();
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
		m_owningGameObject = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)).gameObject;
		m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
		m_effect.m_range = m_range;
	}

	public int GetAmmo() {
		return m_ammo;
	}

	public bool IsFiring() {
		// True for a quarter second after each shot.
		return (Time.time - m_lastFireTime) < 0.25f;
	}

	void Update() {
		m_targetRefreshTime -= Time.deltaTime;
		if(m_targetRefreshTime < 0) {
			m_target = GetBestEnemy();
			m_targetRefreshTime = 0.5f;
		}
		if(m_ammo > 0) {
			if(m_bulletsForReload == 0) {
				m_reloadTime -= Time.deltaTime;
				// The reload ends when its one-second timer runs out or when more than two seconds
				// have passed since the last shot. The timer only counts down while ammo remains.
				if(m_reloadTime < 0 || (Time.time - m_lastFireTime) > 2.0f) {
					m_bulletsForReload = BULLETS_BETWEEN_RELOADS;
					m_reloadTime = RELOAD_TIME;
				}
				return;
			} else {
				m_currentRecoil -= Time.deltaTime;
				if(m_currentRecoil < 0 && m_target != null) {
					//Fire at target?
					m_targetDirection = m_target.transform.position - transform.position;
					m_targetDirection.Normalize();

					// Fires only when the target lies within about 18 degrees of the turret's
					// forward direction.
					if(Vector3.Dot(transform.forward, m_targetDirection) > 0.95f) {
						Vector3 targetPosition = m_target.transform.position;
						targetPosition.y += 0.5f;
						m_currentRecoil = m_recoilTime;
						m_lastFireTime = Time.time;
						m_muzzle.PlayAnimation();
						Vector3 bulletPosition = m_muzzle.transform.position;
						// The aim point is half a unit above the target's origin and shifted
						// sideways by up to half a unit along the turret's right axis.
						m_effect.Shoot(bulletPosition, transform.parent.position, targetPosition + transform.right * UnityEngine.Random.Range(-0.5f, 0.5f), new BulletHitCallback(OnBulletHitCallback));
						m_ammo--;
						m_bulletsForReload--;
						AudioManager.Instance().SetSentryFiring(transform.position);
					}
				}
			}
		}
	}

	void LateUpdate() {
		if(Time.deltaTime > 0) {
			// Skipped when time is paused. Without a target the turret keeps turning toward the
			// last direction it aimed at.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_targetDirection), m_turnSpeed * Time.deltaTime);
		}
	}

	GameObject GetBestEnemy() {
		//Find all enemies in sphere around droid
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, m_range, LayerManager.m_playerAttackableLayers);
		Vector3 forwardDirection = transform.forward;
		GameObject bestHitCollider = null;
		float bestHitScore = float.PositiveInfinity;

		//Find best enemy based on: facing direction and distance
		foreach(Collider hitCollider in hitColliders) {
			Vector3 targetMinusPosition = hitCollider.transform.position - transform.position;
			float distance = targetMinusPosition.magnitude;
			Vector3 directionToTarget = targetMinusPosition / distance;
			float dotProductFacing = Vector3.Dot(directionToTarget, forwardDirection);
			// Maps facing to 0 when the enemy is straight ahead, 0.5 when it is to the side and 1
			// when it is behind. A lower score is better: an enemy 10 units ahead scores 1.0, and
			// one 4 units behind scores 4.4.
			float angleWeighting = 1 - (1 + dotProductFacing) * 0.5f;
			float hitScore = distance * (0.1f + angleWeighting);

			if(hitScore < bestHitScore) {
				//Check line of sight to enemy...
				g_ray.origin = transform.position;
				g_ray.direction = targetMinusPosition;
				RaycastHit hitInfo;

				// Accepts the candidate when nothing in the bullet layers blocks the ray, or when
				// the first thing the ray hits is the candidate itself.
				if(!Physics.Raycast(g_ray, out hitInfo, distance, LayerManager.m_playerBulletCollisionLayers) || hitInfo.collider == hitCollider) {
					bestHitCollider = hitCollider.gameObject;
					bestHitScore = hitScore;
				}
			}
		}

		return bestHitCollider;
	}

	void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint) {
		CanBeShotByPlayer canBeShotByPlayerBehaviour = hitObject.GetComponent<CanBeShotByPlayer>();
		if (canBeShotByPlayerBehaviour) {
			canBeShotByPlayerBehaviour.Damage(m_owningGameObject, m_damage, true);
			if (canBeShotByPlayerBehaviour.IsDead()) {
				StatsData.Instance().OnDroidKill();
			}
		}
	}
}
