using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is a singelton that gathers the soldier enemies and snaps them to the waypoints in the map.
/// </summary>
public class SoldierEnemyController : MonoBehaviour
{
    //----------------------------------------------------------------
    // singleton
    static SoldierEnemyController g_instance = null;
    public static SoldierEnemyController Instance() 
    {
        return g_instance;
    }

    private List<SoldierEnemy> m_enemies = new List<SoldierEnemy>();

    //----------------------------------------------------------------
    // Setup all enemies and their settings
    void Awake()
    {
        g_instance = this;

        SoldierEnemy[] enemies = FindObjectsOfType(typeof(SoldierEnemy)) as SoldierEnemy[];
        foreach (var enemy in enemies)
        {
            enemy.transform.parent = transform;
            AIController.Instance().SnapToClosestLink(enemy.m_wayPointTracker);
        }
    }


    void Update()
    {

    }
}
