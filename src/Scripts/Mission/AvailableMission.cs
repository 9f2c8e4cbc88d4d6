/*
 * Describes one offered mission by pairing mission and level specs; the getters read through the
 * specs, which must be set, and GetXPLevel floors progression 3.7 to 3.
 */
using UnityEngine;
using System.Xml.Serialization;


public class AvailableMission
{	
	public MissionSpec m_missionSpec = null;
	public LevelSpec m_levelSpec = null;
	public float m_progressionLevel = 0;
	public eLocaleOld m_locale;
	public int m_mapNodeIndex = -1;
	public int m_usedSeed = -1;
	
	public eMode GetMode()
	{
		return m_missionSpec.m_mode;
	}
	public int GetMoneyValue()
	{
		return m_levelSpec.GetTotalMoneyValue();
	}
	public int GetXPLevel()
	{
		return Mathf.FloorToInt( m_levelSpec.m_progressionLevel );
	}
	
	public float GetProgressionLevel()
	{
		return m_levelSpec.m_progressionLevel;
	}
}
