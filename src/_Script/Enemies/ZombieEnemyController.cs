/*
 * Keeps a list of every ZombieEnemy in the scene when this object wakes, reachable through a
 * static instance. Callers read it by index and count, and Remove takes enemies out of the list.
 */
using System.Collections.Generic;
using UnityEngine;

class ZombieEnemyController : MonoBehaviour 
{
	private List<ZombieEnemy> m_enemies;

	static private ZombieEnemyController g_instance = null;
	
	static public ZombieEnemyController Instance()
	{
		return g_instance;
	}
	
	void Awake() 
	{
		// The static instance is null until Awake runs, and it holds whichever controller woke
		// last.
		g_instance = this;
		ZombieEnemy[] zombieArray = FindObjectsOfType(typeof(ZombieEnemy)) as ZombieEnemy[];
		m_enemies = new List<ZombieEnemy>(zombieArray);
		
		// re-parent them to preserve correct initial transforms
		foreach (ZombieEnemy zombie in m_enemies)
		{
			// Parenting each zombie to this controller keeps its initial transform, as the comment
			// above says.
			zombie.transform.parent = transform;
		}
	}
	
	public void Remove(ZombieEnemy enemy)
	{
		// Removing an enemy shifts later entries down one place, so an index from GetZombie is
		// only valid until the next Remove.
		m_enemies.Remove(enemy);
	}

	public ZombieEnemy GetZombie(int i)
	{
		return m_enemies[i];
	}

	public int GetNumZombies()
	{
		return m_enemies.Count;
	}
};
