/*
 * Controls an escorted character that moves along paths or follows a transform and picks the
 * nearest visible enemy every frame. Once SetCanFight has been called, which EscortGun does, it
 * plays the firing animation and reports fighting states. Components are cached in Awake, a
 * DeathBehaviour is attached to the animated child in Start, and OnKilled hides the object and
 * plays a random death animation. Callers use GetDesiredState and SetState, and SetState turns the
 * chosen state into steering commands.
 */
using UnityEngine;
using System.Collections.Generic;


public class Escortee : MonoBehaviour
{
    /// <summary>
    /// IDLE is the default value of m_state and is handled by the last branch of SetState.
    /// </summary>
    public enum eState
    {
        IDLE,
        MOVING_ON,
        FIGHTING_WALKING,
        FIGHTING_STILL,
    }


	private eState m_state;
    private Vector3 m_targetPosition;
    private CharacterSteering m_steering;
    private CharacterAnimator m_animation;
    private CharacterFollowObject m_followObjectComponent;
    private CanBeAttackedByEnemy m_canBeAttackedComponent;
    
    private bool m_canFight = false;
    
    private DeathBehaviour m_deathBehaviour;
    private string[] m_deathAnimations = {"Die forward","Die backwards"};
	
    
    Ray g_ray = new Ray();
    private GameObject m_enemyToAttack = null;
   

	void Awake()
	{
    	m_steering = gameObject.GetComponent<CharacterSteering>();
    	m_animation = gameObject.GetComponent<CharacterAnimator>();
    	m_followObjectComponent = gameObject.GetComponent<CharacterFollowObject>();
    	m_canBeAttackedComponent = gameObject.GetComponent<CanBeAttackedByEnemy>();

    	// Keeps the follower 2.5 units away from whatever it follows.
    	m_followObjectComponent.m_followObjectDistance = 2.5f;
	}
	
	void Start ()
    {
    	m_deathBehaviour = m_animation.m_animatedChild.gameObject.AddComponent<DeathBehaviour>();
    	m_deathBehaviour.m_animatedChild = m_animation.m_animatedChild;
    	m_deathBehaviour.m_owner = gameObject;
    	m_deathBehaviour.m_animationName = m_deathAnimations[0];

      	// Damage taken shrinks as progression rises, down to 0.65 times at full progression.
      	m_canBeAttackedComponent.m_damageScale *= Mathf.Lerp(1.0f,0.65f,InGameProgressionData.Instance().GetNormalisedProgressionLevel());
	}
	
    void OnKilled(bool causedByPlayer)
    {
        gameObject.active = false;

        // Picks one of the two death animations at random.
        m_deathBehaviour.m_animationName = m_deathAnimations[Random.Range(0,m_deathAnimations.Length)];
        m_deathBehaviour.StartDeathSequence();
    }
    
    public void SetCanFight()
    {
        m_canFight = true;
    }
    
    /// <summary>
    /// Both Lead overloads stop following and replace the steering path before running.
    /// </summary>
    public void Lead(List<Vector3> path)
    {
        m_state = eState.MOVING_ON;
       	m_followObjectComponent.StopFollowing();

        m_steering.ClearPath();
        m_steering.AddWayPoints(path);
        m_steering.Run();
    }
    
    public void Lead(Vector3 target)
    {
        m_state = eState.MOVING_ON;
       	m_followObjectComponent.StopFollowing();

        m_steering.ClearPath();
        m_steering.SetTargetPosition(target);
        m_steering.Run();
    }


    public void Follow(Transform followTransform)
    {
       	m_followObjectComponent.FollowObject(followTransform);
    }
    
    public void OptimiseFollowPath()
    {
    	m_steering.OptimisePath(LayerManager.m_solidWorldLayers);
    }
    
    public eState GetDesiredState()
    {
        if(m_canFight && m_enemyToAttack != null && m_enemyToAttack.active == true)
        {
            float sqrDist = (m_enemyToAttack.transform.position - transform.position).sqrMagnitude;
            // Within 10 units it stands still to fight; farther away it fights while walking.
            if(sqrDist < 10.0f*10.0f)
            {
                return(eState.FIGHTING_STILL);
            }
            else
            {
                return(eState.FIGHTING_WALKING);
            }
        }
        else
        {
            return(eState.MOVING_ON);
        }
    }
    
    public void SetState(eState newState)
    {
        m_state = newState;
        
        if(m_state == eState.MOVING_ON)
        {
            m_steering.LookInVelocityDirection();
    	}
    	else if(m_state == eState.FIGHTING_STILL)
    	{
    	    if(m_enemyToAttack != null)
    	    {
                m_steering.LookAtPoint(m_enemyToAttack.transform.position);
            }
            // A short pause so the character stops while it shoots.
            m_steering.PauseMovement(0.25f);
    	}
    	else if(m_state == eState.FIGHTING_WALKING)
    	{
    	    if(m_enemyToAttack != null)
    	    {
                m_steering.LookAtPoint(m_enemyToAttack.transform.position);
            }
        }
        else
        {
            m_steering.PauseMovement(0.25f);
        }
    }
    
    /// <summary>
    /// Returns the nearest Enemy within 20 units with no solid world geometry on the straight line
    /// to it, or null when none qualifies; candidates no closer than the current best skip the
    /// raycast.
    /// </summary>
    public GameObject GetTarget()
    {
        Collider[] overlappingObjects = Physics.OverlapSphere(transform.position,20.0f,LayerManager.m_playerAttackableLayers);

        GameObject bestObject = null;
        float bestSqrDist = 20.0f * 20.0f;
        foreach(Collider c in overlappingObjects)
        {
            Enemy enemyComponent = c.GetComponent<Enemy>();
            if(enemyComponent == null)
            {
                continue;
            }
            
            Vector3 offset = c.transform.position - transform.position;
            float sqrDist = offset.sqrMagnitude;
            if(sqrDist < bestSqrDist)
            {
                g_ray.origin = transform.position;
                g_ray.direction = offset;
                
                RaycastHit hit;
                if(!Physics.Raycast(g_ray,out hit,offset.magnitude,LayerManager.m_solidWorldLayers))
                {
                    bestObject = c.gameObject;
                    bestSqrDist = sqrDist;
                }
            }

        }
        return(bestObject);
    }

    public GameObject GetObjectToAttack()
    {
        return(m_enemyToAttack);
    }
    
	public void Update()
	{
        // The target is recomputed every frame, so GetObjectToAttack gives EscortGun this frame's
        // choice.
        m_enemyToAttack = GetTarget();
        if(m_canFight == true && m_enemyToAttack && m_enemyToAttack.gameObject.active == true)
        {
            m_animation.OnFiredGun();
    	}
       		
		m_animation.UpdateAnimation();
	}
}
