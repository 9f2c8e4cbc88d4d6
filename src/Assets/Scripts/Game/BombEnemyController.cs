/*
 * Singleton that, on Awake, collects every BombEnemy in the scene and parents it under its own
 * transform. It keeps them in a list, which Remove trims.
 */
using UnityEngine;
using System.Collections.Generic;
 
class BombEnemyController : MonoBehaviour
{   
    List<BombEnemy> m_enemies;

    /// <summary>
    /// Set by the most recent Awake and null before that.
    /// </summary>
    static BombEnemyController g_instance = null;
    public static BombEnemyController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        BombEnemy[] enemies = FindObjectsOfType(typeof(BombEnemy)) as BombEnemy[];
        m_enemies = new List< BombEnemy >(enemies);

        foreach ( BombEnemy enemy in m_enemies )
        {
            enemy.transform.parent = transform;
        }

    }

    public void Remove( BombEnemy enemy )
    {
        m_enemies.Remove( enemy );
    }	

}
