/*
 * Serializable per-character data: a prefab and the maximum levels of four upgradeable stats.
 */
using UnityEngine;

[System.Serializable]
public class CharacterStats
{
	public GameObject 	m_characterPrefab = null;
	public int			m_maxArmorStat = 0;
	public int			m_maxSpeedStat = 0;
	public int			m_maxMeleeStat = 0;
	public int			m_maxGunSkillStat = 0;	
	
	
	public int GetTotalNumberOfUpgrades()
	{
		// Sum of the four maxima, for example 3+2+4+1 = 10.
		return m_maxArmorStat + m_maxSpeedStat + m_maxMeleeStat + m_maxGunSkillStat;	
	}
}
