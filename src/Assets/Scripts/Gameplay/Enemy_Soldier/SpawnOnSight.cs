using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class controls a spawner, where the spawner spwans a limited number of times on a 
/// specifid time interval, and only if a player is on sight
/// </summary>
public class SpawnOnSight : MonoBehaviour
{
    private const float DIST = 30;
    private const float TIME_BETWEEN_SPAWNS = 1.5f;

    private EnemySpawner m_spawner;
    private LayerMask m_sightLayers;  // Layers that the spawner can see
    
    private List<Vector3> m_spawnPath = new List<Vector3>(2);
    private Vector3 m_startPosition = Vector3.zero;

    private int m_numOfSpawnsRemaining = 10;
    private float m_lastSpawnTime = -1000f;

    private static Ray g_ray = new Ray();

    private void Start()
    {
        EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(gameObject, UpdateOwnedRoundRobin);

        m_spawner = gameObject.GetComponentInChildren<EnemySpawner>();
        m_startPosition = m_spawner.transform.position + m_spawner.GetDirection() * 2f;
        m_sightLayers = LayerManager.m_solidWorldLayers | (1 <<LayerManager.m_playerLayerBit);
    }

    public void SetMaxNumSpawns(int num)
    {
        m_numOfSpawnsRemaining = num;
    }

    public void UpdateOwnedRoundRobin()
    {
        if (m_numOfSpawnsRemaining > 0 && Time.time - m_lastSpawnTime > TIME_BETWEEN_SPAWNS)
        {
            Transform target = LocalPlayer.Instance().transform;

            Vector3 toTargetPosition = target.position - m_startPosition;

            g_ray.origin = m_startPosition;
            g_ray.direction = toTargetPosition;

            float directionDotTo = Vector3.Dot(g_ray.direction, toTargetPosition);

            RaycastHit hit; // Is the actual raycast to determine if sees the target player

            if ((directionDotTo < DIST) &&
                Physics.SphereCast(g_ray, 0.25f, out hit, directionDotTo, m_sightLayers) &&
                hit.collider == target.collider)
            {
                m_spawnPath.Clear();
                m_spawnPath.Add(m_startPosition);
                m_spawnPath.Add(target.position);

                m_spawner.Spawn(m_spawnPath);

                m_lastSpawnTime = Time.time;
                m_numOfSpawnsRemaining--;
            }
        }
    }
}
