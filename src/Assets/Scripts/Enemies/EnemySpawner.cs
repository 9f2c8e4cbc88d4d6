/*
 * Spawns enemies through the scene's EnemySpawnPool at this spawner's position, facing the
 * direction last given to SetDirection. Spawn relies on Start having found the pool first.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySpawner : MonoBehaviour
{
    private EnemySpawnPool m_pool = null;
    
    private Vector3 m_direction = Vector3.forward;
    private Quaternion m_directionQuat = Quaternion.identity;

    void	Start()
	{
		// Scene-wide search run once, so every later Spawn reuses the same pool.
		m_pool = GameObject.FindObjectOfType(typeof( EnemySpawnPool )) as EnemySpawnPool;
	}

    public GameObject Spawn(List<Vector3> path)
    {
		return m_pool.CreateEnemy(transform.position, m_directionQuat, path);
    }

    public void SetDirection(Vector3 direction)
    {
        m_direction = direction;
        // Cached here so each Spawn passes a ready rotation, and it stays identity until this is
        // called.
        m_directionQuat = Quaternion.LookRotation(direction);
    }

    public Vector3 GetDirection() { return m_direction; }
}
