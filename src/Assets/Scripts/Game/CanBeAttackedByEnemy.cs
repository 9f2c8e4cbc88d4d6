/*
 * Marks an object that enemies can damage and spot. Damage is scaled and passed to the required
 * Health component. EnemySight reports each sighting through OnSpotted, and each fresh spot
 * through OnNewSpot. OnKilled disables the component and OnRevived enables it again.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class CanBeAttackedByEnemy : MonoBehaviour
{
    private Health m_health;
    private float m_lastSeenTime = -1000.0f;
    private float m_closestSpottedDistanceSq = float.PositiveInfinity;
    private int m_numSpots = 0;
    public float m_damageScale = 1.0f;

    void Awake()
    {
        m_health = gameObject.GetComponent< Health >();
    }

	void OnKilled(bool killedByPlayer)
	{
        enabled = false;
	}

	void OnRevived()
	{
        enabled = true;
	}

    public void Damage( GameObject attacker, float damage )
    {
        m_health.Damage( attacker, damage * m_damageScale, false );
    }

    public bool IsSpotted()
    {
        return Time.time - m_lastSeenTime < 3.0f;
    }

    public bool IsSpotted( float timeThreshold )
    {
        return Time.time - m_lastSeenTime < timeThreshold;
    }

    public float GetClosestSpottedEnemyDistanceSq()
    {
        return m_closestSpottedDistanceSq;
    }

    public bool IsDead()
    {
        return m_health.IsDead() || !m_health.enabled;
    }

    public int GetNumSpots()
    {
        return m_numSpots;
    }

    /// <summary>
    /// Sightings less than 0.25 s apart count as one run, keeping the smallest distance. A longer
    /// gap restarts both the distance and the spot count. For example, sightings at 10.0 and 10.2
    /// keep the minimum, and one at 11.0 resets it.
    /// </summary>
    public void OnSpotted( float distanceSq )
    {
        if ( IsSpotted( 0.25f ) )
        {
            m_closestSpottedDistanceSq = Mathf.Min( m_closestSpottedDistanceSq, distanceSq );
        }
        else
        {
            m_closestSpottedDistanceSq = distanceSq;
            m_numSpots = 0;
        }

        m_lastSeenTime = Time.time;
    }

    public void OnNewSpot()
    {
        m_numSpots++;
    }

}
