/*
 * Holds search-and-repair tuning as one progression for how many enemies to spawn.
 */
using UnityEngine;


public class SearchAndRepairModeSpec : MonoBehaviour
{
	public IntLinearProgression m_numOfEnemiesToSpawn = new IntLinearProgression(7, 15, 0f, 20f);

	public SearchAndRepairModeSpec()
	{
	}
}
