/*
 * Holds a soldier near where it was placed. Awake records its start position and a fallback point
 * 10 units behind along its initial facing. Update picks a target, faces it and slides between
 * those two points depending on how far forward the target is. Targets are re-chosen when lost,
 * when inactive, or every 5 seconds, and with no target the soldier walks back to its start. Start
 * attaches a DeathBehaviour and scales incoming damage by mission difficulty, and OnKilled hides
 * the object and plays a random death animation.
 */
using UnityEngine;


public class ReinforcementSoldier : MonoBehaviour
{
    private Vector3 m_targetPosition;
    private CharacterSteering m_steering;
    private CharacterAnimator m_animation;
    private CanBeAttackedByEnemy m_canBeAttackedComponent;
    private DeathBehaviour m_deathBehaviour;
    private string[] m_deathAnimations = {"Die forward","Die backwards"};
	
    Ray g_ray = new Ray();
    private GameObject m_enemyToAttack = null;
    
	private Vector3 m_fallbackDirection = Vector3.zero;
    private Vector3 m_startPosition = Vector3.zero;
	private Vector3 m_fallBackPosition = Vector3.zero;
    
    private float m_changeTargetTimer = 5.0f;

	void Awake()
	{
    	m_steering = gameObject.GetComponent<CharacterSteering>();
    	m_animation = gameObject.GetComponent<CharacterAnimator>();
    	m_canBeAttackedComponent = gameObject.GetComponent<CanBeAttackedByEnemy>();
    	
    	m_fallbackDirection = transform.forward;
    	m_startPosition = transform.position;
    	m_fallBackPosition = m_startPosition - m_fallbackDirection * 10.0f;
	}
	
	void Start ()
    {
    	m_deathBehaviour = m_animation.m_animatedChild.gameObject.AddComponent<DeathBehaviour>();
    	m_deathBehaviour.m_animatedChild = m_animation.m_animatedChild;
    	m_deathBehaviour.m_owner = gameObject;
    	m_deathBehaviour.m_animationName = m_deathAnimations[0];

      	// Damage taken ranges from 0.75 times at difficulty 0 to 1.25 times at difficulty 1.
      	m_canBeAttackedComponent.m_damageScale *= Mathf.Lerp(0.75f,1.25f,CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
	}
	
    void OnKilled(bool causedByPlayer)
    {
        gameObject.active = false;

        m_deathBehaviour.m_animationName = m_deathAnimations[Random.Range(0,m_deathAnimations.Length)];
        m_deathBehaviour.StartDeathSequence();
    }

    public void OptimiseFollowPath()
    {
    	m_steering.OptimisePath(LayerManager.m_solidWorldLayers);
    }
    
    /// <summary>
    /// Scores each Enemy within 20 units that has a clear line as 400 minus squared distance minus
    /// its offset along the start facing, so nearer enemies, and those further back, win. An enemy
    /// 10 units straight ahead scores 400 − 100 − 10 = 290 and one 10 units behind scores 310; only
    /// scores above 0 can be chosen.
    /// </summary>
    public GameObject GetTarget()
    {
        // The 40-unit sphere is wider than the 20-unit limit applied below, and that limit
        // decides.
        Collider[] overlappingObjects = Physics.OverlapSphere(transform.position,40.0f,LayerManager.m_playerAttackableLayers);

        GameObject bestObject = null;
        float bestScore = 0.0f;
        foreach(Collider c in overlappingObjects)
        {
            Vector3 offset = c.transform.position - transform.position;
            float sqrDist = offset.sqrMagnitude;
            
            if(sqrDist < 20.0f * 20.0f)
            {
                Enemy enemyComponent = c.GetComponent<Enemy>();
                if(enemyComponent == null)
                {
                    continue;
                }
                
                g_ray.origin = transform.position;
                g_ray.direction = offset;
                
                float score = 400.0f - sqrDist - Vector3.Dot(m_fallbackDirection,offset);
                RaycastHit hit;
                if(score > bestScore && !Physics.Raycast(g_ray,out hit,offset.magnitude,LayerManager.m_solidWorldLayers))
                {
                    bestObject = c.gameObject;
                    bestScore = score;
                }
            }

        }
        return(bestObject);
    }

    public GameObject GetObjectToAttack()
    {
        return(m_enemyToAttack);
    }
    
	void Update()
	{
	    m_changeTargetTimer -= Time.deltaTime;
	    if(m_enemyToAttack == null || m_enemyToAttack.active == false || m_changeTargetTimer < 0.0f)
	    {
            m_enemyToAttack = GetTarget();
            m_changeTargetTimer = 5.0f;
        }
        
        if(m_enemyToAttack != null)
        {
            m_animation.OnFiredGun();
            
            m_steering.LookAtPoint(m_enemyToAttack.transform.position);
            
            // Projects the target onto the start facing, measured from the fallback point; percent
            // 0 means the fallback point and 1 the start, and Lerp clamps values outside that
            // range. A target at the start position gives a = 10 and percent 0.5, so the soldier
            // stands 5 units behind its start.
            float a = Vector3.Dot(m_enemyToAttack.transform.position - m_fallBackPosition,m_fallbackDirection);
            float percent = a / 20.0f;

            Vector3 finalPos = Vector3.Lerp(m_fallBackPosition,m_startPosition,percent);
            Vector3 currentTarget = m_steering.GetTargetPosition();
            
            float length = (finalPos - currentTarget).sqrMagnitude;
            // The move is only re-issued when the goal shifts by more than 2 units, so a small
            // change does not start a new run order every frame.
            if(length > 2.0f*2.0f)
            {
                m_steering.SetTargetPosition(finalPos);
                m_steering.Run();
            }
        }
        else
        {
            Vector3 targetPos = m_steering.GetTargetPosition();
            float length = (m_startPosition - targetPos).sqrMagnitude;
            // Compared squared, so the goal resets when it is more than about 1.41 units from the
            // start.
            if(length > 2.0f)
            {
                m_steering.SetTargetPosition(m_startPosition);
            }
            m_steering.LookInVelocityDirection();
            m_steering.Walk();
        }
        
		m_animation.UpdateAnimation();
	}
}
