/*
 * Gives an enemy a view cone for picking targets. Start scales this object to the cone's width and
 * depth, sets the owner's layer, and picks a difficulty-based gap between new spots.
 * GetClosestAttackableInSight filters the colliders in an overlap sphere, penalises recently
 * spotted ones, and confirms a clear path with a sphere cast before recording the spot. A static
 * timestamp shared by all instances rate-limits new spots.
 */
using UnityEngine;

public class EnemySight : MonoBehaviour
{
    private CanBeAttackedByEnemy m_canBeAtackedByEnemy;
    private float m_minTimeBetweenSpots;

    public float m_distance = 100.0f;
    public float m_angle = 160.0f;

    public bool m_canDefect = true;

    /// <summary>
    /// Shared by every instance, so any enemy's new spot delays fresh spots for all of them.
    /// </summary>
    private static float g_newSpottedTime = -1000.0f;

    private static Ray g_ray = new Ray();
    private LayerMask m_attackLayer = -1;

    void Start()
    {
        m_canBeAtackedByEnemy = GameObjectUtils.FindComponentInParents( transform, typeof( CanBeAttackedByEnemy ) ) as CanBeAttackedByEnemy;
        m_canBeAtackedByEnemy.gameObject.layer = LayerManager.m_enemyLayerBit;

        m_attackLayer = LayerManager.m_enemyAttackableLayers;

        // The half-width is tan(half angle) times depth. With 160° and 100 that gives about
        // tan(80°)*100 ≈ 567.
        transform.localScale = new Vector3( Mathf.Tan( Mathf.Deg2Rad * m_angle * 0.5f )*m_distance, 1.0f, m_distance );

        // The gap runs from 0.2 to 0.9 s with difficulty, then gets ±20% jitter. For example, a
        // scale of 0.5 gives 0.55 s, drawn from 0.44 to 0.66 s.
        m_minTimeBetweenSpots = Mathf.Lerp( 0.2f, 0.9f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale );
        m_minTimeBetweenSpots = Random.Range( m_minTimeBetweenSpots * 0.8f, m_minTimeBetweenSpots * 1.2f );
    }

    void OnEnable()
    {
        // Re-enabling resets the target layers, including after DefectToPlayersSide changed them.
        m_attackLayer = LayerManager.m_enemyAttackableLayers;
    }

    public CanBeAttackedByEnemy GetClosestAttackableInSight( bool isAlreadyAttacking )
    {
        Collider[] attackables = Physics.OverlapSphere( transform.position, m_distance, m_attackLayer.value );

        CanBeAttackedByEnemy closestAttackable = null;
        float closestDistanceSq = float.PositiveInfinity;

        foreach( Collider attackable in attackables )
        {
            CanBeAttackedByEnemy attackableCbabe = attackable.GetComponent<CanBeAttackedByEnemy>();
            if ( attackableCbabe == null 
                 || attackableCbabe == m_canBeAtackedByEnemy 
                 || !attackableCbabe.gameObject.active
                 || !attackableCbabe.enabled 
                 || attackableCbabe.IsDead()
                 || (!isAlreadyAttacking && Time.time - g_newSpottedTime < m_minTimeBetweenSpots ) )
            {
                continue;
            }

            Vector3 direction = attackable.transform.position - transform.position;
            float distanceSq = direction.sqrMagnitude;
            if ( !isAlreadyAttacking && attackableCbabe.IsSpotted( 0.3f ) )
            {
                // Each recent spot inflates the distance by 20%, up to double, so 3 spots turn 100
                // into 160.
                distanceSq *= ( 1.0f + Mathf.Min( 0.2f*attackableCbabe.GetNumSpots(), 1.0f ));
            }

            if ( distanceSq < closestDistanceSq )
            {
                g_ray.origin = transform.position;
                g_ray.direction = direction;

                // Ray normalises its direction, so this gives the straight-line length: 5 for
                // (3,4,0).
                float distance = Vector3.Dot( g_ray.direction, direction );

                RaycastHit info;
                // Accepted when nothing blocks the path or the first hit is the candidate itself.
                if ( !Physics.SphereCast( g_ray, 0.25f, out info, distance, LayerManager.m_solidWorldLayers.value | m_attackLayer.value ) 
                      || info.collider == attackable )
                {
                    closestAttackable = attackableCbabe;
                    closestDistanceSq = distanceSq;
                    attackableCbabe.OnSpotted( distanceSq );

                    if ( !isAlreadyAttacking )
                    {
                        attackableCbabe.OnNewSpot();
                        g_newSpottedTime = Time.time;
                    }
                }
            }

        }

        return closestAttackable;
    }

    public bool IsPointInLineOfSight( Vector3 point )
    {
        Vector3 direction = point - transform.position;
        float distance = direction.sqrMagnitude;

        g_ray.origin = transform.position;
        g_ray.direction = direction;

        RaycastHit info;
        // The point is visible when no solid is hit within 50 units or the hit lies beyond the
        // point. Both distances are compared squared.
        return !Physics.Raycast( g_ray, out info, 50.0f, LayerManager.m_solidWorldLayers ) 
                || ( info.distance * info.distance ) > distance;
    }    

    public void DefectToPlayersSide()
    {
        if ( m_canDefect )
        {
            m_attackLayer = LayerManager.m_defectedAttackableLayers;
            m_canBeAtackedByEnemy.gameObject.layer = LayerManager.m_defectedEnemyLayerBit;
            GameObjectUtils.SendMessageToChildren( m_canBeAtackedByEnemy.transform, "OnDefectedToPlayersSide", true );
        }
    }
}
