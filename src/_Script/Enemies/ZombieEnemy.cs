/*
 * Drives one zombie through a wander, chase and lost-sight state machine and turns that state into
 * steering, damage and animation. Two callbacks registered with EnemyUpdateController split the
 * work: the round-robin one re-checks sight and picks targets, and the per-frame one runs the
 * attack cycle, animation and steering integration. Unity messages and collisions feed in through
 * shared flags: OnHurt sets m_beenHit, OnCollisionStay sets m_collidingWithEnemy, and the attack
 * code sets m_isAttacking, which UpdateAnimation reads. Every meaningful change also sets m_dirty,
 * which IsDirty exposes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZombieEnemy : MonoBehaviour
{
	/// <summary>
	/// LOOKING_FOR_PREY wanders, CHASING_VISIBLE_PREY follows m_objectToAttack, and
	/// LOST_SIGHT_OF_PREY keeps walking to the last steering target until it runs out or 7 seconds
	/// pass.
	/// </summary>
	enum eState
	{
		LOOKING_FOR_PREY,
		CHASING_VISIBLE_PREY,
		LOST_SIGHT_OF_PREY,
	}

	/// <summary>
	/// The attack cycle runs CHASING, then ATTACKING on contact, then RESTING once the timer or
	/// damage budget runs out or the zombie is hit, then back to CHASING after
	/// m_timeBetweenAttacks.
	/// </summary>
	enum eAttackState
	{
		CHASING,
		RESTING,
		ATTACKING
	}

	/// <summary>
	/// Records the clip last crossfaded, so UpdateAnimation only crossfades when the category
	/// changes.
	/// </summary>
	enum eAnimState
	{
		IDLE,
		WALKING,
		RUNNING,
		SPRINTING,
		ATTACKING,
		BEEN_HIT
	}

	private const float TIME_TO_CHANGE_WANDER_TARGET = 5;		// Interval between wander target changed

	private float m_nextTargetPositionChangeTime;
	private CanBeAttackedByEnemy m_objectToAttack;
	private Health m_health;
	private EnemySight m_sight;
	private CharacterSteering m_steering;
	public Rigidbody m_rigidBody;
	
	eAnimState m_animState;
	Animation m_animation;

	bool m_beenHit;
	bool m_isAttacking;

	eState m_state;

	eAttackState m_attackState;
	/// <summary>
	/// In CHASING this is held at 2, which caps one attack at 2 seconds; in RESTING it holds the
	/// remaining rest time.
	/// </summary>
	float m_attackTimer;
	bool m_collidingWithEnemy;

	bool m_dirty;

	public float m_damagePerSecond = 0.5f;
	public float m_maxDamagePerAttack = 0.1f;
	public float m_timeBetweenAttacks = 1.0f;
	public float m_attackSpeed = 5.0f;
	public float m_hardcoreDamagePerSecond = 0.5f;
	public float m_hardcoreMaxDamagePerAttack = 0.1f;
	public float m_hardcoreAttackSpeed = 5.0f;
	/// <summary>
	/// Because this starts far in the past, a zombie that OnHurt pushes into chasing can switch to
	/// a newly sighted target at once.
	/// </summary>
	private float m_timeStartedAttackingCurrentObject = -1000;
	private float m_timeObjectWasLastSeen = -5;
	
	public string m_walkAnimation = "walk";
	public string m_runAnimation = "run";
	public string m_runFastAnimation = "run_fast";
	public string[] m_idleAnimations = { "Idle1", "Idle2", "Idle3" };
	public string[] m_attackAnimations = { "Attack1", "Attack2" };
	public string[] m_hitReactionAnimations = { "hit reaction1", "hit reaction2",  "hit reaction3" };
	public string[] m_deathAnimations = { "death1", "death2",  "death3" };
	/// <summary>
	/// These thresholds are compared with squared rigidbody speed, so 2 means about 1.41 units per
	/// second and 10 about 3.16.
	/// </summary>
	public float m_minRunSpeedSq = 2f;
	public float m_minSprintSpeedSq = 10f;

	/// <summary>
	/// Damage still allowed in the current attack, spent in UpdateInRangePerFrame and refilled from
	/// m_maxDamagePerAttack when resting ends.
	/// </summary>
	private float m_maxAllowedDamage = 0.1f;
	/// <summary>
	/// Reset to 0 after the first hit reaction, so later hits no longer trigger a reaction while
	/// health stays at or above zero.
	/// </summary>
	private float m_healthToApplyHitReaction = 0.5f;
	
	void Awake()
	{
		m_animation = gameObject.GetComponentInChildren<Animation>();
		if (m_animation != null)
		{
			// The animation arrays must not be empty, since they are indexed here and by random
			// picks later.
			m_animation.CrossFade(m_idleAnimations[0]);

			foreach (string hitAnim in m_hitReactionAnimations)
			{
				AnimationState state = m_animation[hitAnim];
				// Doubling playback speed shortens the BEEN_HIT phase, which UpdateAnimation holds
				// for as long as the clip is playing.
				state.speed = 2f;
			}
			foreach (string attackAnim in m_attackAnimations)
			{
				AnimationState state = m_animation[attackAnim];
				state.speed = 1.7f;
			}
		}
	}

	private void OnEnable()
	{
		m_health = gameObject.GetComponent<Health>();
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_steering = gameObject.GetComponent<CharacterSteering>();
		m_rigidBody = rigidbody;
		
		// Set the initial random speed
		m_steering.m_runSpeed = UnityEngine.Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
		// Each enable starts with a full damage budget.
		m_maxAllowedDamage = m_maxDamagePerAttack;

		m_state = eState.LOOKING_FOR_PREY;

		m_objectToAttack = null;

		// Set the initial target position
		Vector3 targetPosition = transform.position;
		// The first wander target is a random point up to 100 units away on x and z; y stays
		// unchanged.
		targetPosition.x += UnityEngine.Random.Range(-100f, 100f);
		targetPosition.z += UnityEngine.Random.Range(-100f, 100f);
		m_steering.SetTargetPosition(targetPosition);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		m_animState = eAnimState.IDLE;

		// Both update paths run only while these registrations exist; OnDisable and OnKilled
		// remove them.
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
	}

	void OnDisable()
	{
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
		ZombieEnemyController.Instance().Remove(this);
	}

	/// <summary>
	/// Hardcore values replace the base values, the tutorial halves speed, and then the difficulty
	/// curves scale the result. For example, an attack speed of 5 in the tutorial becomes 2.5; a
	/// curve value of 1.2 makes it 3, so run speed is drawn from 2.4 to 3.
	/// </summary>
	private void ApplyDifficultyScale(float scale)
	{
		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_attackSpeed = m_hardcoreAttackSpeed;
			m_damagePerSecond = m_hardcoreDamagePerSecond;
			m_maxDamagePerAttack = m_hardcoreMaxDamagePerAttack;
			m_timeBetweenAttacks = m_timeBetweenAttacks * 0.5f;
		}

		// If this is tutorial, then this one zombie will jog...
		if (GameStateDataController.Instance().IsTutorial())
		{
			m_attackSpeed *= 0.5f;
		}

		m_attackSpeed *= DifficultySettings.Instance().m_zombieAttackSpeedFactor.Evaluate(scale);
		m_damagePerSecond *= DifficultySettings.Instance().m_zombieDamageFactor.Evaluate(scale);
		m_maxDamagePerAttack *= DifficultySettings.Instance().m_zombieMaxDamageFactor.Evaluate(scale);
		m_maxAllowedDamage = m_maxDamagePerAttack;
		CanBeShotByPlayer bulletInfo = gameObject.GetComponent<CanBeShotByPlayer>();
		// The same scale also changes how much player bullets hurt this zombie.
		bulletInfo.m_damageScale *= DifficultySettings.Instance().m_zombiePlayerBulletFactor.Evaluate(scale);
				
		// Set the initial random speed
		m_steering.m_runSpeed = UnityEngine.Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
	}

	/// <summary>
	/// Clears the target and deactivates the zombie, then asks the object holding the Animation to
	/// play a random death clip.
	/// </summary>
	private void OnKilled(bool causedByPlayer)
	{
		m_objectToAttack = null;
		m_state = eState.LOOKING_FOR_PREY;
		gameObject.active = false;
		((Component)m_animation).gameObject.SendMessage("OnStartDeathSequence", m_deathAnimations[UnityEngine.Random.Range(0, m_deathAnimations.Length)]);
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, new UpdateOwnedRoundRobinCallback(UpdateOwnedRoundRobin));
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, new UpdateInRangePerFrameCallback(UpdateInRangePerFrame));
	}

	public bool IsDirty()
	{
		return m_dirty;
	}

	public bool IsAttacking()
	{
		// Returns true for the whole chase, not only while damage is being dealt.
		return m_state == eState.CHASING_VISIBLE_PREY;
	}
	
	public void UpdateInRangePerFrame()
	{
		UpdateAnimation();
		
		if (m_animState == eAnimState.BEEN_HIT)
		{
			// While a hit reaction plays, movement is paused, and the return also skips
			// UpdateCharacter for this frame.
			m_steering.PauseMovement(0.1f);
			return;
		}
		if (m_state == eState.CHASING_VISIBLE_PREY)
		{
			Vector3 targetVdir = m_objectToAttack.transform.position - transform.position;
			float targetDistance = targetVdir.magnitude;
			targetVdir = targetVdir * (1f/targetDistance);
			
			Vector3 targetPosition = m_objectToAttack.transform.position;
			
			m_isAttacking = false;
			
			if (m_attackState == eAttackState.CHASING)
			{
				// Holding the timer at 2 while chasing means the attack window starts in full when
				// contact switches the state to ATTACKING.
				m_attackTimer = 2f;
				m_steering.Run();
			}
			else if (m_attackState == eAttackState.ATTACKING)
			{
				m_attackTimer -= Time.deltaTime;
				// The attack continues only while time and damage budget remain and no hit has
				// landed this frame.
				if (m_attackTimer > 0f && m_maxAllowedDamage > 0 && !m_beenHit)
				{
					// Require we're close enough to the zombie and he is actually touching us...
					if (targetDistance < 1f || m_collidingWithEnemy)
					{
						// The zombie has caught up, slow down and look nasty
						m_steering.PauseMovement(0.5f);	// slow down!
						// At 0.5 damage per second and a 0.02 second frame, each contact frame
						// deals 0.01, so a 0.1 budget lasts 10 contact frames before resting.
						float damage = Mathf.Min(m_maxAllowedDamage, m_damagePerSecond * Time.deltaTime);
						m_maxAllowedDamage = m_maxAllowedDamage - damage;
						m_objectToAttack.Damage(gameObject, damage);
						m_isAttacking = true;
						// Clearing the flag means the next damage frame needs a fresh
						// OnCollisionStay or a distance under 1.
						m_collidingWithEnemy = false;
					}
					else
					{
						m_steering.Run();	// Run at the prey to get closer
					}
				}
				else
				{
					m_attackState = eAttackState.RESTING;
					m_attackTimer = m_timeBetweenAttacks;
				}
			}
			else
			{
				m_steering.Run();	// Run at the prey to get closer
				
				m_attackTimer -= Time.deltaTime;
				// When resting ends, the damage budget refills for the next contact.
				if (m_attackTimer < 0f)
				{
					m_attackState = eAttackState.CHASING;
					m_maxAllowedDamage = m_maxDamagePerAttack;
					m_collidingWithEnemy = false;
				}
			}
			// The target position is refreshed every frame so steering tracks the moving prey.
			m_steering.ChangeTargetPosition(targetPosition);
		}
		
		
		m_steering.UpdateCharacter(Time.deltaTime);
	}
	
	// once per frame update called in a round robin manner for our zombie pool
	public void UpdateOwnedRoundRobin() 
	{
		// Sight and state are updated first, so the wander check sees this tick's state.
		UpdateState();
		
		if (m_state == eState.LOOKING_FOR_PREY && Time.time > m_nextTargetPositionChangeTime)
		{
			CalculateNewWanderTarget();
		}
	}
	
	private void UpdateState()
	{
		// Passes whether the zombie is already chasing, so sight can treat an existing chase
		// differently.
		CanBeAttackedByEnemy sighted = m_sight.GetClosestAttackableInSight( m_state == eState.CHASING_VISIBLE_PREY );
		if (m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY)
		{
			if (sighted != null)
			{
				AudioManager.Instance().SpottedByZombie();
				m_objectToAttack = sighted;
				m_state = eState.CHASING_VISIBLE_PREY;
				m_attackState = eAttackState.CHASING;
				m_timeObjectWasLastSeen = Time.time;
				m_timeStartedAttackingCurrentObject = Time.time;
				m_dirty = true;

				m_steering.Run();
				m_steering.SetTargetPosition(m_objectToAttack.transform.position);
				AudioManager.Instance().OnZombieAttack();
			}
			else if (m_state == eState.LOST_SIGHT_OF_PREY)
			{
				// The search gives up when steering has no target left or 7 seconds have passed
				// since the prey was last seen.
				if (!m_steering.HasTarget() || Time.time - m_timeObjectWasLastSeen > 7f)
				{
					// For a moment, we lost sight, but after 7 seconds, just start wandering around aimlessly
					m_steering.Walk();
					CalculateNewWanderTarget();
					m_state = eState.LOOKING_FOR_PREY;
					m_dirty = true;
				}
			}
		}
		else if (m_state == eState.CHASING_VISIBLE_PREY)
		{
			// Check to see if we lost sight of the object
			if (sighted == null || !m_objectToAttack.gameObject.active )
			{
				m_objectToAttack = null;
				m_state = eState.LOST_SIGHT_OF_PREY;
				m_dirty = true;
			}
			else
			{
				m_timeObjectWasLastSeen = Time.time;
			}
			
			// The zombie can switch to a different closer target only after chasing the current
			// one for more than 5 seconds; this also resets that 5 second window.
			if (sighted != null && sighted != m_objectToAttack && Time.time - m_timeStartedAttackingCurrentObject > 5f )
			{
				// See if we should switch to a new target
				m_timeStartedAttackingCurrentObject = Time.time;
				m_objectToAttack = sighted;
				m_dirty = true;

				m_steering.SetTargetPosition(m_objectToAttack.transform.position);
			}
		}
	}

	public void CalculateNewWanderTarget()
	{
		// Wander around, get a new target location
		Vector3 newTargetVector = Quaternion.Euler(0, UnityEngine.Random.Range(-30f, 30f), 0) * transform.forward;
		m_steering.SetTargetPosition(transform.position + newTargetVector * 100f);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;
		m_dirty = true;
	}

	void OnCollisionEnter(Collision collision)
	{
		// Only world-layer hits while wandering with an active target redirect the path.
		if (m_state == eState.LOOKING_FOR_PREY && collision.gameObject.layer == LayerManager.m_worldLayerBit && m_steering.HasTarget())
		{
			HandleCollision(collision.contacts[0].point, collision.contacts[0].normal);
		}
	}
	
	void OnCollisionStay(Collision collision)
	{
		if (m_objectToAttack != null && collision.gameObject == m_objectToAttack.gameObject)
		{
			m_collidingWithEnemy = true;
			// If it has been more than 1 second since the last attack, now count this collision
			// as time to start attacking
			if (m_state == eState.CHASING_VISIBLE_PREY && m_attackState == eAttackState.CHASING)
			{
				// Contact with the prey is what starts ATTACKING; without collisions the zombie
				// keeps chasing.
				m_attackState = eAttackState.ATTACKING;
			}
		}
	}

	// This is a sub-optimal way of handling this. Proper way is to use the collider
	// normal to work out what direction to move in, and then add a way point in that direction
	private void HandleCollision(Vector3 point, Vector3 normal)
	{
		// Normals steeper than 0.1 in y count as floor or ceiling contacts and are ignored.
		if (normal.y > 0.1f || normal.y< -0.1f)
		{
			// Ignore floors/ceilings
		}
		else
		{
			Vector3 nextNode = m_steering.GetNextWayPointPosition();
			// Find the reflection of the next way point
			float distanceBehindNormal = Vector3.Dot(nextNode - transform.position, normal);
			if (distanceBehindNormal < 0)
			{
				nextNode = nextNode - normal * (distanceBehindNormal * 2f);
				m_steering.SetTargetPosition(nextNode);
				m_dirty = true;
			}
		}
	}
	

	private void OnHurt(OnHurtParams info)
	{
		// An attacker that can be attacked becomes the chase target; otherwise a wandering zombie
		// only heads toward where the hit came from.
		CanBeAttackedByEnemy theObject = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();
		if (theObject != null)
		{
			if (m_objectToAttack != theObject)
			{
				m_steering.SetTargetPosition(info.m_attacker.transform.position);
				m_objectToAttack = theObject;
			}
			// The attack sub-state is left as it was, so the current attack cycle carries on.
			m_state = eState.CHASING_VISIBLE_PREY;
			m_timeObjectWasLastSeen = Time.time;
		}
		else if (m_state == eState.LOOKING_FOR_PREY)
		{
			m_state = eState.LOST_SIGHT_OF_PREY;
			m_timeObjectWasLastSeen = Time.time;
			m_steering.SetTargetPosition(info.m_attacker.transform.position);
		}
		
		// If under a certain amount of health, then start doing hit reactions!
		if (m_health.GetHealth() < m_healthToApplyHitReaction)
		{
			m_beenHit = true;
			m_healthToApplyHitReaction = 0;
		}
		
		m_dirty = true;
	}
	
	/// <summary>
	/// The zombie follows the spawn path in the lost-sight state; a last-seen time 1000 seconds in
	/// the future stops the 7 second timeout, so the search ends only when the path runs out.
	/// </summary>
	private void OnSpawn( List<Vector3> path )
	{
		m_state = eState.LOST_SIGHT_OF_PREY;
		m_steering.Run();
		m_steering.ClearPath();
		m_steering.AddWayPoints( path );

		if (m_animation == null)
		{	// Hack to ensure zombies are all Idling when spawned...
			m_animation = gameObject.GetComponentInChildren<Animation>();
		}
		if (m_animation != null)
		{
			m_animation.CrossFade(m_idleAnimations[0]);
			m_animState = eAnimState.IDLE;
		}

		// We know they just spawned, cannot be seen or they wouldn't have been spawned...
		m_timeObjectWasLastSeen = Time.time + 1000f;
		// The wide sight distance lets a freshly spawned zombie pick up prey from far away.
		m_sight.m_distance = 1000.0f;
	}

    /// <summary>
    /// Checks in priority order: a new hit reaction, a hit reaction still playing, a new attack, an
    /// attack still playing, then a locomotion clip chosen by speed.
    /// </summary>
    void UpdateAnimation()
	{
		if (m_animation == null)
		{
			return;
		}
		
		// Hit Reaction animations have highest priority
		if (m_beenHit)
		{
			// The hit flag is consumed here, which also stops it from aborting later attacks in
			// UpdateInRangePerFrame.
			m_beenHit = false;
			if (m_animState != eAnimState.BEEN_HIT)
			{
				m_animState = eAnimState.BEEN_HIT;
				int hitAnimIndex = UnityEngine.Random.Range(0, m_hitReactionAnimations.Length);
				m_animation.CrossFade(m_hitReactionAnimations[hitAnimIndex]);		
				return;
			}
		}
		
		if (m_animState == eAnimState.BEEN_HIT && m_animation.isPlaying)
		{
			return;
		}
		
		if (m_isAttacking)
		{
			m_isAttacking = false;
			if (m_animState != eAnimState.ATTACKING)
			{
				m_animState = eAnimState.ATTACKING;
				int attackAnimIndex = UnityEngine.Random.Range(0, m_attackAnimations.Length);
				m_animation.CrossFade(m_attackAnimations[attackAnimIndex]);
			}
		}
		
		if (m_animState == eAnimState.ATTACKING && m_animation.isPlaying)
		{
			// play out the attack animation...
			return;
		}
		
		// Squared speed below 0.025 (about 0.16 units per second) plays idle, below
		// m_minRunSpeedSq plays walk, below m_minSprintSpeedSq plays run, and anything faster
		// plays the fast run.
		float sqrVelocity = rigidbody.velocity.sqrMagnitude;
		// Stopped Moving
		if (sqrVelocity < 0.025f)
		{
			if (m_animState != eAnimState.IDLE)
			{
				m_animState = eAnimState.IDLE;
				int idleAnimIndex = UnityEngine.Random.Range(0, m_idleAnimations.Length);
				m_animation.CrossFade(m_idleAnimations[idleAnimIndex]);
			}
		}
		// Walking
		else if (sqrVelocity < m_minRunSpeedSq)
		{
			if (m_animState != eAnimState.WALKING)
			{
				m_animState = eAnimState.WALKING;
				m_animation.CrossFade(m_walkAnimation);
			}
		}
		// Running
		else if (sqrVelocity < m_minSprintSpeedSq)
		{
			if (m_animState != eAnimState.RUNNING)
			{
				m_animState = eAnimState.RUNNING;
				m_animation.CrossFade(m_runAnimation);
			}
		}
		// Sprinting
		else
		{
			if (m_animState != eAnimState.SPRINTING)
			{
				m_animState = eAnimState.SPRINTING;
				m_animation.CrossFade(m_runFastAnimation);
			}
		}
	}
}
