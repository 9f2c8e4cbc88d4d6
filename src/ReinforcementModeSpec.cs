/*
 * Holds reinforcement-mode tuning as progressions for soldier count, wave count, enemies per wave
 * and time between spawns.
 */
using UnityEngine;


public class ReinforcementModeSpec : MonoBehaviour
{
	public IntLinearProgression m_numOfSoldiers = new IntLinearProgression(3, 8, 0f, 20f);

	public IntLinearProgression m_numOfWaves = new IntLinearProgression(2, 6, 5f, 20f);

	public IntLinearProgression m_numEnemiesPerWaves = new IntLinearProgression(20, 30, 5f, 20f);

	/// <summary>
	/// Its first argument, 2, exceeds its second, 0.5, unlike the integer progressions above.
	/// </summary>
	public FloatLinearProgression m_timeBetweenSpawns = new FloatLinearProgression(2f, 0.5f, 5f, 20f);

	public ReinforcementModeSpec()
	{
	}
}
