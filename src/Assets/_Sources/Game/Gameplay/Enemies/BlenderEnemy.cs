using UnityEngine;
using System.Collections.Generic;

public class BlenderEnemy : MonoBehaviour
{
	private const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f;
	private const float WANDER_SPEED = 0.2f;

	public float m_attackSpeed = 5.0f;
	public float m_damagePerHit = 0.25f;

	public float m_hardcoreAttackSpeed = 5.0f;
	public float m_hardcoreDamagePerHit = 0.25f;

	private float m_nextTargetPositionChangeTime;

	private CanBeAttackedByEnemy m_objectToAttack;
	private float m_targetVelocityFactor;
	private float m_attackFlank;

	private EnemySight m_sight;

	public Rigidbody m_rigidBody;

	public GameObject m_explosion;

	private List<Vector3> m_targetPositions = new List<Vector3>(16);

	private float m_timeObjectWasLastSeen = -TIME_TO_CHANGE_WANDER_TARGET;


	public float m_minRunSpeedSq = 2.0f;
	public float m_minSprintSpeedSq = 10.0f;

	enum eAttakState
	{
		ATTACKING,
		RETREAT_AND_FLANK
	};

	enum eState
	{
		LOOKING_FOR_PREY,		/// When the enemy has no visual target, it looks for a new some where within range
		CHASING_VISIBLE_PREY,	/// When the enemy has visual then it simply chases and attacks
		LOST_SIGHT_OF_PREY,		/// When the enemy loses visual then it swarms to intersect at the last known position of target
	};

	private eState m_state;
	private eAttakState m_attackState;

	private bool m_dirty = false;

	void		Awake()
	{
		m_sight = gameObject.GetComponentInChildren<EnemySight>();
		m_rigidBody = rigidbody;

		m_targetVelocityFactor = Random.Range(0.0f, 1.0f);

		m_attackFlank = Random.Range(-2.5f,2.5f) * 2.0f;

		m_attackSpeed = Random.Range(m_attackSpeed * 0.8f, m_attackSpeed);
	}

	void		Start()
	{
		m_explosion = Instantiate(m_explosion) as GameObject;
		m_explosion.SetActiveRecursively(false);
		m_explosion.transform.parent = BlenderEnemyController.Instance().transform;
		m_explosion.transform.localScale = Vector3.one;
		m_explosion.transform.rotation = Quaternion.identity;
	}


	void		OnEnable()
	{
		// Initial wander target random within a range.
		Vector3 pos = transform.position;
		pos.x += Random.Range(-100.0f, 100.0f);
		pos.z += Random.Range(-100.0f, 100.0f);
		m_targetPositions.Add(pos);
		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		// Register with update controller
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);

	}

	void		OnDisable()
	{
		// Unregister with update controller
		EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
		EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);

		BlenderEnemyController.Instance().Remove(this);
	}

	void		OnKilled(bool causedByPlayer)
	{
		gameObject.SetActiveRecursively(false);
		m_explosion.SetActiveRecursively(true);
		m_explosion.transform.position = transform.position;
		m_explosion.transform.rotation = transform.rotation;
		m_explosion.SendMessage("OnExplode");
	}

	void		ApplyDifficultyScale(float scale)
	{
		if(InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_attackSpeed = m_hardcoreAttackSpeed;
			m_damagePerHit = m_hardcoreDamagePerHit;
		}

		m_attackSpeed *= DifficultySettings.Instance().m_blenderAttackSpeedFactor.Evaluate(scale);
		m_damagePerHit *= DifficultySettings.Instance().m_blenderDamagePerHitFactor.Evaluate(scale);
	}


	public bool IsDirty()
	{
		return m_dirty;
	}

	public void UpdateInRangePerFrame()
	{
		Vector3 targetVelocity;

		if(m_state == eState.CHASING_VISIBLE_PREY)
		{
			if(m_attackState == eAttakState.ATTACKING)
			{
				// If the player is very close, blenders lag behind a little.
				Vector3 toTarget = m_objectToAttack.transform.position - transform.position;
				float distanceToTarget = toTarget.magnitude;

				toTarget *= 1.0f / distanceToTarget;

				// Approach
				Vector3 predictedPosition = m_objectToAttack.transform.position;

				// Predicted target position
				if(distanceToTarget < 5.0f && m_objectToAttack.rigidbody != null)
				{
					predictedPosition += m_objectToAttack.rigidbody.velocity * m_targetVelocityFactor * (distanceToTarget / m_attackSpeed);
				}


				// Update the target position to be at the player, we'll override this if we are moving to the current waypoint.
				if(m_targetPositions.Count == 0)
				{
					m_targetPositions.Add(predictedPosition);
				}
				else
				{
					int index = m_targetPositions.Count-1;
					m_targetPositions[index] = predictedPosition;
				}


				targetVelocity = (m_targetPositions[0] - transform.position).normalized * m_attackSpeed;
			}
			else
			{
				if((m_targetPositions[0] - transform.position).sqrMagnitude < 2.0f)
				{
					// Change state!
					m_attackState = eAttakState.ATTACKING;
					// Continue as normal
					targetVelocity = Vector3.zero;
				}
				else
				{
					targetVelocity = (m_targetPositions[0] - transform.position).normalized * 3.0f;
				}
			}
		}
		else if(m_state == eState.LOST_SIGHT_OF_PREY)
		{
			targetVelocity = (m_targetPositions[0] - transform.position).normalized * m_attackSpeed;
		}
		else
		{
			targetVelocity = (m_targetPositions[0] - transform.position).normalized * WANDER_SPEED;
		}

		if(m_targetPositions.Count > 1)
		{
			if((m_targetPositions[0] - transform.position).sqrMagnitude < 2.0f)
			{
				m_targetPositions.RemoveAt(0);
			}
		}

		// Velocity
		rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, targetVelocity, 0.05f);

		// Turn towards target
		Vector3 direction;

		if(m_objectToAttack == null)
		{
			direction = m_targetPositions[0] - transform.position;
		}
		else
		{
			direction = m_objectToAttack.transform.position - transform.position;
		}

		if(direction.sqrMagnitude > WANDER_SPEED)
		{
			Quaternion newRotation = Quaternion.LookRotation(direction);

			transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 2.0f);
		}

		// Tweak the audio
		if(LocalPlayer.Instance() != null)
		{
			float distanceToPlayerSq = (LocalPlayer.Instance().transform.position - transform.position).sqrMagnitude;
			AudioManager.Instance().SetBlenderToPlayerDistanceSq(distanceToPlayerSq);
		}
	}

	public void UpdateOwnedRoundRobin()
	{
		UpdateState();

		// Update the wander target position occassionally.
		if(m_state == eState.LOOKING_FOR_PREY 
		   && m_nextTargetPositionChangeTime - Time.time < 0.0f)
		{
			CalculateNewWanderTarget();
		}
	}

	void		UpdateState()
	{
		CanBeAttackedByEnemy closestTarget = m_sight.GetClosestAttackableInSight(m_state == eState.CHASING_VISIBLE_PREY);

		// Switch states!
		if(m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY)
		{
			if(closestTarget != null)
			{
				m_attackState = eAttakState.ATTACKING;
				m_objectToAttack = closestTarget;
				m_state = eState.CHASING_VISIBLE_PREY;
				m_timeObjectWasLastSeen = Time.time;

				m_dirty = true;

				// Update the target position to match... should be the same one we are chasing
				m_targetPositions.Clear();
				m_targetPositions.Add(m_objectToAttack.transform.position);

				AudioManager.Instance().OnBlenderAttack();
			}
			else if(m_state == eState.LOST_SIGHT_OF_PREY)
			{
				// If they have reached their destination or 
				if((m_targetPositions[m_targetPositions.Count-1] - transform.position).sqrMagnitude < 0.5f
				   || (Time.time - m_timeObjectWasLastSeen) > 7.0f)
				{
					m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;
					m_state = eState.LOOKING_FOR_PREY;
					m_dirty = true;
				}
			}
		}
		// Lost sight, or target (destroyed or picked something up!)
		else if(m_state == eState.CHASING_VISIBLE_PREY && closestTarget == null)
		{
			m_objectToAttack = null;
			m_state = eState.LOST_SIGHT_OF_PREY;
			m_dirty = true;
		}
	}

	public void		CalculateNewWanderTarget()
	{
		// Seek a position but weave about it
		Vector3 direction = m_targetPositions[0] - transform.position;
		direction.y = 0;
		direction.Normalize();

		if(direction.sqrMagnitude < 0.5f)
		{
			direction = Vector3.forward;
		}

		Vector3 axis = Vector3.Cross(Vector3.up, direction);

		Vector3 newWanderTarget = transform.position 
			+ direction * 50.0f 
			+ axis * Random.Range(-1.0f, 1.0f) * 50.0f;
		newWanderTarget.y = 0;

		m_targetPositions.Clear();
		m_targetPositions.Add(newWanderTarget);

		m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET;

		m_dirty = true;
	}



	void		OnCollisionEnter(Collision collision)
	{
		if(m_attackState == eAttakState.ATTACKING)
		{
			if(m_objectToAttack != null && collision.gameObject == m_objectToAttack.gameObject)
			{
				m_objectToAttack.Damage(gameObject, m_damagePerHit);
				OnKilled(false);
			}
		}
		else if(m_attackState == eAttakState.RETREAT_AND_FLANK)
		{
			// If we hit something, retarget the attack vector and continue...
			if(collision.rigidbody == null)
			{
				m_attackState = eAttakState.ATTACKING;
			}
		}
	}

	void		OnHurt(OnHurtParams info)
	{
		CanBeAttackedByEnemy hit = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();

		// We got hit by another blender or the player (direct target), chase the target!
		if(hit != null)
		{
			if(m_objectToAttack != hit)
			{
				m_targetPositions.Clear();
				m_targetPositions.Add(info.m_attacker.transform.position);
				m_objectToAttack = hit;
			}

			m_state = eState.CHASING_VISIBLE_PREY;
			m_timeObjectWasLastSeen = Time.time;
		}
		// We got hit by something but it isn't attackable, go towards it...
		else if(m_state == eState.LOOKING_FOR_PREY)
		{
			// Update where we are chasing...
			m_state = eState.LOST_SIGHT_OF_PREY;
			m_timeObjectWasLastSeen = Time.time;
			m_targetPositions.Clear();
			m_targetPositions.Add(info.m_attacker.transform.position);
		}

		m_dirty = true;
	}

	void		OnSpawn(List<Vector3> path)
	{
		// Lost sight to make them swarm, plus the spawn script sends them to a specific
		// location anyway, so we should be inside viewing range of the target...
		m_state = eState.LOST_SIGHT_OF_PREY;

		m_targetPositions.Clear();

		m_sight.m_distance = 1000.0f;

		foreach(Vector3 position in path)
		{
			m_targetPositions.Add(position);
		}

		m_timeObjectWasLastSeen = Time.time;
	}

};
