/*
 * Runs a missile strike. Start builds one Missile per unit of ammo on a shared pool object and
 * fires the first at this object's position. Update then waits until the Drone comes close or
 * hovers over a custom point. After that it fires a missile every two seconds at the collider
 * GetBestMissileTarget scores highest, using the array from the top index down. The object
 * deactivates itself once ammo reaches zero.
 */
using UnityEngine;
									
internal class MissileDrone : MonoBehaviour
{
    enum eState
    {
        WAITING_FOR_DRONE,
        FIRING
    }

    public int m_ammo = 5;
    public float m_damage = 0.5f;
    public float m_explosionRadius = 5f;
    public int m_explosionIndex = 0;
    public  AudioClip m_trailClip;
    public  GameObject[] m_explosionPrefabs;

    private Drone m_drone;
    private eState m_state;
    private Missile[] m_missiles;
    private float m_recoil = 0f;
    private Vector3 m_lastFirePosition = Vector3.zero;

    void Awake()
    {
        m_drone = Drone.Instance();
    }

    void Start()
    {
	    GameObject pool = new GameObject("MissilePool");
	    m_missiles = new Missile[m_ammo];
        for (int i = 0; i < m_ammo; ++i)
        {
	        // Each Missile added to the one pool object makes its own trail and AudioSource, and
	        // all use the first explosion prefab.
	        m_missiles[i] = pool.AddComponent<Missile>();
	        m_missiles[i].SetExplosion(m_explosionPrefabs[0], m_trailClip, m_explosionRadius, m_damage);
        }

        // With a starting ammo of 1, this shot uses it all and the object deactivates at once.
        m_ammo--;
	    m_missiles[m_ammo].FireMissile(transform.position);    
        m_recoil = 1.5f;
        m_lastFirePosition = transform.position;

        if (m_ammo == 0)
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    void Update()
    {
        if (m_state == eState.WAITING_FOR_DRONE)
        {
            // The drone's position with y zeroed is compared to this object's full position;
            // within 10 units counts as arrived.
            Vector3 delta = m_drone.transform.position;
            delta.y = 0f;

            if ((delta - transform.position).sqrMagnitude < 100f || m_drone.IsHoveringOverCustonPoint())
            {
                m_state = eState.FIRING;
            }
        }
        else if (m_state == eState.FIRING)
        {
            m_recoil -= Time.deltaTime;

            if (m_recoil < 0f)
            {
                // A missile slot is used on each tick even when no target is in range.
                m_ammo--;

                // Choose best location
                Transform target = GetBestMissileTarget();

                if( target != null )
                {
                    m_missiles[m_ammo].FireMissile(target.position);
                    m_lastFirePosition = target.position;
                }

                m_recoil = 2f;
            }

            if (m_ammo == 0)
            {
                gameObject.SetActiveRecursively(false);
            }
        }
    }

    /// <summary>
    /// Scores each collider within 25 units. Every collider, itself included, adds 2 if within half
    /// the explosion radius or 1 if within the full radius. Being within about 3.9 units of this
    /// object adds 2 more, and the first highest score wins. With radius 5, a candidate 2 units
    /// from one collider and 4 from another scores 2 + 2 + 1 = 5.
    /// </summary>
    Transform GetBestMissileTarget()
    {
        // Find attackable objects in area
        Collider[] colliders = Physics.OverlapSphere(transform.position, 25f, LayerManager.m_missileDroneAttackableLayers);
        
        if( colliders.Length == 0 )
        {
            return null;
        }

        int bestTarget = -1;
        int bestValue = -1;
        float innerExplosionRadiusSqr = m_explosionRadius * m_explosionRadius; // Hits
        float outerExplosionRadiusSqr = m_explosionRadius * 0.5f;
        outerExplosionRadiusSqr *= outerExplosionRadiusSqr; // Kills

        for( int i = 0; i < colliders.Length; ++i )
        {
            int candidateValue = 0;
            Vector3 candidatePos = colliders[i].transform.position;
            
            foreach( Collider otherCollider in colliders )
            {
                // How many would be hit?
                float sqrMagnitude = (candidatePos - otherCollider.transform.position).sqrMagnitude;
                
                if (sqrMagnitude < outerExplosionRadiusSqr)
                {
                    candidateValue += 2;
                }
                else if (sqrMagnitude < innerExplosionRadiusSqr)
                {
                    candidateValue += 1;
                }
            }

            // Bias towards targets close to the missile drone
            if( ((candidatePos - transform.position).sqrMagnitude) < 15f )
            {
                candidateValue += 2;
            }

            if (candidateValue > bestValue)
            {
                bestValue = candidateValue;
                bestTarget = i;
            }
        }

        // Each candidate scores at least 2 from itself, so bestTarget is always set once any
        // collider is found.
        return colliders[bestTarget].transform;
    }

    public bool IsFinished()
    {
        return (m_ammo == 0 || !gameObject.active);
    }

    public Vector3 GetLastFirePosition()
    {
        return m_lastFirePosition;
    }

    public int GetAmmo()
    {
        return m_ammo;
    }
}
