/*
 * Pools enemy GameObjects registered through AddEnemy and deactivates them all in Start.
 * CreateEnemy reuses the first inactive one: it places the enemy, clears its physics motion, sends
 * OnSpawn with the path and sets health to 1. Randomise reorders the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnemySpawnPool : MonoBehaviour
{

    private List< GameObject > m_enemies = new List<GameObject>( 64 );

    void Start()
    {
        foreach( GameObject enemy in m_enemies )
        {
            enemy.SetActiveRecursively( false );
        }
    }

    public void Randomise()
    {
        for (int i = 0; i < m_enemies.Count; i++)
        {
            int newIndex = UnityEngine.Random.Range(0, m_enemies.Count);
            GameObject temp = m_enemies[i];
            m_enemies.RemoveAt(i);
            m_enemies.Insert(newIndex, temp);
        }
    }

    public void AddEnemy( GameObject enemy )
    {
        m_enemies.Add( enemy );
    }

    public GameObject CreateEnemy( Vector3 position, Quaternion rotation, List< Vector3 > path )
    {
        foreach( GameObject enemy in m_enemies )
        {
			if ( !enemy.active )
			{
                enemy.SetActiveRecursively( true );               
			    enemy.transform.position = position;
			    enemy.transform.rotation = rotation;

                enemy.rigidbody.isKinematic = false;
                enemy.rigidbody.velocity = Vector3.zero;
                enemy.rigidbody.angularVelocity = Vector3.zero;

                enemy.SendMessage( "OnSpawn", path );
                Health health = enemy.GetComponent<Health>();
                health.SetHealth( 1.0f );

                // Moving the reused enemy to the end means later searches reach the longest-idle
                // enemies first. Changing the list inside the foreach is harmless here because the
                // method returns at once.
                m_enemies.Remove( enemy );
                m_enemies.Add( enemy );
                return enemy;
			}
		}
        // Reached when the pool is empty or every enemy is active.
        return null;
    }

}
