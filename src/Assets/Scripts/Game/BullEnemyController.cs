using UnityEngine;
using System.Collections.Generic;
 
 
public class BullEnemyController : MonoBehaviour
{   
    List< BullEnemy > m_enemies;

    void Awake()
    {
        BullEnemy[] enemies = FindObjectsOfType(typeof(BullEnemy)) as BullEnemy[];
        foreach ( BullEnemy enemy in enemies )
        {
            enemy.transform.parent = transform;
        }
    }

    // Use this for initialization
    void Start()
    {		
    }

    // Update is called once per frame
    void Update()
    {
    }
	
	
}
