/*
 * Drives a bomb enemy that wanders, chases whatever its sight reports and blows itself up once
 * close enough. Two callbacks registered with EnemyUpdateController split the work:
 * UpdateOwnedRoundRobin runs the state machine and picks wander goals, while UpdateInRangePerFrame
 * steers the rigidbody and sets off the explosion. UpdateState, OnHurt, OnSpawn and
 * CalculateNewWanderTarget all rewrite a shared waypoint list. Steering always heads for the first
 * entry of that list, while chasing only overwrites its last entry. Death goes through OnKilled,
 * which swaps the enemy's hierarchy for an explosion object created in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BombEnemy : MonoBehaviour
{
   enum eState
   {
        LOOKING_FOR_PREY,
        CHASING_VISIBLE_PREY,
        LOST_SIGHT_OF_PREY
   }

   enum eAnimState
   {
       IDLE,
       WALKING,
       RUNNING,
       BEEN_HIT
   }

    public GameObject m_explosion;
    public float m_attackSpeed = 5.0f;
    public float m_walkSpeed = 1.5f;
    public float m_distanceToExplode = 2.0f;

    const float TIME_TO_CHANGE_WANDER_TARGET = 5.0f;
    const float WANDER_SPEED = 1.0f;
    float m_nextTargetPositionChangeTime = 0.0f;
    CanBeAttackedByEnemy m_objectToAttack = null;
    /// <summary>
    /// Waypoints are visited in order and popped from the front as they are reached, but the last
    /// one is never popped, so the list needs at least one entry whenever the per-frame update
    /// indexes it.
    /// </summary>
    List< Vector3 > m_targetPositions = new List<Vector3>(16);
    float m_targetVelocityFactor = 0.0f;
    float m_timeObjectWasLastSeen = -TIME_TO_CHANGE_WANDER_TARGET;
    EnemySight m_sight;
    public Rigidbody m_rigidBody = null;
    eAnimState m_animState = eAnimState.IDLE;
    Animation m_animation = null;

    public float m_exlosionRadius = 3.0f;
    public float m_damage = 1.0f;
    public float m_knockBackImpulse = 1.0f;

    float m_timeLastHurt = -1000.0f;

    eState m_state = eState.LOOKING_FOR_PREY;

    bool m_dirty = false;

    /// <summary>
    /// Squared speed at which the run animation starts. The default 2.0 is about 1.41 units per
    /// second, so lost-sight wandering at 1.5 (2.25 squared) runs, while plain wandering at 1.0
    /// walks.
    /// </summary>
    public float m_minRunSpeedSq = 2.0f;

    void Awake() 
    {
        m_sight = gameObject.GetComponentInChildren< EnemySight >();
        m_rigidBody = rigidbody;

        m_targetVelocityFactor = Random.Range( 0.0f, 1.0f );
        // Each instance gets an attack speed between 80% and 100% of the Inspector value; for
        // example 5.0 becomes something in 4.0 to 5.0.
        m_attackSpeed = Random.Range( m_attackSpeed * 0.8f, m_attackSpeed );

        m_animation = gameObject.GetComponentInChildren<Animation>();
         
        m_animation.CrossFade("Idle1");
    }

    void Start()
    {
        m_explosion = Instantiate( m_explosion, Vector3.zero, Quaternion.identity ) as GameObject;
        // Parenting the explosion to the enemy's own parent makes it a sibling, so disabling the
        // enemy's hierarchy in Explode leaves it untouched.
        m_explosion.transform.parent = transform.parent;
        m_explosion.transform.localPosition = Vector3.zero;
        GameObjectUtils.EnableRecursive( m_explosion.transform, false );
    }

	void OnEnable()
	{
        Vector3 position = transform.position;
        position.x += Random.Range( -100.0f, 100.0f );
        position.z += Random.Range( -100.0f, 100.0f );

        m_targetPositions.Add(position);
        m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET; 

        EnemyUpdateController.Instance().AddOwnedRoundRobinCallback( gameObject, UpdateOwnedRoundRobin );
        EnemyUpdateController.Instance().AddUpdateInRangeCallback( gameObject, UpdateInRangePerFrame );
        GameObjectUtils.EnableRecursive( m_explosion.transform, false );
	}
	
	void OnDisable()
	{
        if ( EnemyUpdateController.Instance() != null )
        {
            EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback( gameObject, UpdateOwnedRoundRobin );
            EnemyUpdateController.Instance().RemoveUpdateInRangeCallback( gameObject, UpdateInRangePerFrame );
        }

        if ( BombEnemyController.Instance() != null )
        {
            BombEnemyController.Instance().Remove( this );
        }
	}

    void ApplyDifficultyScale( float scale )
    {
        // The difficulty curves are sampled at scale and multiply the current values, so repeated
        // calls compound.
        m_attackSpeed *= DifficultySettings.Instance().m_bombAttackSpeedFactor.Evaluate(scale);
        m_damage *= DifficultySettings.Instance().m_bombDamageFactor.Evaluate(scale);


		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_damage *= 1.2f;
			m_walkSpeed *= 1.2f;
		}

        CanBeShotByPlayer shot = gameObject.GetComponent<CanBeShotByPlayer>();
        shot.m_damageScale *= DifficultySettings.Instance().m_bombPlayerBulletFactor.Evaluate(scale);
 
    }

    public bool IsDirty()
    {
        return m_dirty;
    }

    public void UpdateInRangePerFrame()
    {
        UpdateAnimation();

        Vector3 velocity;
		
		if ( m_state == eState.CHASING_VISIBLE_PREY )
		{
			Vector3 toEnemy21 = m_objectToAttack.transform.position - transform.position;
			float distanceToCharacter = toEnemy21.magnitude;
			toEnemy21 *= 1.0f/distanceToCharacter;

            Vector3 targetPosition = m_objectToAttack.transform.position;
            if ( distanceToCharacter < 5.0f )
            {
                // Within 5 units the aim point leads the prey by its velocity times the random
                // factor times the estimated closing time. For example, distance 4, attack speed
                // 5, factor 0.5 and a prey velocity of 2 along x give a lead of 2*0.5*0.8 = 0.8
                // units.
                targetPosition += m_objectToAttack.rigidbody.velocity * m_targetVelocityFactor * ( distanceToCharacter / m_attackSpeed );
            }

            // Only the last waypoint is replaced, so any earlier path points are still visited
            // before the enemy heads straight at the prey.
            if ( m_targetPositions.Count == 0 )
            {
                m_targetPositions.Add( targetPosition );
            }
            else
            {
                int index = m_targetPositions.Count-1;
                m_targetPositions[index] = targetPosition;
            }

            // The enemy moves at walk speed beyond 6 units and at attack speed inside that; a hurt
            // in the last 0.5 seconds halves either speed.
            float speed = m_walkSpeed;
            if (distanceToCharacter < 6)
            {
                speed = m_attackSpeed;
            }

            if ( Time.time - m_timeLastHurt < 0.5f )
            {
                speed *= 0.5f;
            }

            velocity = (m_targetPositions[0] - transform.position).normalized * speed;

            // Inside m_distanceToExplode the enemy kills itself through the same OnKilled message,
            // passing false.
            if ( distanceToCharacter < m_distanceToExplode )
            {			
				gameObject.SendMessage("OnKilled", false );
            }
		}
        else if(m_state == eState.LOST_SIGHT_OF_PREY )
        {
            velocity = (m_targetPositions[0] - transform.position).normalized * (WANDER_SPEED + 0.5f );
        }
        else
        {
            velocity = (m_targetPositions[0] - transform.position).normalized * WANDER_SPEED;
        }

        // A waypoint counts as reached within about 1.41 units (squared distance 2). The final one
        // is kept, so there is always a point to steer toward.
        if ( m_targetPositions.Count > 1 )
        {
            if ( (m_targetPositions[0] - transform.position).sqrMagnitude < 2.0f )
            {
                m_targetPositions.RemoveAt(0);
            }
        }

        // Each call moves 5% of the way to the desired velocity, so acceleration is gradual and
        // depends on how often the callback runs.
        rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, velocity, 0.05f);

        Vector3 lookDir = m_targetPositions[0] - transform.position;
        if (lookDir.sqrMagnitude > 0.1f)
        {
            Quaternion targetRotation = Quaternion.LookRotation( lookDir );
            transform.rotation = Quaternion.Slerp( transform.rotation, targetRotation, Time.deltaTime * 2.0f);
        }

    }
	
	public void UpdateOwnedRoundRobin()
	{
		UpdateState();

        if ( m_state == eState.LOOKING_FOR_PREY 
             && (m_nextTargetPositionChangeTime - Time.time) < 0.0f )
        {
            CalculateNewWanderTarget();
        }
	}

    void UpdateState()
    {
        CanBeAttackedByEnemy objectToAttack = m_sight.GetClosestAttackableInSight( m_state == eState.CHASING_VISIBLE_PREY );
		if ( m_state == eState.LOOKING_FOR_PREY || m_state == eState.LOST_SIGHT_OF_PREY )
        {
			if ( objectToAttack != null )
			{
                m_objectToAttack = objectToAttack;
                m_state = eState.CHASING_VISIBLE_PREY;
                m_timeObjectWasLastSeen = Time.time;
                m_dirty = true;

                m_targetPositions.Clear();
                m_targetPositions.Add( m_objectToAttack.transform.position );

                AudioManager.Instance().OnBombAttack();               
            }
            else if ( m_state == eState.LOST_SIGHT_OF_PREY )
            {
                // The search ends within about 0.71 units of the final waypoint, or 7 seconds
                // after m_timeObjectWasLastSeen. That time is set on entering the chase or on
                // being hurt, not refreshed while the prey stays visible. OnSpawn pushes it 100
                // seconds ahead, so spawned enemies walk their path before this timeout can fire.
                if ( (m_targetPositions[m_targetPositions.Count-1] - transform.position).sqrMagnitude < 0.5f
                     || Time.time - m_timeObjectWasLastSeen > 7.0f )
                {
                    m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET; 
                    m_state = eState.LOOKING_FOR_PREY;
                    m_dirty = true;
                }
            }
        }
		else if ( m_state == eState.CHASING_VISIBLE_PREY )
		{
			if ( objectToAttack == null )
			{	
                // The waypoint list still holds the last predicted prey position, which the
                // lost-sight state then walks to.
                m_objectToAttack = null;
				m_state = eState.LOST_SIGHT_OF_PREY;
                m_dirty = true;
			}
		}
	}

    public void CalculateNewWanderTarget()
    {
        Vector3 forward = (m_targetPositions[0] - transform.position);
        forward.y = 0.0f;
        forward.Normalize();

        // Normalize gives a zero vector when the enemy stands on its waypoint, and this length
        // test catches that case.
        if ( forward.sqrMagnitude < 0.5f ) // if the vector is poorly defined 
        {
            forward = Vector3.forward; // use this default
        }

        Vector3 right = Vector3.Cross( Vector3.up, forward );
        // Picks a point 50 units ahead with a sideways offset of up to 50 either way. At the
        // origin facing +z with a random 0.5, this gives (25, 0, 50), because up crossed with +z
        // points to +x.
        Vector3 targetPos = transform.position + forward * 50.0f + right * Random.Range(-1.0f,1.0f) * 50.0f;

        targetPos.y = 0.0f;

        m_targetPositions.Clear();
        m_targetPositions.Add( targetPos );

        m_nextTargetPositionChangeTime = Time.time + TIME_TO_CHANGE_WANDER_TARGET; 

        m_dirty = true;   
    }


	void OnHurt(OnHurtParams info)
	{
		// An attacker that can itself be attacked becomes the chase target at once, with no sight
		// check. The path is reset only when the attacker differs from the current target.
		CanBeAttackedByEnemy attacker = info.m_attacker.GetComponent<CanBeAttackedByEnemy>();
        if ( attacker != null )
        {
            if (m_objectToAttack != attacker)
            {
                m_targetPositions.Clear();
                m_targetPositions.Add( (info.m_attacker.transform.position ) );
                m_objectToAttack = attacker;
            }

            m_state = eState.CHASING_VISIBLE_PREY;
            m_timeObjectWasLastSeen = Time.time;
        }
        else
        {
            if ( m_state == eState.LOOKING_FOR_PREY )
            {
                m_state = eState.LOST_SIGHT_OF_PREY;
                m_timeObjectWasLastSeen = Time.time;

                m_targetPositions.Clear();
                m_targetPositions.Add( (info.m_attacker.transform.position ) );
            }

        }
        m_timeLastHurt = Time.time;
		m_dirty = true;
	}


    void Explode(bool shotByPlayer)
    {
        m_explosion.transform.position = transform.position;

        GameObjectUtils.EnableRecursive( gameObject.transform, false );
        GameObjectUtils.EnableRecursive( m_explosion.transform, true );

        m_explosion.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver );

        ExplosionUtils.CreateExplosion( transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, false );
    }

    void OnSpawn( List< Vector3 > path )
    {
        m_state = eState.LOST_SIGHT_OF_PREY;

        m_targetPositions.Clear();

        foreach( Vector3 pos in path )
        {
            m_targetPositions.Add( pos );
        }

        m_timeObjectWasLastSeen = Time.time + 100;
    }

	void OnKilled(bool killedByPlayer)
	{
        Explode(killedByPlayer);
	}

    private void UpdateAnimation()
    {
        if ( m_animation == null )
        {
            return;
        }


        // Speed is banded on its square: below 0.1 (about 0.32 units per second) plays idle, below
        // m_minRunSpeedSq plays walk, and anything faster plays run. CrossFade is called only when
        // the band changes.
        if (rigidbody.velocity.sqrMagnitude < 0.1f )
        {
            // idle
            if ( m_animState != eAnimState.IDLE )
            {
                m_animState = eAnimState.IDLE;
                m_animation.CrossFade( "Idle1" );
            }
        }
        else if (rigidbody.velocity.sqrMagnitude < m_minRunSpeedSq)
        {
            // walk
            if ( m_animState != eAnimState.WALKING)
            {
                m_animState = eAnimState.WALKING;
                m_animation.CrossFade("walk");

            }                   
				
        }
        else
        {
            // run
            if ( m_animState != eAnimState.RUNNING )
            {
                m_animState = eAnimState.RUNNING;
				m_animation.CrossFade("run");
            }
            	
        }
    }
   
}
