/*
 * Registers with EnemyUpdateController while enabled and unregisters when disabled. Stores its
 * start position as the spawn point and triggers a child EnemyFlash no more than once every 3 s.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public UpdateInRangePerFrameCallback m_inRangeCallback;
    public UpdateOwnedRoundRobinCallback m_roundRobinCallback;

	public bool m_allowRespawning = true;

    public float m_dangerLevel = 0.1f;

    float m_timeLastFlashed = -1000.0f;

    Vector3 m_spawnPoint = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
        m_spawnPoint = transform.position;
	}

    void OnEnable()
    {
        EnemyUpdateController.Instance().AddEnemy( this );
    }

    void OnDisable()
    {
        EnemyUpdateController.Instance().RemoveEnemy( this );
    }

    /// <summary>
    /// The -1000 start value makes this true until the first successful Flash.
    /// </summary>
    public bool NeedsToFlash()
    {
        return Time.time - m_timeLastFlashed > 3.0f;
    }

    public Vector3 GetSpawnPoint()
    {
        return m_spawnPoint;
    }

    public void Flash()
    {
        EnemyFlash flash = GetComponentInChildren< EnemyFlash >();
        if ( flash )
        {
            m_timeLastFlashed = Time.time;
            flash.Play();
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere( m_spawnPoint, 1.0f );
    }
	
}
