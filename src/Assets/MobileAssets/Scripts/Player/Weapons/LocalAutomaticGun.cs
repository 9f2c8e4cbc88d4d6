/*
 * Fires an automatic gun at the player's current target. Each frame it checks facing, recoil
 * delay, ammo, range and line of sight. It cycles through the spec's fire pattern, leads a moving
 * target and adds sideways spray. It also draws a laser sight. Awake copies the spec into a
 * GunAmmo component it adds, moves the BulletManager under the world grid and adds a
 * PlayerGunBase. Start finds the owning player objects in the parents. Hits come back through
 * OnBulletHitCallback, which applies damage and reports damage and kills to the owner.
 */
using UnityEngine;

internal class LocalAutomaticGun : MonoBehaviour {
	public bool m_isHandGun;
	/// <summary>
	/// Lower bound for the recoil-index reset timer. SetupGunAmmoFromSpec raises it to the largest
	/// pattern delay plus 1; a pattern of {0.1, 0.5, 3} gives 4. It is never lowered, even when a
	/// new spec is applied.
	/// </summary>
	float m_maxRecoilTime = 2.0f;

	public float m_laserPointerIdleLength = 1.0f;
	public float m_laserPointerIdleWidth = 0.05f;
	public float m_laserPointerNormalWidth = 0.05f;

	GameObject m_owningGameObject;

	AutomaticGunSpec m_spec;
	BulletManager m_effect;
	Muzzle m_muzzle;
	GunAmmo m_gunAmmo;

	float m_resetRecoilIndexTimer;
	int m_bulletsToNextForcedAccurateShot;

	CanBeAttackedByEnemy m_canBeAttackedByEnemyBehaviour;
	PlayerState m_playerState;

	AudioSource m_fireAudioSource;

	LineRenderer m_sightLineRenderer;
	float m_currentRecoil;
	int m_recoilIndex;

	private void Awake() {
		m_spec = gameObject.GetComponent<AutomaticGunSpec>();
		m_effect = gameObject.GetComponentInChildren<BulletManager>();
		// Under the world grid, bullets already in flight no longer move with the gun.
		m_effect.transform.parent = WorldGrid.Instance().transform;
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
		AudioSource[] audioSources = gameObject.GetComponents<AudioSource>();
		// The first AudioSource is the fire sound; there must be at least one.
		m_fireAudioSource = audioSources[0];

		m_sightLineRenderer = gameObject.GetComponentInChildren<LineRenderer>();
		if (m_sightLineRenderer == null) {
			m_sightLineRenderer = gameObject.AddComponent<LineRenderer>();
		}
		m_sightLineRenderer.useWorldSpace = true;

		m_gunAmmo = gameObject.AddComponent<GunAmmo>();
		SetupGunAmmoFromSpec();

		// This gun's handgun flag and skill-shot threshold are put on a PlayerGunBase component it
		// adds itself. ApplySpec later updates the threshold there.
		PlayerGunBase playerGun = gameObject.AddComponent<PlayerGunBase>();
		playerGun.m_isHandGun = m_isHandGun;
		playerGun.m_skillShotThreshold = m_spec.m_skillShotThreshold;
		
	}
	
	void SetupGunAmmoFromSpec() {
		m_gunAmmo.m_autoReloadTime = m_spec.m_reloadTime;
		m_gunAmmo.m_manualReloadTime = m_spec.m_manualReloadTime;
		m_gunAmmo.m_clipSize = m_spec.m_clipSize;
		m_gunAmmo.m_startAmmo = m_spec.m_startAmmo;
		m_gunAmmo.m_ammoPickupValue = m_spec.m_ammoPickupValue;
		m_gunAmmo.m_bulletsUsedPerFire = m_spec.m_bulletsUsedPerFire;

		foreach (float recoilTime in m_spec.m_firePattern) {
			m_maxRecoilTime = Mathf.Max(m_maxRecoilTime, recoilTime + 1.0f);
		}
	}

	private void Start() {
		m_playerState = GameObjectUtils.FindComponentInParents(transform, typeof(PlayerState)) as PlayerState;
		m_canBeAttackedByEnemyBehaviour = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)) as CanBeAttackedByEnemy;
		// The owner is whichever parent carries CanBeAttackedByEnemy; its position and forward
		// vector drive aiming and the facing test.
		m_owningGameObject = GameObjectUtils.FindComponentInParents(transform, typeof(CanBeAttackedByEnemy)).gameObject;
		// Replaces the BulletManager's own mask so bullets collide only with the player bullet
		// layers.
		m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
	}

	private void OnEnable() {
		// Every enable restarts the forced-accurate-shot countdown from the spec value.
		m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;
	}

	public void ApplySpec() {
		m_effect.m_range = m_spec.m_range;
		m_effect.m_bulletSpeed = m_spec.m_bulletSpeed;
		m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;

		PlayerGunBase playerGunBase = gameObject.GetComponent<PlayerGunBase>();
		playerGunBase.m_skillShotThreshold = m_spec.m_skillShotThreshold;

		SetupGunAmmoFromSpec();
	}

	public void RemoveAllAmmo() {
		m_gunAmmo.RemoveAllAmmo();
	}

	public void ManualReload() {
		m_gunAmmo.ManualReload();
	}

	void Update() {
		Vector3 targetPosition = Vector3.zero;

		bool firedShot = false;
		bool facingTarget = false;
		if (m_gunAmmo.IsReloading()) {
			// Reloading restarts the fire pattern, so the next clip begins at its first delay.
			m_recoilIndex = 0;
		} else {
			m_currentRecoil -= Time.deltaTime;
			if (m_playerState.HasTarget() && m_owningGameObject.active) {
				//Fire at target?
				targetPosition = m_playerState.GetTargetPosition();

				Vector3 playerToTarget = targetPosition - m_owningGameObject.transform.position;
				Vector3 playerToTargetDir = playerToTarget.normalized;
				// The dot of the vector with its own unit direction is its length, i.e. the
				// distance to the target.
				float distance = Vector3.Dot(playerToTarget, playerToTargetDir);
				// A dot of 0.95 allows roughly 18 degrees between the owner's forward and the
				// target direction.
				facingTarget = Vector3.Dot(playerToTargetDir, m_owningGameObject.transform.forward) > 0.95f;
				if (facingTarget && m_currentRecoil < 0
					&& m_gunAmmo.GetAmmo() > 0 
					&& m_playerState.m_allowShooting && distance < m_spec.m_range
					&& m_playerState.CanSeeTarget()) {
					
					// Each pattern entry is the delay before the next shot; the index wraps. With
					// 3 entries the order is 0, 1, 2, 0.
					m_currentRecoil = m_spec.m_firePattern[m_recoilIndex];
					m_recoilIndex++;
					if (m_recoilIndex > (m_spec.m_firePattern.Length - 1)) {
						m_recoilIndex = 0;
					}

					// Spray scales with distance up to 30 units: at 15 units it is halved, and at
					// 30 or more it is full.
					float recoilMult = Mathf.Min(distance / 30.0f, 1.0f);

					//Predict target position assuming target is moving at a constant velocity
					float timeToTarget = distance / m_spec.m_bulletSpeed;
					Vector3 targetVelocity = m_playerState.GetTargetVelocity();

					// Lead equals target velocity times the bullet's travel time. Example: 20
					// units at speed 20 takes 1 s, so the aim point moves by one second of target
					// motion.
					targetPosition += targetVelocity * timeToTarget;

					// The countdown refills when it hits zero, then steps down. With a spec value
					// of 4 it reads 3, 2, 1, 0, so every fourth shot gets no spray.
					if (m_bulletsToNextForcedAccurateShot == 0) {
						m_bulletsToNextForcedAccurateShot = m_spec.m_bulletsFiredToForceAccurateShot;
					}
					m_bulletsToNextForcedAccurateShot--;

					//Slightly randomise target position left/right
					if (!m_playerState.IsAccurateShotForced() && m_bulletsToNextForcedAccurateShot != 0) {
						//Left/right wiggle
						Vector3 sideVector = Vector3.Cross(Vector3.up, playerToTargetDir);
						targetPosition += sideVector * Random.Range(-m_spec.m_bulletSprayRange, m_spec.m_bulletSprayRange) * recoilMult;
					}

					//Aim at target chest rather than feet.
					targetPosition.y += 1.5f;

					//Fire bullet from muzzle at target position
					Vector3 bulletPosition = m_muzzle.transform.position;
					// The owner's position becomes the flat collision start for the bullet, while
					// the muzzle is where its streak is drawn.
					m_effect.Shoot(bulletPosition, m_owningGameObject.transform.position, targetPosition, OnBulletHitCallback);

					if (m_spec.m_shotgunSprayBullets > 0) {
						Vector3 shotgunSideVector = Vector3.Cross(Vector3.up, playerToTargetDir);
						for(int i = 0; i < m_spec.m_shotgunSprayBullets ; ++i) {
							//On further shots, multiple bullets are fired...Recalc target since we want tighter shots...
							targetPosition = m_playerState.GetTargetPosition();
							targetPosition += shotgunSideVector * Random.Range(-m_spec.m_bulletSprayRange, m_spec.m_bulletSprayRange) * 0.5f;
							m_effect.Shoot(bulletPosition, m_owningGameObject.transform.position, targetPosition, OnBulletHitCallback);
						}
					}
					

					//Sound effect
					if (!m_fireAudioSource.isPlaying || m_fireAudioSource.time > m_fireAudioSource.clip.length * 0.5f
						|| m_spec.m_replayAudioOnEveryShot) {
						m_fireAudioSource.volume = AudioManager.Instance().GetMasterSFXVolume() * 0.9f;
						m_fireAudioSource.pitch = Random.Range(0.97f, 1.03f);
						m_fireAudioSource.Play();
					}

					m_muzzle.PlayAnimation();

					// The squared distance is passed to OnSpotted.
					m_canBeAttackedByEnemyBehaviour.OnSpotted(distance * distance);
					// Firing keeps the pattern going. If no shot is fired for longer than this,
					// the index below resets to the start of the pattern.
					m_resetRecoilIndexTimer = m_maxRecoilTime + 1.0f;
					firedShot = true;

					//Reduce ammo!
					m_gunAmmo.FireShot();
				}
			}
		}

		m_resetRecoilIndexTimer -= Time.deltaTime;
		if (m_resetRecoilIndexTimer < 0) {
			m_recoilIndex = 0;
		}

		//Player always draws the laser sight if he's firing at the target...
		if (m_playerState.HasTarget() && m_gunAmmo.GetAmmo() > 0 && m_owningGameObject.active 
			&& !m_playerState.m_isActuallyPerformingMelee) {
			m_playerState.m_isActuallyShooting = true;
			m_playerState.m_actualShootingTarget = m_playerState.GetTargetPosition();
			if (facingTarget) {
				if (!firedShot) {
					//If not firing, still predict for laser sight
					targetPosition = m_playerState.GetTargetPosition() + Vector3.up * 1.5f;
				}

				Vector3 flatTargetPosition = targetPosition;
				flatTargetPosition.y = 0.0f;

				Vector3 flatMuzzlePosition = m_muzzle.transform.position;
				flatMuzzlePosition.y = 0.0f;

				Vector3 flatMuzzleToTargetPosition = flatTargetPosition - flatMuzzlePosition;

				Vector3 flatMuzzleToTargetPositionNormalized = flatMuzzleToTargetPosition.normalized;

				RaycastHit raycastHit;
				// The obstacle test runs at y=0 over the flat muzzle-to-target distance, mirroring
				// the bullets' flat collision ray.
				if (Physics.Raycast(flatMuzzlePosition, flatMuzzleToTargetPositionNormalized, out raycastHit, Vector3.Dot(flatMuzzleToTargetPositionNormalized, flatMuzzleToTargetPosition), LayerManager.m_playerBulletCollisionLayers)) {
					// Any other collider on the way shortens the sight to that hit point, lifted
					// to chest height.
					if(raycastHit.collider != m_playerState.m_target.collider) {
						targetPosition = raycastHit.point + Vector3.up * 1.5f;
					}
				} else {
					// With nothing hit, the sight is pushed out along the flat direction to full
					// range.
					targetPosition = m_muzzle.transform.position + flatMuzzleToTargetPositionNormalized * m_spec.m_range;
				}
				// The sight is never drawn longer than the gun's range.
				Vector3 laserPosition = Vector3.ClampMagnitude(targetPosition - m_muzzle.transform.position, m_spec.m_range);

				m_sightLineRenderer.SetVertexCount(2);
				m_sightLineRenderer.SetPosition(0, m_muzzle.transform.position);
				m_sightLineRenderer.SetPosition(1, m_muzzle.transform.position + laserPosition);
				m_sightLineRenderer.SetWidth(m_laserPointerNormalWidth, m_laserPointerNormalWidth);
			} else {
				TurnOffSight();
			}
		} else {
			TurnOffSight();
			m_playerState.m_isActuallyShooting = false;
			m_recoilIndex = 0;
		}
	}

	/// <summary>
	/// The idle sight is a short line straight out of the muzzle, using the idle width.
	/// </summary>
	void TurnOffSight() {
		m_sightLineRenderer.SetVertexCount(2);
		m_sightLineRenderer.SetPosition(0, m_muzzle.transform.position);
		m_sightLineRenderer.SetPosition(1, m_muzzle.transform.position + m_muzzle.transform.forward * m_laserPointerIdleLength);
		m_sightLineRenderer.SetWidth(m_laserPointerIdleWidth, m_laserPointerIdleWidth);
	}

	/// <summary>
	/// Only objects with CanBeShotByPlayer take damage. The owner receives the damage value
	/// returned by Damage, and a kill is recorded under this object's name.
	/// </summary>
	void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint) {
		CanBeShotByPlayer canBeShotByPlayerBehaviour = hitObject.GetComponent<CanBeShotByPlayer>();
		if (canBeShotByPlayerBehaviour) {
			float damageAmount = m_spec.m_damage;
			float finalDamageAmount = canBeShotByPlayerBehaviour.Damage(m_owningGameObject, damageAmount, true);
			m_owningGameObject.SendMessage("OnCausedEnemyDamage", finalDamageAmount, SendMessageOptions.DontRequireReceiver);
			if (canBeShotByPlayerBehaviour.IsDead()) {
				StatsData.Instance().OnGunKill(name);
				m_owningGameObject.SendMessage("OnKilledEnemy", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
