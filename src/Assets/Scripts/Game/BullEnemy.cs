/*
 * Drives a charging enemy that, once its cooldown runs out, locks onto the nearest target its
 * sight reports and rushes along a fixed direction. UpdateOwnedRoundRobin only starts charges.
 * UpdateInRangePerFrame moves the rigidbody, ends charges and counts the cooldown down.
 * OnCollisionEnter deals damage once per charge, or aborts the charge on hitting a body without a
 * rigidbody. Both callbacks are registered with EnemyUpdateController while the object is enabled.
 */
using UnityEngine;

public class BullEnemy : MonoBehaviour
{
    enum eState
    {
        IDLE,
        CHARGING
    }

    enum eAnimState
    {
        IDLE,
        CHARGING
    } 

    public float m_attackSpeed = 10.0f;
    public float m_overshoot = 10.0f;
    public float m_damagePerHit = 1.0f;

    public float m_timeBetweenCharges = 3.0f;

    Vector3 m_targetPosition = Vector3.zero;
    Vector3 m_targetDirection = Vector3.forward;

    eState m_state = eState.IDLE;

    EnemySight m_sight;
    DeathBehaviour m_deathBehaviour;

    CanBeAttackedByEnemy m_objectToAttack = null;
    float m_timeForNextCharge = 0.0f;
    bool m_hitEnemyOnThisCharge = false;
	float m_timeCharging = 0.0f;

    public Rigidbody m_rigidBody = null;

    public string[] m_deathAnimations = { "die forward", "die backwards" };

    public string m_idle1 = "Idle 1 (no gun)";
    public string m_idle2 = "Idle 2 (no gun)";
    public string m_run = "Run (no gun)";

    Animation m_animation        = null;
    eAnimState m_animState = eAnimState.IDLE;
    
    void Awake()
    {
        m_sight = gameObject.GetComponentInChildren<EnemySight>();
        m_rigidBody = rigidbody;

        m_animation    = gameObject.GetComponentInChildren<Animation>();
        // SwitchAnimation returns early when asked for the current state, so the state is set to
        // CHARGING first to force the initial idle crossfade.
        m_animState = eAnimState.CHARGING;
        SwitchAnimation( eAnimState.IDLE );

        // Death animation handling lives on the animated child, where DeathBehaviour gets the
        // Animation and the owning object.
        m_deathBehaviour = m_animation.gameObject.AddComponent<DeathBehaviour>();
        m_deathBehaviour.m_animatedChild    = m_animation;
        m_deathBehaviour.m_owner            = gameObject;
        m_deathBehaviour.m_animationName    = "Die backwards";

    }

    void OnEnable()
    {
        EnemyUpdateController.Instance().AddOwnedRoundRobinCallback( gameObject, UpdateOwnedRoundRobin );
        EnemyUpdateController.Instance().AddUpdateInRangeCallback( gameObject, UpdateInRangePerFrame );
    }

    void OnDisable()
    {
        if ( EnemyUpdateController.Instance() != null )
        {
            EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback( gameObject, UpdateOwnedRoundRobin );
            EnemyUpdateController.Instance().RemoveUpdateInRangeCallback( gameObject, UpdateInRangePerFrame );
        }
    }

    void OnKilled(bool causedByPlayer)
    {
        m_state = eState.IDLE;
        m_objectToAttack = null;

        gameObject.active = false;

        // Random.Range with int bounds excludes the upper bound, so any entry of m_deathAnimations
        // can be chosen.
        m_deathBehaviour.m_animationName = m_deathAnimations[Random.Range(0, m_deathAnimations.Length)];
        m_deathBehaviour.StartDeathSequence();


        EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback( gameObject, UpdateOwnedRoundRobin );
        EnemyUpdateController.Instance().RemoveUpdateInRangeCallback( gameObject, UpdateInRangePerFrame );
    }

    void ApplyDifficultyScale( float scale )
    {
		// Hardcore bonuses and difficulty curves are both multipliers, so their order does not
		// change the result.
		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			m_attackSpeed *= 1.1f;
			m_damagePerHit *= 1.1f;
			m_timeBetweenCharges *= 0.9f;
		}
		
        m_attackSpeed *= DifficultySettings.Instance().m_bullAttackSpeedFactor.Evaluate(scale);
        m_damagePerHit *= DifficultySettings.Instance().m_bullDamageFactor.Evaluate(scale);
        m_timeBetweenCharges *= DifficultySettings.Instance().m_bullTimeBetweenChargesFactor.Evaluate(scale);

        CanBeShotByPlayer shot = gameObject.GetComponent<CanBeShotByPlayer>();
        shot.m_damageScale *= DifficultySettings.Instance().m_bullPlayerBulletFactor.Evaluate(scale);
    }


    void UpdateOwnedRoundRobin()
    {
        // m_timeForNextCharge starts at 0 and must drop below zero, so the first charge needs at
        // least one in-range update to count it down.
        if ( m_state == eState.IDLE && m_timeForNextCharge < 0.0f )
        {
            CanBeAttackedByEnemy objectToAttack = m_sight.GetClosestAttackableInSight( m_objectToAttack != null );
            if ( objectToAttack != null )
            {
                m_state = eState.CHARGING;
				m_timeCharging = 0.0f;
                m_objectToAttack = objectToAttack;

                // The charge aims at where the target stands now, and the direction stays fixed
                // for the whole charge, so a moving target can leave the line.
                m_targetPosition = objectToAttack.transform.position;
                m_hitEnemyOnThisCharge = false;

                Vector3 toTarget = m_targetPosition - transform.position;
                m_targetDirection = toTarget.normalized;

                transform.rotation = Quaternion.LookRotation( m_targetDirection );

                SwitchAnimation( eAnimState.CHARGING );
                AudioManager.Instance().OnBullAttack();
            }
        }
    }
	
	void UpdateInRangePerFrame()
	{
		if (m_state == eState.IDLE)
        {
			// apply some damping if we're idle
			if ( !m_rigidBody.IsSleeping() )
			{
            	// While idle, each call removes 10% of the velocity as long as the body is awake.
            	m_rigidBody.velocity *= 0.9f;
			}
            m_timeForNextCharge -= Time.deltaTime;
        }
        else if (m_state == eState.CHARGING)
        {
            m_timeCharging += Time.deltaTime;
            Vector3 targetVelocity = m_targetDirection * m_attackSpeed;
            m_rigidBody.velocity = Vector3.Lerp( m_rigidBody.velocity, targetVelocity, 0.05f );
           
            // toTarget points from the target to the bull, so its dot product with the charge
            // direction is how far the bull has passed the target along the charge. With the
            // default overshoot of 10, the charge ends 10 units beyond the target, or after 4
            // seconds in any case.
            Vector3 toTarget = transform.position - m_objectToAttack.transform.position;
            if ( Vector3.Dot( m_targetDirection, toTarget ) > m_overshoot || m_timeCharging > 4.0f )
            {
                m_state = eState.IDLE;
                m_objectToAttack = null;
                m_timeForNextCharge = m_timeBetweenCharges;
            }
        }

        UpdateAnimation();
	}
	
    void OnCollisionEnter(Collision collision)
    {
        // Hitting a body with no rigidbody, such as static geometry, ends the charge with a fixed
        // 2 second cooldown instead of m_timeBetweenCharges.
        if ( collision.rigidbody == null )
        {
            m_state = eState.IDLE;
            m_timeForNextCharge = 2.0f;
        }
        else if (!m_hitEnemyOnThisCharge 
                  && m_state == eState.CHARGING
                  && m_objectToAttack != null
                  && collision.gameObject == m_objectToAttack.gameObject)
        {
            m_objectToAttack.Damage( gameObject, m_damagePerHit );
            // Damage is limited to one hit per charge, even if contacts with the target repeat.
            m_hitEnemyOnThisCharge = true;
        }
    }

    void SwitchAnimation( eAnimState animState )
    {    
        if (m_animState == animState )
        {
            return;
        }

        m_animState = animState;

        if ( m_animState == eAnimState.IDLE )
        {

            // randomly select an idle animation
            switch (Random.Range(0,2))
            {
                case 0 :
                {
                    m_animation.CrossFade( m_idle1 );
                    break;
                }

                case 1 :
                {

                    m_animation.CrossFade( m_idle2 );
                    break;
                }
            }
        }     
        else if ( m_animState == eAnimState.CHARGING )
        {
			m_animation.CrossFade( m_run );
        }

    }

    private void UpdateAnimation()
    {
        if ( m_animState == eAnimState.CHARGING )
        {
            // The run clip is left only once the charge has ended and speed has fallen below about
            // 0.71 (squared 0.5). Until then, run is crossfaded again on each call.
            if (m_state == eState.IDLE && m_rigidBody.velocity.sqrMagnitude < 0.5f )
            {
                m_animState = eAnimState.IDLE;

                // randomly select an idle animation
                switch (Random.Range(0,2))
                {
                    case 0 :
                    {
                        m_animation.CrossFade( m_idle1 );
                        break;
                    }

                    case 1 :
                    {
                        m_animation.CrossFade( m_idle2 );
                        break;
                    }
                }
            }
            else
            {
                m_animation.CrossFade( m_run );
            }
        }
    }

}
