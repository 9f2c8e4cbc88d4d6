using UnityEngine;
using System.Collections.Generic;

class BlenderEnemyController : MonoBehaviour
{
	private List<BlenderEnemy> m_enemies; // Managed allocated.


	private static BlenderEnemyController g_instance = null;
	static public BlenderEnemyController Instance() { return g_instance; }
	
	void		Awake()
	{
		g_instance = this;
		
		// Find and cache all blenders in the scene.
		BlenderEnemy[] toFind = FindObjectsOfType(typeof(BlenderEnemy)) as BlenderEnemy[];
		m_enemies = new List<BlenderEnemy>(toFind);
		
		// Reparent just to keep clean, cull problems left in prev incarnation
		foreach(BlenderEnemy enemy in m_enemies)
		{
			enemy.transform.parent = transform;
		}
	}

	public void Remove(BlenderEnemy enemy)
	{
		m_enemies.Remove(enemy);
	}

	
};
