/*
 * Builds a mission's LevelSpec from inspector-tuned progression curves, difficulty settings and
 * infection level. SetupLevelSpec is the entry point. It writes the grid size, room, civilian,
 * objective and reward values, empties the enemy lists, then calls SetupEnemies and SetupEnemyPods
 * to fill the enemy and pod fields. Most values come from calling Evaluate on a progression field
 * with the progression level. Difficulty adds scaling through the DifficultySettings singleton
 * and, in hardcore mode, a cut to the neutralization reward.
 */
using UnityEngine;


public class MissionSpec : MonoBehaviour
{
	public eMode m_mode;

	public EnemyProgressionSpec[] m_enemies;

	public EnemyProgressionSpec[] m_spawnEnemies;

	public string m_debugName = string.Empty;

	public FloatCurveProgression m_creationBias = new FloatCurveProgression(1f, 1f, 0f, 24f);

	public IntCurveProgression m_numRooms = new IntCurveProgression(5, 15, 0f, 24f);

	public FloatCurveProgression m_distanceToObjective = new FloatCurveProgression(50f, 250f, 0f, 24f);

	public IntCurveProgression m_numCivilians = new IntCurveProgression(2, 4, 0f, 6f);

	public IntCurveProgression m_numHealthPickups = new IntCurveProgression(1, 4, 0f, 24f);

	public IntCurveProgression m_numAmmoPickups = new IntCurveProgression(2, 4, 0f, 8f);

	public IntCurveProgression m_numIntelPickups = new IntCurveProgression(1, 4, 0f, 15f);

	public IntCurveProgression m_numObjectsToRepair = new IntCurveProgression(1, 6, 0f, 24f);

	public IntLinearProgression m_OddsOfExplosiveObject = new IntLinearProgression(20, 5, 5f, 20f);

	public FloatCurveProgression m_enemyCoverage = new FloatCurveProgression(0.5f, 1f, 0f, 20f);

	public FloatCurveProgression m_timeBetweenRespawns = new FloatCurveProgression(10f, 3f, 0f, 1f);

	public IntCurveProgression m_maxNumRespawns = new IntCurveProgression(0, 0, 0f, 1f);

	public IntLinearProgression m_numPodsToSpawn = new IntLinearProgression(5, 20, 0f, 20f);

	public FloatCurveProgression m_podSpread = new FloatCurveProgression(1f, 1f, 0f, 1f);

	public IntCurveProgression m_completeSuccessBonusMoney = new IntCurveProgression(2000, 12000, 0f, 24f);

	public IntCurveProgression m_moneyPerCivilian = new IntCurveProgression(3000, 3000, 0f, 20f);

	public IntCurveProgression m_moneyPerObjectRepaired = new IntCurveProgression(3000, 3000, 0f, 20f);

	public IntCurveProgression m_moneyForNeutralization = new IntCurveProgression(200, 200, 0f, 20f);

	public float m_hardcoreAddEnemiesPerRoomScale = 0.5f;

	public float m_hardcoreNumEnemiesFactorLowDiff = 1.25f;

	public float m_hardcoreNumEnemiesFactorHighDiff = 1.5f;

	public MissionSpec()
	{
	}

	/// <summary>
	/// Overwrites the fields it touches on the passed LevelSpec. The neutralization reward must be
	/// evaluated before the hardcore block, because that block divides the evaluated value.
	/// </summary>
	public void SetupLevelSpec(ref LevelSpec levelSpec, float progressionLevel, float difficulty, float infectionLevel)
	{
		levelSpec.m_gridRows = 400;
		levelSpec.m_gridColumns = 400;
		levelSpec.m_progressionLevel = progressionLevel;
		levelSpec.m_difficultyScale = difficulty;
		levelSpec.m_numRooms = this.m_numRooms.Evaluate(progressionLevel);
		levelSpec.m_numCivilians = this.m_numCivilians.Evaluate(progressionLevel);
		// The civilian list is emptied, so any specific civilians left from an earlier setup of
		// the same LevelSpec are dropped.
		levelSpec.m_specificCivilians.Clear();
		levelSpec.m_numSpawnBlocks = 1;
		levelSpec.m_numObjectsToRepair = this.m_numObjectsToRepair.Evaluate(progressionLevel);
		levelSpec.m_objectiveDistance = this.m_distanceToObjective.Evaluate(progressionLevel);
		levelSpec.m_oddsOfSpawningExplosiveObject = this.m_OddsOfExplosiveObject.Evaluate(progressionLevel);
		// Both enemy lists are emptied before SetupEnemies adds to them, so the enemy types come
		// only from this call.
		levelSpec.m_enemies.Clear();
		levelSpec.m_spawnEnemies.Clear();
		this.SetupEnemies(ref levelSpec, progressionLevel, difficulty, infectionLevel);
		this.SetupEnemyPods(ref levelSpec, progressionLevel, difficulty, infectionLevel);
		levelSpec.m_ModeType = this.m_mode;
		levelSpec.m_moneyForCompleteSuccess = this.m_completeSuccessBonusMoney.Evaluate(progressionLevel);
		levelSpec.m_moneyPerCivilian = this.m_moneyPerCivilian.Evaluate(progressionLevel);
		levelSpec.m_moneyPerRepairedObject = this.m_moneyPerObjectRepaired.Evaluate(progressionLevel);
		levelSpec.m_moneyForNeutralization = this.m_moneyForNeutralization.Evaluate(progressionLevel);
		if (InGameProgressionData.Instance().IsHardcoreMode())
		{
			// Mathf.Lerp clamps difficulty to 0..1, so the factor runs from 1.25 to 1.5 with the
			// default fields. For example, difficulty 0.5 gives 1.375.
			float enemiesFactor = Mathf.Lerp(this.m_hardcoreNumEnemiesFactorLowDiff, this.m_hardcoreNumEnemiesFactorHighDiff, difficulty);
			// The guard keeps the division from using a zero or near-zero factor if the inspector
			// values are set that low.
			if (enemiesFactor > 0.05f)
			{
				// With the default reward of 200 and a factor of 1.375, 200 / 1.375 ≈ 145.45,
				// which floors to 145.
				levelSpec.m_moneyForNeutralization = Mathf.FloorToInt(levelSpec.m_moneyForNeutralization / enemiesFactor);
			}
		}
	}

	private void SetupEnemyPods(ref LevelSpec levelSpec, float progressionLevel, float difficulty, float infectionLevel)
	{
		// Infection 0 halves the pod count and infection 1 leaves it unchanged, since the factor
		// runs from 0.5 to 1.
		float infectionFactor = 0.5f + 0.5f * infectionLevel;
		levelSpec.m_numPodsToSpawn = Mathf.CeilToInt(this.m_numPodsToSpawn.Evaluate(progressionLevel) * infectionFactor);
		// Three pods is the minimum. For example, an evaluated count of 5 at infection 0 gives
		// 2.5, which CeilToInt rounds to 3, and the floor of 3 then holds.
		levelSpec.m_numPodsToSpawn = Mathf.Max(levelSpec.m_numPodsToSpawn, 3);
		levelSpec.m_podSpread = this.m_podSpread.Evaluate(progressionLevel);
	}

	private void SetupEnemies(ref LevelSpec levelSpec, float progressionLevel, float difficulty, float infectionLevel)
	{
		for (int i = 0; i < this.m_enemies.Length; i++)
		{
			// An enemy type is added only when the progression level lies inside its coverage
			// range, with both ends included. Its coverage amount is evaluated at that level.
			if (progressionLevel >= this.m_enemies[i].m_maxCoverage.m_minLevel && progressionLevel <= this.m_enemies[i].m_maxCoverage.m_maxLevel)
			{
				levelSpec.AddEnemyType(this.m_enemies[i].m_enemySpec, this.m_enemies[i].m_maxCoverage.Evaluate(progressionLevel));
			}
		}
		for (int j = 0; j < this.m_spawnEnemies.Length; j++)
		{
			// Spawn enemies pass the same inclusive range test, but they are added without a
			// coverage amount.
			if (progressionLevel >= this.m_spawnEnemies[j].m_maxCoverage.m_minLevel && progressionLevel <= this.m_spawnEnemies[j].m_maxCoverage.m_maxLevel)
			{
				levelSpec.AddSpawnEnemyType(this.m_spawnEnemies[j].m_enemySpec);
			}
		}
		levelSpec.m_enemyCoverage = this.m_enemyCoverage.Evaluate(progressionLevel);
		// The 0.05 floor is applied before the difficulty multiplier, so a multiplier below 1 can
		// still push the final coverage under 0.05.
		levelSpec.m_enemyCoverage = Mathf.Max(0.05f, levelSpec.m_enemyCoverage);
		levelSpec.m_timeBetweenRespawns = this.m_timeBetweenRespawns.Evaluate(progressionLevel);
		levelSpec.m_maxNumRespawns = this.m_maxNumRespawns.Evaluate(progressionLevel);
		UnityEngine.Debug.LogWarning("levelSpec.m_enemyCoverage=" + levelSpec.m_enemyCoverage + " DifficultySettings=" + DifficultySettings.Instance().m_enemyCoverage.Evaluate(difficulty));
		levelSpec.m_enemyCoverage *= DifficultySettings.Instance().m_enemyCoverage.Evaluate(difficulty);
		levelSpec.m_timeBetweenRespawns *= DifficultySettings.Instance().m_enemyRespawnTimeFactor.Evaluate(difficulty);
		// The cast truncates toward zero. For example, 3 respawns times 0.5 gives 1.5, which
		// becomes 1.
		levelSpec.m_maxNumRespawns = (int)((float)levelSpec.m_maxNumRespawns * DifficultySettings.Instance().m_enemyMaxNumRespawnsFactor.Evaluate(difficulty));
	}
}
