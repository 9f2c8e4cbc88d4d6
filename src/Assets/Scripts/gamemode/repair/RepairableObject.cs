// A broken weapons installation of the repair mode. The engineer repairs it bit by bit (0 to 1); while the repair goes on,
// enemies come at it from its spawners (the enemy spawn rooms next to it), one spawner after another.
using UnityEngine;
using System.Collections.Generic;

public class RepairableObject : MonoBehaviour
{
	public float	m_timeBetweenSpawns		= 3.0f;
	public float	m_spawnStartDistance	= 2.0f;

	private List<EnemySpawner>	m_spawners = new List<EnemySpawner>(4);
	private List<Vector3>		m_spawnPath = new List<Vector3>(2);
	private float				m_repairAmount = 0.0f;
	private float				m_lastRepairTime = -1000.0f;
	private float				m_lastSpawnTime = -1000.0f;
	private int					m_nextSpawner = 0;

	// The spawner sends its enemies in the given direction (into this object's room).
	public void AddSpawner( EnemySpawner spawner, Vector3 direction )
	{
		if ( spawner == null || m_spawners.Contains( spawner ) )
		{
			return;
		}
		spawner.SetDirection( direction );
		m_spawners.Add( spawner );
	}

	public int GetNumSpawners()
	{
		return m_spawners.Count;
	}

	public void Repair( float amount )
	{
		if ( IsRepaired() )
		{
			return;
		}
		m_repairAmount = Mathf.Min( m_repairAmount + Mathf.Max( amount, 0.0f ), 1.0f );
		m_lastRepairTime = Time.time;
	}

	public bool IsRepaired()
	{
		return m_repairAmount >= 1.0f;
	}

	void Update()
	{
		bool beingRepaired = !IsRepaired() && Time.time - m_lastRepairTime < 0.5f;
		if ( !beingRepaired || m_spawners.Count == 0 || Time.time - m_lastSpawnTime < m_timeBetweenSpawns )
		{
			return;
		}

		EnemySpawner spawner = m_spawners[m_nextSpawner % m_spawners.Count];
		m_nextSpawner++;

		m_spawnPath.Clear();
		m_spawnPath.Add( spawner.transform.position + spawner.GetDirection() * m_spawnStartDistance );
		m_spawnPath.Add( transform.position );
		spawner.Spawn( m_spawnPath );

		m_lastSpawnTime = Time.time;
	}
}
