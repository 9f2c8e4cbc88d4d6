using UnityEngine;

/// <summary>
/// The enemy which is soldier enemy.
/// This class is responsible for the logic of states and movement of the enemy.
/// This class is responsible to start the death sequence when the enemy is killed.
/// </summary>
public class SoldierEnemy : MonoBehaviour
{
    /// <summary>
    /// This is the states of the the enemy after attacking player
    /// </summary>
    enum eAttackState
    {
        GET_WITHIN_RANGE,
        STRAFE,
    }

    /// <summary>
    /// This the states that the enemy changes between
    /// </summary>
    enum eState
    {
        /// <summary>
        /// Entered at the start, or when an action is done.
        /// The enemy will keep patrolling waypoint until a player enters the 'eye-sight' area, or a preset action is preformed
        /// </summary>
        PATROLLING,
        /// <summary>
        /// Entered when a player enters the 'eye-sight' area, and there is a clear path between the enemy and the player
        /// </summary>
        ATTACKING,
        /// <summary>
        /// Entered when the is no clear path between the enemy and the player, but the enemy saw a player
        /// </summary>
        ENEMY_OUT_OF_SIGHT,
        /// <summary>
        /// Entered after a preset action is done, and the enemy will patrol to that point on the map until the end
        /// </summary>
        GET_TO_POINT,
    }

    private eState m_state = eState.PATROLLING;
    private eAttackState m_attackState = eAttackState.GET_WITHIN_RANGE;

    // Attack range for this instance of the enemy
    private float m_attackRange = 0f;

    private EnemySight m_sight = null;
    public AIWayPointTracker m_wayPointTracker = null;
    private CanBeAttackedByEnemy m_objectToAttack = null;

    public float m_attackSpeed = 10f;
    public float m_walkSpeed = 10f;
    
    public Rigidbody		m_rigidBody			= null;
    public Animation		m_animatedChild		= null;

    private Vector3 m_targetPosition = Vector3.zero;
    private Vector3 m_lastSeenPosition = Vector3.zero;

    private float m_timeStartedAttackingCurrentObject = -1000f;

    private Vector3 m_getToPointPosition = Vector3.zero;

    // Run cycle reference
    AnimationState	m_runState			= null;
    AnimationState	m_strafeLeftState	= null;
    AnimationState	m_strafeRightState	= null;

    private DeathBehaviour m_deathBehaviour = null; // Death behaviour
    
    public float	m_runSpeedFactor	= 3f;
    public float	m_strafeSpeedFactor	= 3f;
    
    // Death animations, selected randomly
    public string[] m_deathAnimations = new string[] { "die forward", "die backwards" };

    public string m_standingFireAnimation	= "Standing firing 1";
    public string m_runGunUpAnimation		= "Run (gun up)";
    public string m_strafeLeftAnimation	= "Strafe left (gun up)";
    public string m_strafeRightAnimation	= "Strafe right (gun up)";
    
    public string m_walkAnimation			= "Walk (gun down)";
    public string m_runAnimation			= "Run (gun up)";
    
	private void Awake()
	{
        SetComponentReferences();
        SetupDeathBehaviour();
    }

    private void SetComponentReferences()
    {
        // Collect refernces on self
        m_sight = gameObject.GetComponentInChildren<EnemySight>();
        m_wayPointTracker = gameObject.GetComponent<AIWayPointTracker>();

        // Get rigidbody
        m_rigidBody = rigidbody;

        // These lookups need m_animatedChild set in the inspector before Awake and names that
        // match its clips; a missing name gives a null state.
        m_runState = m_animatedChild[m_runGunUpAnimation];
        m_strafeLeftState = m_animatedChild[m_strafeLeftAnimation];
        m_strafeRightState = m_animatedChild[m_strafeRightAnimation];
    }

    private void SetupDeathBehaviour()
    {
        // Added to the animated child rather than this object. The first death animation is only a
        // default; OnKilled replaces it with a random pick.
        m_deathBehaviour = m_animatedChild.gameObject.AddComponent<DeathBehaviour>();
        m_deathBehaviour.m_animatedChild = m_animatedChild;
        m_deathBehaviour.m_owner = gameObject;
        m_deathBehaviour.m_animationName = m_deathAnimations[0];
    }

    private void Start()
    {
        // Start runs after every Awake, so the tracker found in SetComponentReferences is
        // available.
        m_targetPosition = m_wayPointTracker.GetPositionOnLink();
    }
	
	private void OnEnable()
	{
        // Registration follows the enabled state; OnDisable removes both callbacks again.
        EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
        EnemyUpdateController.Instance().AddUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
    }

    private void OnDisable()
    {
        EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject,  UpdateOwnedRoundRobin);
        EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
    }

    private void ApplyDifficultyScale(float scale)
    {
        var gun = gameObject.GetComponentInChildren<AIAutomaticGun>();
        if (gun != null)
        {
            // The factors multiply the current values, so calling this more than once compounds
            // them.
            gun.m_damage *= DifficultySettings.Instance().m_soldierDamageFactor.Evaluate(scale);
            gun.m_recoilTime *= DifficultySettings.Instance().m_soldierRecoilFactor.Evaluate(scale);
        }

        CanBeShotByPlayer shootReceiver = gameObject.GetComponent<CanBeShotByPlayer>();

        shootReceiver.m_damageScale *= DifficultySettings.Instance().m_soldierPlayerBulletFactor.Evaluate(scale);
    }

    /// <summary>
    /// Called when the owner is killed on the server and on all clients 
    /// </summary>
    /// <param name="causedByPlayer"></param>
    void OnKilled(bool causedByPlayer)
    {
        // Resets state and target so that, if the object is enabled again, it starts patrolling
        // without a target.
        m_state = eState.PATROLLING;
        m_objectToAttack = null;

        // Disable gameobject and start death sequence
        gameObject.active = false;

        // Random.Range with ints excludes the maximum, giving 0..Length-1; m_deathAnimations must
        // not be empty, here or in SetupDeathBehaviour.
        int index = Random.Range(0, m_deathAnimations.Length); // pick a random animation
        m_deathBehaviour.m_animationName = m_deathAnimations[index];
        m_deathBehaviour.StartDeathSequence();

        EnemyUpdateController.Instance().RemoveOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);
        EnemyUpdateController.Instance().RemoveUpdateInRangeCallback(gameObject, UpdateInRangePerFrame);
    }

    /// <summary>
    /// Called by spawner to set the attack range of the enemy to a preset value
    /// </summary>
    /// <param name="range"></param>
    public void SetAttackRange(float range)
    {
        m_attackRange = range;
    }

    /// <summary>
    /// Called by area script to make the enemy get to a specific point
    /// </summary>
    /// <param name="point"></param>
    public void GetToPoint(Vector3 point)
    {
        m_state = eState.GET_TO_POINT;
        m_getToPointPosition = point;
    }

    /// <summary>
    /// Called by area script to make the enemy patrol endless
    /// </summary>
    public void ForcePatrole()
    {
        m_state = eState.PATROLLING;
        m_objectToAttack = null;
    }

    /// <summary>
    /// Called when a player is seen by other enemy
    /// </summary>
    /// <param name="point"></param>
    public void LookForEnemy(Vector3 point)
    {
        m_state = eState.ENEMY_OUT_OF_SIGHT;
        m_lastSeenPosition = point;
    }

    /// <summary>
    /// Returns true if the enemy is currently attacking
    /// </summary>
    /// <returns></returns>
    public bool IsAttacking()
    {
        return m_state == eState.ATTACKING;
    }

    /// <summary>
    /// Returns the object that has been marked as object to be attacked
    /// </summary>
    /// <returns></returns>
    public CanBeAttackedByEnemy GetObjectToAttack()
    {
        return m_objectToAttack;
    }

    private void UpdateOwnedRoundRobin()
    {
        var closestAttackbleInSight = m_sight.GetClosestAttackableInSight(m_objectToAttack != null);

        // Entering ATTACKING makes the check below false, so the search path is refreshed only
        // while still searching.
        if (m_state == eState.PATROLLING || m_state == eState.ENEMY_OUT_OF_SIGHT)
        {
            if (closestAttackbleInSight != null)
            {
                m_timeStartedAttackingCurrentObject = Time.time;
                m_state			= eState.ATTACKING;
                m_attackState	= eAttackState.GET_WITHIN_RANGE;
                m_objectToAttack = closestAttackbleInSight;

                AudioManager.Instance().OnSoldierAttack();
            }

            // Patrol to the destined point
            if (m_state == eState.ENEMY_OUT_OF_SIGHT) 
            {
                m_wayPointTracker.UpdatePathToDestination(m_lastSeenPosition, 10f);
            }
        }
        else if (m_state == eState.ATTACKING)
        {
            // Drops the target when it is deactivated, its component is disabled, or nothing is in
            // sight, and heads for where it was last seen.
            if (!m_objectToAttack.gameObject.active || !m_objectToAttack.enabled || closestAttackbleInSight == null)
            {
                m_objectToAttack = null;
                m_state = eState.ENEMY_OUT_OF_SIGHT;
                m_wayPointTracker.StartPathToDestination(m_lastSeenPosition);
            }

            // A different target is taken only after 5 seconds on the current one, which keeps two
            // close targets from swapping every tick.
            if (closestAttackbleInSight != null && closestAttackbleInSight != m_objectToAttack && Time.time - m_timeStartedAttackingCurrentObject > 5f)
            {
                m_timeStartedAttackingCurrentObject = Time.time;
                
                m_objectToAttack = closestAttackbleInSight;
                m_wayPointTracker.StartPathToDestination(m_objectToAttack.transform.position);
            }
        }
        else 
        {
            // In GET_TO_POINT the target is tracked only for facing; the state is never changed
            // here.
            m_objectToAttack = closestAttackbleInSight;
        }
    }

    private void UpdateInRangePerFrame()
    {
        switch (m_state)
        {
            case eState.PATROLLING:
                {
                    // if we approached the current target, find a new one
                    Vector3 toTargetPosition = m_targetPosition - transform.position;

                    // Squared distances: within 1 unit the next point on the link is picked.
                    if (toTargetPosition.sqrMagnitude < 1f)
                    {
                        m_wayPointTracker.MoveAlongLinkChangeRandom(
                            m_walkSpeed * 5f * Time.deltaTime);

                        m_targetPosition = m_wayPointTracker.GetPositionOnLink();
                    }

                    // 0.1 squared is about 0.32 units; below that the rotation is skipped, which
                    // keeps LookRotation off a near-zero vector.
                    if (toTargetPosition.sqrMagnitude > 0.1f)
                    {
                        transform.rotation = Quaternion.LookRotation(toTargetPosition);
                    }
                    Move(m_walkSpeed);
                }
                break;
            case eState.ATTACKING:
                {
                    // Relies on m_objectToAttack being non-null in this state; the round-robin
                    // update sets it on entry and clears it only while leaving. Storing the
                    // position each frame lets the search start from the latest spot.
                    m_lastSeenPosition = m_objectToAttack.transform.position;

                    Vector3 toLastSeenPosition = m_lastSeenPosition - transform.position;
                    
                    switch (m_attackState)
                    {
                        case eAttackState.GET_WITHIN_RANGE:
                            {
                                // Closes to 5 units inside the set range, e.g. a range of 20 keeps
                                // the path updating until within 15. m_attackRange stays 0 until
                                // SetAttackRange is called.
                                float attackRange = m_attackRange - 5f;

                                if (toLastSeenPosition.sqrMagnitude > (attackRange) * (attackRange))
                                {
                                    // toLastSeenPosition is not normalized, so this product grows
                                    // with distance to the target; Abs counts travel either way
                                    // along the link.
                                    float directionDotToLastSeenPosition = Mathf.Abs(Vector3.Dot(m_wayPointTracker.GetDirection(), toLastSeenPosition));

                                    if (directionDotToLastSeenPosition > 2f)
                                    {
                                        // if we approached the current target, find a new one
                                        Vector3 toTargetPosition = m_targetPosition - transform.position;

                                        if (toTargetPosition.sqrMagnitude < 1f)
                                        {
                                            m_wayPointTracker.MoveTowardsPoint(
                                                            m_lastSeenPosition,
                                                            m_attackSpeed * Time.deltaTime);

                                            m_targetPosition = m_wayPointTracker.GetPositionOnLink();
                                        }
                                    }
                                }

                                transform.rotation = Quaternion.LookRotation(toLastSeenPosition);
                                Move(m_attackSpeed);
                            }
                            break;
                    }
                }
                break;
            case eState.ENEMY_OUT_OF_SIGHT:
                {
                    // if we reached the last seen position, go back to patroling
                    Vector3 toLastSeenPosition = m_lastSeenPosition - transform.position;

                    // Within 1 unit of the last seen position the search ends and patrolling
                    // resumes.
                    if (toLastSeenPosition.sqrMagnitude < 1f)
                    {
                        m_state = eState.PATROLLING;
                        m_objectToAttack = null;
                    }
                    else
                    {
                        // if we approached the current target, find a new one
                        Vector3 toTargetPosition = m_targetPosition - transform.position;

                        if (toTargetPosition.sqrMagnitude < 1f)
                        {
                            m_wayPointTracker.MoveTowardsPoint(
                                                        m_lastSeenPosition,
                                                        m_attackSpeed * Time.deltaTime);
                            m_targetPosition = m_wayPointTracker.GetPositionOnLink();
                        }
                    }
                    Vector3 direction = m_targetPosition - transform.position;
                    if (direction.sqrMagnitude > 0.1f)
                    {
                        transform.rotation = Quaternion.LookRotation(m_targetPosition - transform.position);
                    }
                    Move(m_attackSpeed);
                }
                break;
            case eState.GET_TO_POINT:
                {
                    // if we approached the current target, find a new one
                    Vector3 toTargetPosition = m_targetPosition - transform.position;

                    if (toTargetPosition.sqrMagnitude < 1f)
                    {
                        m_wayPointTracker.MoveTowardsPoint(
                                                    m_getToPointPosition,
                                                    m_attackSpeed * Time.deltaTime);

                        m_targetPosition = m_wayPointTracker.GetPositionOnLink();
                    }

                    Vector3 direction;
                    // While heading to the point, the body faces a held target and otherwise the
                    // way it moves, so it can move sideways towards the point.
                    if (m_objectToAttack != null)
                    {
                        direction = m_objectToAttack.transform.position - transform.position;
                    }
                    else 
                    {
                        direction = m_targetPosition - transform.position;
                    }

                    if (direction.sqrMagnitude > 0.1f)
                    {
                        transform.rotation = Quaternion.LookRotation(direction);
                    }

                    Move(m_attackSpeed);
                }
                break;
        }

        // Update animations
        UpdateAnimation();
    }

    private void Move(float maxSpeed)
    {
        Vector3 direction		= m_targetPosition - transform.position;
        Vector3 directionNorm	= direction.normalized;
        // Projecting the vector on its own unit direction gives its length, e.g. (3,0,4) gives 5;
        // a zero vector normalizes to zero and gives 0.
        float distance			= Vector3.Dot(directionNorm, direction);

        // If the velocity is pointing in the wrong direction, slow it down significantly
        if (Vector3.Dot(directionNorm, m_rigidBody.velocity) < 0f)
        {
            // A negative dot means moving away from the target; quartering the velocity lets the
            // blend below turn the body round quickly.
            m_rigidBody.velocity *= 0.25f;
        }

        // Decrease speed if not facing towards desired position
        float dotDir = (Vector3.Dot(directionNorm, transform.forward) + 1f) * 0.5f;
        // Maps facing from -1..1 to 0..1 and then to 0.2..1, so facing straight away still allows
        // 20% of maxSpeed and facing sideways allows 60%.
        dotDir = 0.2f + 0.8f * dotDir;

        // move at maximum speed
        float speed = Mathf.Min(distance / Time.deltaTime, maxSpeed * dotDir);

        // Capping speed at distance / deltaTime keeps one frame from overshooting the target: 0.1
        // units left at 0.02 s per frame caps speed at 5. Spin is cleared each frame so only this
        // method steers the body.
        m_rigidBody.angularVelocity = Vector3.zero;
        // Blends 20% of the way to the desired velocity per call, so direction and speed change
        // over several frames.
        m_rigidBody.velocity = Vector3.Lerp(m_rigidBody.velocity, directionNorm * speed, 0.2f);
    }

    //----------------------------------------------------------------
    // Update enemy animations
    private void UpdateAnimation()
    {
        if (m_state == eState.PATROLLING)
        {
            m_animatedChild.CrossFade(m_walkAnimation);
        }
        else // since isnt patrolling, all other states are running and attacking
        {
            // Blend run animations
            float speed = m_rigidBody.velocity.magnitude;

            // Ensure we are moving
            if (speed > 0.25f)
            {
                
                // Determine if we are strafing
                float velocityRightDot = Vector3.Dot(transform.right, m_rigidBody.velocity);

                if (velocityRightDot > 1.0f) // Right strafe!
                {
                    // Playback speed is sideways velocity divided by factor times x scale; e.g. 3
                    // units/s with factor 3 plays at 1.0 at scale 1 and 0.5 at scale 2. Beyond ±1
                    // sideways counts as strafing, otherwise running.
                    float adjustmentFactor = m_strafeSpeedFactor * transform.localScale.x;

                    m_animatedChild.CrossFade(m_strafeRightAnimation);
                    m_strafeRightState.speed = velocityRightDot / adjustmentFactor;
                }
                else if (velocityRightDot < -1.0f) // Left strafe!
                {
                    float adjustmentFactor = m_strafeSpeedFactor * transform.localScale.x;

                    m_animatedChild.CrossFade(m_strafeLeftAnimation);
                    m_strafeLeftState.speed = -velocityRightDot / adjustmentFactor;
                }
                else // Not strafing = running
                {
                    float adjustmentFactor = m_runSpeedFactor * transform.localScale.x;

                    m_animatedChild.CrossFade(m_runAnimation);							
                    // m_runState comes from m_runGunUpAnimation, so this speed reaches the clip
                    // played here only while both names match.
                    m_runState.speed = speed / adjustmentFactor;
                }
            }
            else // Slow enough = standing still
            {
                m_animatedChild.CrossFade(m_standingFireAnimation);
            }
        }
    }

    //----------------------------------------------------------------
    // Turn away from obstacles in the way, or force doors open when chasing the player
    private void OnCollisionStay(Collision collision)
    {
        if (m_state == eState.PATROLLING)
        {
            // if the collider is ahead, towards the target position, turn around

            Vector3 toCollider = collision.transform.position - transform.position;
            Vector3 toTargetPosition = m_targetPosition - transform.position;
            // A positive dot means the collider lies within 90 degrees of the way to the target,
            // so only obstacles ahead reverse the path.
            if (Vector3.Dot(toCollider, toTargetPosition) > 0)
            {
                m_wayPointTracker.SwapDirection();
                m_targetPosition = m_wayPointTracker.SetToClosestPoint(transform.position);
            }
        }
        else
        {
            bool isCollidingWithDoor = collision.gameObject.layer == LayerManager.m_doorLayer;

            if (isCollidingWithDoor)
            {
                // Doors are forced open only when chasing the local player; otherwise the enemy
                // turns back as when patrolling.
                if (m_objectToAttack == null || m_objectToAttack.gameObject != LocalPlayer.Instance().gameObject)
                {
                    Vector3 toCollider = collision.transform.position - transform.position;
                    Vector3 toTargetPosition = m_targetPosition - transform.position;

                    if (Vector3.Dot(toCollider, toTargetPosition) > 0)
                    {
                        m_wayPointTracker.SwapDirection();
                        m_targetPosition = m_wayPointTracker.SetToClosestPoint(transform.position);
                    }
                }
                else 
                {
                    // The door is looked up from the collider's parent, so the door collider must
                    // sit under an object with a SlidingDoor among its children.
                    SlidingDoor door = collision.transform.parent.GetComponentInChildren<SlidingDoor>() as SlidingDoor;
                    door.ForceOpen();
                }
            }
        }
    }

    //----------------------------------------------------------------
    // Draw debug lines
    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(m_wayPointTracker.GetLinkStartPosition(), m_wayPointTracker.GetLinkEndPosition());

        // Draw the line to the current target in red
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position + Vector3.up * 0.2f, m_targetPosition + Vector3.up * 0.2f);
    }
}
