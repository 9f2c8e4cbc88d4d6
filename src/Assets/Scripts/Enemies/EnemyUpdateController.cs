/*
 * Keeps a registry of live enemies and, once per frame, wakes the physics of those near the local
 * player, runs their per-frame callback and runs one round-robin callback from each of two
 * rotations. The first rotation covers enemies in range and the second covers every registered
 * owned callback. Enemies removed with respawning allowed join a pool that a countdown timer
 * refills from once Init has set the interval and budget. Until Init runs, the timer is infinite,
 * so nothing respawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class EnemyUpdateController : MonoBehaviour 
{
	private LocalPlayer m_player = null;

	private List<UpdateOwnedRoundRobinCallback> m_ownedRoundRobinCallbacks = new List<UpdateOwnedRoundRobinCallback>(256);
	/// <summary>
	/// Starts far past any real index so that the first call wraps it back to 0.
	/// </summary>
	private int m_nextEnemyOwnedRoundRobinToUpdate = 10000;

	private List<Enemy> m_enemies = new List<Enemy>(128);
	private List<Enemy> m_enemiesAvailableForRespawning = new List<Enemy>(128);

    /// <summary>
    /// Squared so the range test can compare against sqrMagnitude without a square root; 45 units
    /// gives 2025.
    /// </summary>
    private float m_enemyUpdateRadiusSq = 45 * 45;
    private int m_numEnemiesInRange = 0;
	/// <summary>
	/// Holds a squared distance while Update scans and is turned into a real distance at the end of
	/// Update; it stays Infinity when no enemy is in range.
	/// </summary>
	private float m_closestEnemyDistance = 10000f;
	/// <summary>
	/// Reads -1 for the first two seconds, then the number of enemies registered by then.
	/// </summary>
	private int m_maxNumEnemies = -1;
	private int m_maxNumRespawningEnemies;
	private float m_enemyReSpawnTime;
	private float m_nextEnemySpawnTime = Mathf.Infinity;
	
	private List<Enemy> m_inRangeEnemies = new List<Enemy>(128);
	private int m_inRangeRoundRobinIndex = 0;

	private static EnemyUpdateController g_instance = null;
    public static EnemyUpdateController Instance()
    {
        return g_instance;
    }
    private void Awake()
    {
        g_instance = this;
    }
	public void Init(float timeBetweenRespawns, int maxNumRespawns)
	{
		m_maxNumRespawningEnemies = maxNumRespawns;
		m_enemyReSpawnTime = timeBetweenRespawns;
        m_nextEnemySpawnTime = m_enemyReSpawnTime;
	}
	/// <summary>
	/// The two-second wait lets enemies register through AddEnemy before the count is frozen as the
	/// maximum.
	/// </summary>
	private IEnumerator Start()
	{		
		m_maxNumEnemies = -1;
		yield return new WaitForSeconds(2f);
		m_maxNumEnemies = m_enemies.Count;
	}
	
	void Update()
	{
		if (LocalPlayer.Instance() == null)
			return;

		m_player = LocalPlayer.Instance();
		m_closestEnemyDistance = Mathf.Infinity;
		m_numEnemiesInRange = 0;

		m_inRangeEnemies.Clear();
		Vector3 playerPosition = m_player.transform.position;
		for (int i = 0; i < m_enemies.Count; i++)
		{
			Enemy enemy = m_enemies[i];
			Rigidbody enemyRigidBody = enemy.rigidbody;

			float distanceSq = (enemy.transform.position - playerPosition).sqrMagnitude;
			// For example, an enemy 30 units away gives 900, below 2025, so it counts as in range.
			if (distanceSq < m_enemyUpdateRadiusSq)
			{
                enemyRigidBody.isKinematic = false;
                enemy.m_inRangeCallback();

                // The 12 * 12 test means flashing happens only within 12 units.
                if (enemy.NeedsToFlash() && distanceSq < 12 * 12)
					enemy.Flash ();
				
				m_closestEnemyDistance = Mathf.Min(m_closestEnemyDistance, distanceSq);
				m_numEnemiesInRange++;
				
				m_inRangeEnemies.Add(enemy);
			}
			else
			{
                // Out-of-range enemies are made kinematic and put to sleep so physics skips them
                // until they come back in range.
                enemyRigidBody.isKinematic = true;
				enemyRigidBody.Sleep();
			}
			
		}
		
		if (m_inRangeEnemies.Count > 0)
		{
			// The in-range list is rebuilt each frame and may have shrunk, so a stale index wraps
			// to 0.
			if (m_inRangeRoundRobinIndex >= m_inRangeEnemies.Count)
				m_inRangeRoundRobinIndex = 0;
			
			UpdateOwnedRoundRobinCallback callback = m_inRangeEnemies[m_inRangeRoundRobinIndex].m_roundRobinCallback;
			callback();
			
			m_inRangeRoundRobinIndex++;
		}
		UpdateOwnedRoundRobin ();

		m_closestEnemyDistance = Mathf.Sqrt(m_closestEnemyDistance);

		respawnEnemies();
	}
	
	private void UpdateOwnedRoundRobin()
	{
		if (m_ownedRoundRobinCallbacks.Count == 0)
			return;

		int roundRobinsPerFrame = 1;
		int frameCount = 0;
		float roundRobinRatio = (float)m_ownedRoundRobinCallbacks.Count / (float)roundRobinsPerFrame;
		// With frameCount fixed at 0 and one callback per frame, the window is 0 to the callback
		// count, so this steps through every callback in turn, one per frame.
		int lowerBound = Mathf.FloorToInt(frameCount * roundRobinRatio);
		int topBound = Mathf.CeilToInt(lowerBound + roundRobinRatio);
		
		m_nextEnemyOwnedRoundRobinToUpdate += 1;
		if ((m_nextEnemyOwnedRoundRobinToUpdate >= topBound) || m_nextEnemyOwnedRoundRobinToUpdate < lowerBound)
			m_nextEnemyOwnedRoundRobinToUpdate = lowerBound;
		
		UpdateOwnedRoundRobinCallback callback = m_ownedRoundRobinCallbacks[m_nextEnemyOwnedRoundRobinToUpdate];
		callback();
	}
	
	public void AddEnemy(Enemy enemy)
	{
		m_enemies.Add(enemy);
		// An enemy that registers again leaves the respawn pool, so it cannot be picked while
		// alive.
		m_enemiesAvailableForRespawning.Remove(enemy);
	}
	public void RemoveEnemy(Enemy enemy)
	{
        m_enemies.Remove(enemy);
		
		// Add back to the respawning array.
		if (enemy.m_allowRespawning)
			m_enemiesAvailableForRespawning.Add(enemy);
	}
	
	public void AddOwnedRoundRobinCallback(GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback)
	{
		Enemy enemy = enemyGameObject.GetComponent<Enemy>();
		if (enemy != null)
			enemy.m_roundRobinCallback = callback;

		m_ownedRoundRobinCallbacks.Add(callback);
	}
	public void RemoveOwnedRoundRobinCallback(GameObject enemyGameObject, UpdateOwnedRoundRobinCallback callback)
	{
		m_ownedRoundRobinCallbacks.Remove(callback);
	}

	public void AddUpdateInRangeCallback(GameObject enemyGameObject, UpdateInRangePerFrameCallback callback)
	{
		Enemy enemy = enemyGameObject.GetComponent<Enemy>();
		enemy.m_inRangeCallback = callback;
	}
	public void RemoveUpdateInRangeCallback(GameObject enemyGameObject, UpdateInRangePerFrameCallback callback)
	{
		// We don't need to remove it as we can simply reset the callback anytime we need to.
	}
	
	public int GetMaxNumEnemies()
	{
		return m_maxNumEnemies;
	}
	public int GetNumEnemiesAlive()
	{
		return m_enemies.Count;
	}
	public Enemy GetAliveEnemy(int i)
	{
		return m_enemies[i];
	}
	
	public float GetClosestEnemyDistance()
	{
		return m_closestEnemyDistance;
	}
	public int GetNumEnemiesInRange()
	{
		return m_numEnemiesInRange;
	}
	
	public void DisableRespawning()
	{
		m_maxNumRespawningEnemies = -1;
	}
	
    public void SetEnemyUpdateRadius(float radius)
    {
        m_enemyUpdateRadiusSq = radius * radius;
    }

	private void respawnEnemies()
	{
		// A budget of zero or less, including -1 from DisableRespawning, stops all respawning.
		if (m_enemiesAvailableForRespawning.Count == 0 || m_maxNumRespawningEnemies <= 0)
			return;

		m_nextEnemySpawnTime -= Time.deltaTime;
		// If the pick fails the viewport test, the timer stays negative, so a new random pick is
		// tried next frame.
		if (m_nextEnemySpawnTime < 0)
		{
			int enemyIndexToSpawn = Random.Range(0, m_enemiesAvailableForRespawning.Count);
			Enemy enemy = m_enemiesAvailableForRespawning[enemyIndexToSpawn];

			if (enemy.m_allowRespawning)
			{
				// Only spawn the enemy if it is not inside the camera's viewport.
				Vector3 viewportPos = Camera.main.WorldToViewportPoint(enemy.GetSpawnPoint());
				// The spawn point must lie at least a quarter of a screen beyond the viewport
				// edges, so enemies never appear on screen.
				if (viewportPos.x < -0.25f || viewportPos.x > 1.25f || viewportPos.y < -0.25f || viewportPos.y > 1.25f)
				{
					enemy.transform.position = enemy.GetSpawnPoint();
					enemy.gameObject.SetActiveRecursively(true);
					
					Health health = enemy.GetComponent<Health>();
					health.SetHealth(1f);

					m_maxNumRespawningEnemies--;
					m_nextEnemySpawnTime = m_enemyReSpawnTime;
				}
			}
			else
            {
                // Entries that no longer allow respawning are dropped here, and the timer is not
                // reset.
                m_enemiesAvailableForRespawning.RemoveAt( enemyIndexToSpawn );
            }
		}
	}
}
