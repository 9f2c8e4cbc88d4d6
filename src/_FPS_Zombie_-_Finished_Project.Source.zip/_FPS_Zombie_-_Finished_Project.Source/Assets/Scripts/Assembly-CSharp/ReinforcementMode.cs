/*
 * Runs a wave-based defence mode. Start waits for the world grid and local player, then sizes the
 * mode from the mode spec, difficulty and drone ammo, and spawns escort soldiers at random
 * markers. Update waits for the drop-off aircraft to land, then drives UpdateWave each frame.
 * UpdateWave is a small state machine: it counts down between waves and picks one of three spawn
 * patterns at random. A wave ends when nothing is left to spawn and every tracked enemy is gone,
 * or when nothing has been targeted for a while. After the last wave it calls extraction; on
 * completion or when all local soldiers are down it reports results and loads the results screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
public class ReinforcementMode : MonoBehaviour
{
    /// <summary>
    /// Floor for m_timeBetweenSpawns, applied both in Start and each time FinishWave shortens the
    /// interval.
    /// </summary>
    private const float MIN_TIME_BETWEEN_SPAWNS = 0.2f;
    private GameObject m_Osprey;
    private OspreyDropOff m_dropOffSetPiece;
    private GameState m_gameState;
    private GameModeExtractionLogic m_extractionLogic;
    private SelectedTargetRotaryList m_playerTargetList;
    private EnemySpawner[] m_spawners;
    private List<Vector3> m_path;
    private int m_wave;
    private Health m_playerHealth;
    private bool m_finished;
    private bool m_shownResults;
    /// <summary>
    /// Once the in-game camera has been seen targeting the player camera, this latches true and the
    /// target is re-forced every frame after that.
    /// </summary>
    private bool m_forceCameraToPlayer;
    private bool m_enabledBaseHealth;
    private bool m_isReady;
    private eWaveState m_waveState;
    /// <summary>
    /// Only accumulates once the current wave has nothing left to spawn, and resets whenever a
    /// soldier or the player has a target.
    /// </summary>
    private float m_timeWithNoEnemyAttacks;
    /// <summary>
    /// Round-robin cursor for all-directions waves; it is not reset between waves, so the next such
    /// wave continues where the last stopped.
    /// </summary>
    private int m_currentSpawnerIndex;
    /// <summary>
    /// STARTING_NEW_WAVE is the countdown between waves and COMPLETE ends the mode; the other three
    /// states each select a spawn pattern in UpdateWave.
    /// </summary>
    private enum eWaveState
    {
        STARTING_NEW_WAVE,
        COMPLETE,
        RANDOM_SPAWNING,
        ONE_SPAWNER,
        ALL_DIRECTIONS
    }

    /// <summary>
    /// The default is overwritten in Start from the mode spec and then capped by the number of
    /// markers.
    /// </summary>
    public int m_numSoldiers = 4;
    private Vector3 m_playerStartPosition = Vector3.zero;
    private List<ReinforcementSoldier> m_soldiers = new List<ReinforcementSoldier>(6);
    private List<Health> m_soldiersHealth = new List<Health>(6);
    /// <summary>
    /// Enemies spawned in the current wave; UpdateWave drops entries that are destroyed or
    /// inactive, and FinishWave clears it.
    /// </summary>
    private List<GameObject> m_spawnedEnemies = new List<GameObject>(32);
    private int m_totalNumWaves = 4;
    private int m_numEnemiesPerWave = 10;
    private float m_timeBetweenSpawns = 1f;
    private float m_resultsTimer = 3f;
    /// <summary>
    /// The first wave waits 8 seconds; later waves use the 5 seconds set by FinishWave, or 0 after
    /// an idle timeout.
    /// </summary>
    private float m_waveStartTimer = 8f;
    private int m_numOfEnemiesToSpawn = 10;
    /// <summary>
    /// One-spawner waves split spawner indices into the chosen group (available) and all others
    /// (unused).
    /// </summary>
    private List<int> m_availableSpawners = new List<int>(8);
    private List<int> m_unusedSpawners = new List<int>(8);
    /// <summary>
    /// Starts far in the past so the first spawn of the first wave is not throttled.
    /// </summary>
    private float m_lastSpawnTime = -1000f;
    /// <summary>
    /// The same list instance is cleared and refilled for every OnSpawn message and Spawn call.
    /// </summary>
    private List<Vector3> m_spawnPath = new List<Vector3>(2);

    /// <summary>
    /// Both components are added here so they already exist when Start and Update use them.
    /// </summary>
    private void Awake()
    {
        m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState = gameObject.AddComponent<GameState>();
    }

    private IEnumerator Start()
    {
        // Start is a coroutine, so these loops poll once per frame until the grid is ready and the
        // local player exists.
        while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
        {
            yield return null;
        }
        while (LocalPlayer.Instance() == null)
        {
            yield return null;
        }
        LocalPlayer player = LocalPlayer.Instance();
        m_playerTargetList = LocalSoldierController.Instance().GetComponent<SelectedTargetRotaryList>();
        Object landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject));
        m_Osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
        m_dropOffSetPiece = m_Osprey.GetComponentInChildren<OspreyDropOff>();
        if (BuildSettings.UseLocalisedStrings())
        {
            // The second argument is true only for the first two plays of this mode (GetNumPlays
            // below 2).
            m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Reinforcement"), (PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT) < 2));
        }
        else
        {
            m_dropOffSetPiece.SetIntroMessage("Keep the soldiers safe and don't let them enter the base!", (PlayerData15.Instance().GetNumPlays(eMode.REINFORCEMENT) < 2));
        }
        float playerProgression = CurrentMissionSetup.Instance().GetInfectionLevel();
        float difficulty = CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale;
        ReinforcementModeSpec modeSpec = MissionSpecController.Instance().GetSpecForMode(eMode.REINFORCEMENT).GetComponentInChildren<ReinforcementModeSpec>();
        // At least 3 soldiers are requested; the marker cap further down can still lower this.
        m_numSoldiers = Mathf.Max(modeSpec.m_numOfSoldiers.Evaluate(playerProgression), 3);
        m_totalNumWaves = Mathf.Max(2, modeSpec.m_numOfWaves.Evaluate(playerProgression));
        m_numEnemiesPerWave = modeSpec.m_numEnemiesPerWaves.Evaluate(playerProgression);
        // Mathf.Lerp clamps difficulty to 0..1, so the multiplier ranges 1 to 1.2; e.g. 10 enemies
        // at difficulty 0.5 gives (int)11.0 = 11.
        m_numEnemiesPerWave = (int)((float)m_numEnemiesPerWave * Mathf.Lerp(1f, 1.2f, difficulty));
        // InverseLerp clamps to 0..1: ammo at or below 1 gives 0, 4 or more gives 1. With 2 ammo
        // the scale is 0.333, adding (int)5.0 = 5 enemies and cutting the spawn interval by about
        // 0.167 seconds.
        float specialWeaponScale = Mathf.InverseLerp(1f, 4f, Drone.Instance().GetTotalAmmo());
        m_numEnemiesPerWave += (int)(15f * specialWeaponScale);
        m_timeBetweenSpawns = modeSpec.m_timeBetweenSpawns.Evaluate(playerProgression);
        m_timeBetweenSpawns -= 0.5f * specialWeaponScale;
        m_timeBetweenSpawns = Mathf.Max(m_timeBetweenSpawns, MIN_TIME_BETWEEN_SPAWNS);
        Object escorteePrefab = Resources.Load("Characters/ReinforcementSoldier", typeof(GameObject));
        List<ReinforcementSoldierMarker> soldierMarkers = new List<ReinforcementSoldierMarker>(WorldGrid.Instance().GetComponentsInChildren<ReinforcementSoldierMarker>());
        InGameMapCamera.Instance().SetMapAllViewable(true);
        EnemyUpdateController.Instance().DisableRespawning();
        EnemyUpdateController.Instance().SetEnemyUpdateRadius(2000f);
        // Enemies already alive are sent OnSpawn with a path to the first soldier marker, before
        // markers are consumed below.
        m_spawnPath.Clear();
        m_spawnPath.Add(soldierMarkers[0].transform.position);
        for (int i = 0; i < EnemyUpdateController.Instance().GetNumEnemiesAlive(); i++)
        {
            EnemyUpdateController.Instance().GetAliveEnemy(i).SendMessage("OnSpawn", m_spawnPath);
        }
        m_spawners = WorldGrid.Instance().GetComponentsInChildren<EnemySpawner>();
        // The soldier count is capped to the markers found, because each soldier removes its
        // marker from the list.
        if (m_numSoldiers > soldierMarkers.Count)
        {
            Debug.LogWarning("Not enough markers for soldiers " + soldierMarkers.Count + "/" + m_numSoldiers);
            m_numSoldiers = soldierMarkers.Count;
        }
        for (int i = 0; i < m_numSoldiers; i++)
        {
            // Picking a random index and removing it afterwards guarantees no two soldiers share a
            // marker.
            int markerIndex = Random.Range(0, soldierMarkers.Count);
            GameObject civilianGO = Instantiate(escorteePrefab, soldierMarkers[markerIndex].transform.position, soldierMarkers[markerIndex].transform.rotation) as GameObject;
            // Appending the loop index gives each spawned soldier a distinct name.
            civilianGO.name += i;
            ReinforcementSoldier civilianComponent = civilianGO.GetComponent<ReinforcementSoldier>();
            m_soldiers.Add(civilianComponent);
            m_soldiersHealth.Add(civilianGO.GetComponent<Health>());
            soldierMarkers.RemoveAt(markerIndex);
        }
        m_playerStartPosition = player.transform.position;
        LimitCamera cameraLimits = PlayerCamera.Instance().gameObject.AddComponent<LimitCamera>();
        // Camera box relative to the start position: x from -4 to +22, z from -22 to +4, y within
        // 250 either way.
        cameraLimits.m_minExtents = m_playerStartPosition - new Vector3(4f, 250f, 22f);
        cameraLimits.m_maxExtents = m_playerStartPosition + new Vector3(22f, 250f, 4f);
        RewardWhenKilled[] xpRewarders = WorldGrid.Instance().GetComponentsInChildren<RewardWhenKilled>(true);
        for (int j = 0; j < xpRewarders.Length; j++)
        {
            RewardWhenKilled xp = xpRewarders[j];
            // Kill XP is quartered and truncated, e.g. 10 becomes 2 and 3 becomes 0; inactive
            // rewarders are included.
            xp.m_killXPValue = (int)((float)xp.m_killXPValue * 0.25f);
        }
        ObjectiveWidget.Instance().SetIcon(eMode.REINFORCEMENT);
        for (int i = 0; i < 1; i++)
        {
            LocalSoldierController.Instance().PickupAmmo();
        }
        // Update will not start the game state until this flag is set.
        m_isReady = true;
    }

    public int GetTotalNumSoldiers()
    {
        return m_numSoldiers;
    }

    /// <summary>
    /// Counts soldiers whose Health is not dead; the result feeds wave sizing.
    /// </summary>
    public int GetNumSoldiersAlive()
    {
        int total = 0;
        foreach (Health health in m_soldiersHealth)
        {
            if (!health.IsDead())
            {
                total++;
            }
        }
        return total;
    }

    public int GetWaveNum()
    {
        return m_wave;
    }

    public int GetTotalNumOfWaves()
    {
        return m_totalNumWaves;
    }

    private void Update()
    {
        if (!m_gameState.HasStarted())
        {
            // Until started, Update does nothing else; the game starts only after Start finished
            // and the aircraft has landed.
            if (m_isReady && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            return;
        }
        if (m_wave == 0)
        {
            // Before the first wave begins m_wave is 0, so every soldier's health is set to 1 each
            // frame until then.
            foreach (Health health in m_soldiersHealth)
            {
                health.SetHealth(1f);
            }
        }
        if (m_forceCameraToPlayer)
        {
            InGameCamera.Instance().SetTarget(PlayerCamera.Instance().gameObject);
        }
        else
        {
            m_forceCameraToPlayer = (InGameCamera.Instance().GetTarget() == PlayerCamera.Instance().gameObject);
        }
        if (m_finished)
        {
            m_resultsTimer -= Time.deltaTime;
            // Results are shown once, after the timer expires. On a loss that is the only
            // condition; on completion the helicopter must also have taken off more than 2.5
            // seconds earlier.
            if (!m_shownResults && m_resultsTimer < 0f && (m_waveState != eWaveState.COMPLETE || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f)))
            {
                // Fraction of waves not reached, e.g. dying during wave 2 of 4 gives 0.5, while
                // finishing all waves gives 0; it scales the second infection value.
                float progression = 1f - (float)m_wave / (float)m_totalNumWaves;
                ExterminationResults missionResult = new ExterminationResults(CurrentMissionSetup.Instance().GetInfectionLevel(), progression * CurrentMissionSetup.Instance().GetInfectionLevel());
                CurrentMissionResults missionResults = CurrentMissionResults.Instance();
                missionResults.MissionFinished(missionResult, m_extractionLogic.IsPlayerExtracted());
                FlowController.Instance().LoadResultsScreen();
                m_shownResults = true;
            }
        }
        else
        {
            UpdateWave();
            // A full squad loss is checked first, so it ends the mode even if the last wave just
            // completed.
            if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
            {
                m_finished = true;
            }
            else if (m_waveState == eWaveState.COMPLETE)
            {
                m_finished = true;
                StartCoroutine(CallForExtraction());
            }
        }
    }

    /// <summary>
    /// Waits 3 seconds before calling extraction, then restarts the results countdown so it is
    /// measured from the call.
    /// </summary>
    private IEnumerator CallForExtraction()
    {
        yield return new WaitForSeconds(3f);
        m_extractionLogic.CallForExtraction(true, true);
        m_resultsTimer = 3f;
    }

    private void UpdateWave()
    {
        // Iterating backwards keeps RemoveAt from skipping the element after each removed one.
        for (int i = m_spawnedEnemies.Count - 1; i >= 0; i--)
        {
            if (m_spawnedEnemies[i] == null || !m_spawnedEnemies[i].active)
            {
                m_spawnedEnemies.RemoveAt(i);
            }
        }
        if (m_numOfEnemiesToSpawn <= 0)
        {
            if (IsEnemyTargeted())
            {
                m_timeWithNoEnemyAttacks = 0f;
            }
            else
            {
                m_timeWithNoEnemyAttacks += Time.deltaTime;
            }
        }
        // Idle timeout: if no enemy is within 30 units and nothing has been targeted for 7
        // seconds, the wave ends. Setting the start timer to 0 lets the countdown below go
        // negative in this same frame, so the next wave starts at once.
        if (EnemyUpdateController.Instance().GetClosestEnemyDistance() > 30f && m_timeWithNoEnemyAttacks > 7f)
        {
            FinishWave();
            m_waveStartTimer = 0f;
            m_timeWithNoEnemyAttacks = 0f;
        }
        if (m_waveState == eWaveState.STARTING_NEW_WAVE)
        {
            m_waveStartTimer -= Time.deltaTime;
            // Continues only once the countdown has dropped below zero.
            if (!(m_waveStartTimer < 0f))
            {
                return;
            }
            if (m_wave < m_totalNumWaves)
            {
                // The integer Random.Range excludes its upper bound, so each of the three patterns
                // has a one-in-three chance.
                int waveType = Random.Range(0, 3);
                if (waveType == 0)
                {
                    StartRandomSpawningWave();
                }
                else if (waveType == 1)
                {
                    StartOneSpawnerWave();
                }
                else
                {
                    StartAllDirectionsWave();
                }
                // Incremented after the Start call, so GetNumOfEnemiesToSpawnInWave sees the
                // number of waves already begun (0 for the first).
                m_wave++;
                if (BuildSettings.UseLocalisedStrings())
                {
                    MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Attack_Wave"), m_wave, m_totalNumWaves), 3f);
                }
                else
                {
                    MessageManager2d.Instance().AddPrimaryMessage("Wave " + m_wave + " of " + m_totalNumWaves, 3f);
                }
                ObjectiveWidget.Instance().SetPrimaryText(m_wave + "/" + m_totalNumWaves);
                return;
            }
            // Reached when the countdown after the final wave expires; Update then marks the mode
            // finished and starts extraction.
            m_waveState = eWaveState.COMPLETE;
            if (BuildSettings.UseLocalisedStrings())
            {
                ObjectiveWidget.Instance().SetPrimaryText(Localization.instance.Get("TEXT_Hud_Msg_Attack_Wave_Complete"));
            }
            else
            {
                ObjectiveWidget.Instance().SetPrimaryText("Complete");
            }
            if (BuildSettings.UseLocalisedStrings())
            {
                MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Attack_Success"), 10f);
            }
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage("Well done! You've held them back.", 10f);
            }
        }
        else if (m_waveState == eWaveState.RANDOM_SPAWNING)
        {
            UpdateRandomSpawningWave();
        }
        else if (m_waveState == eWaveState.ONE_SPAWNER)
        {
            UpdateOneSpawnerWave();
        }
        else if (m_waveState == eWaveState.ALL_DIRECTIONS)
        {
            UpdateAllDirectionsWave();
        }
    }

    /// <summary>
    /// True if any active soldier has an active target; otherwise falls back to whether the
    /// player's target list has one.
    /// </summary>
    private bool IsEnemyTargeted()
    {
        foreach (ReinforcementSoldier soldier in m_soldiers)
        {
            if (soldier.gameObject.active && soldier.GetTarget() != null && soldier.GetTarget().active)
            {
                return true;
            }
        }
        return m_playerTargetList.HasTarget();
    }

    /// <summary>
    /// Each finished wave cuts the spawn interval by 0.1 seconds, never below
    /// MIN_TIME_BETWEEN_SPAWNS, e.g. 0.25 becomes 0.2.
    /// </summary>
    private void FinishWave()
    {
        m_waveState = eWaveState.STARTING_NEW_WAVE;
        m_waveStartTimer = 5f;
        m_timeBetweenSpawns -= 0.1f;
        m_timeBetweenSpawns = Mathf.Max(m_timeBetweenSpawns, MIN_TIME_BETWEEN_SPAWNS);
        m_spawnedEnemies.Clear();
    }

    private void StartRandomSpawningWave()
    {
        m_numOfEnemiesToSpawn = GetNumOfEnemiesToSpawnInWave();
        m_waveState = eWaveState.RANDOM_SPAWNING;
    }

    private void UpdateRandomSpawningWave()
    {
        // At most one enemy per interval, each time from a spawner chosen uniformly among all of
        // them.
        if (m_numOfEnemiesToSpawn > 0 && Time.time - m_lastSpawnTime > m_timeBetweenSpawns)
        {
            SpawnEnemy(Random.Range(0, m_spawners.Length));
            m_numOfEnemiesToSpawn--;
        }
        if (m_numOfEnemiesToSpawn == 0 && m_spawnedEnemies.Count == 0)
        {
            FinishWave();
        }
    }

    private void StartOneSpawnerWave()
    {
        // The group is every spawner sharing the chosen spawner's transform parent; the others
        // form the unused list.
        int spawnerIndex = Random.Range(0, m_spawners.Length);
        Transform spawnerParent = m_spawners[spawnerIndex].transform.parent;
        m_availableSpawners.Clear();
        m_unusedSpawners.Clear();
        for (int i = 0; i < m_spawners.Length; i++)
        {
            if (m_spawners[i].transform.parent == spawnerParent)
            {
                m_availableSpawners.Add(i);
            }
            else
            {
                m_unusedSpawners.Add(i);
            }
        }
        m_numOfEnemiesToSpawn = GetNumOfEnemiesToSpawnInWave();
        m_waveState = eWaveState.ONE_SPAWNER;
    }

    private void UpdateOneSpawnerWave()
    {
        if (m_numOfEnemiesToSpawn > 0 && Time.time - m_lastSpawnTime > m_timeBetweenSpawns)
        {
            int spawnerIndexRandom = Random.Range(0, m_availableSpawners.Count);
            SpawnEnemy(m_availableSpawners[spawnerIndexRandom]);
            m_numOfEnemiesToSpawn--;
            // When fewer than 5 remain, a second enemy from another group spawns on the same tick.
            // This can take the count below zero, which the <= 0 check further down allows for.
            if (m_numOfEnemiesToSpawn < 5 && m_unusedSpawners.Count > 0)
            {
                int spawnerIndexSecond = Random.Range(0, m_unusedSpawners.Count);
                SpawnEnemy(m_unusedSpawners[spawnerIndexSecond]);
                m_numOfEnemiesToSpawn--;
            }
        }
        if (m_numOfEnemiesToSpawn <= 0 && m_spawnedEnemies.Count == 0)
        {
            FinishWave();
        }
    }

    /// <summary>
    /// Example with 4 soldiers and 4 waves at wave 2: fraction 0.5, required = (int)Lerp(4, 2, 0.5)
    /// = 3. With 4 alive, the one above the requirement adds 5 enemies to the base count.
    /// </summary>
    private int GetNumOfEnemiesToSpawnInWave()
    {
        float fraction = (float)m_wave / (float)m_totalNumWaves;
        int requiredSoldier = (int)Mathf.Lerp(m_numSoldiers, (float)m_numSoldiers * 0.5f, fraction);
        int deadSoldiers = Mathf.Max(GetNumSoldiersAlive() - requiredSoldier, 0);
        return m_numEnemiesPerWave + deadSoldiers * 5;
    }

    private void StartAllDirectionsWave()
    {
        m_numOfEnemiesToSpawn = GetNumOfEnemiesToSpawnInWave();
        m_waveState = eWaveState.ALL_DIRECTIONS;
    }

    private void UpdateAllDirectionsWave()
    {
        if (m_numOfEnemiesToSpawn > 0 && Time.time - m_lastSpawnTime > m_timeBetweenSpawns)
        {
            // Walks through every spawner in order, wrapping to 0 after the last one.
            SpawnEnemy(m_currentSpawnerIndex);
            m_currentSpawnerIndex++;
            if (m_currentSpawnerIndex >= m_spawners.Length)
            {
                m_currentSpawnerIndex = 0;
            }
            m_numOfEnemiesToSpawn--;
        }
        if (m_numOfEnemiesToSpawn == 0 && m_spawnedEnemies.Count == 0)
        {
            FinishWave();
        }
    }

    /// <summary>
    /// Each enemy gets a one-point path to the player's start position, and the spawn time is
    /// recorded for throttling.
    /// </summary>
    private void SpawnEnemy(int spawnerIndex)
    {
        m_spawnPath.Clear();
        m_spawnPath.Add(m_playerStartPosition);
        m_spawnedEnemies.Add(m_spawners[spawnerIndex].Spawn(m_spawnPath));
        m_lastSpawnTime = Time.time;
    }
}
