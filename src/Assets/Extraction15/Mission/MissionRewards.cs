/*
 * Holds the credit, research, zomberry and equipment-unlock rewards for a mission, and is marked
 * serializable so Unity can store authored values. A second constructor builds a scaled copy.
 * Calling Init and then MissionCreated replaces the zomberries and research points with amounts
 * from CalbemexPot and ResearchPot.
 */
using UnityEngine;


[System.Serializable]
public class MissionRewards
{
	/// <summary>
	/// Snapshot taken in Init, so MissionCreated can pass the authored value to ResearchPot after
	/// m_researchPoints has been overwritten.
	/// </summary>
	int m_authoredResearchPoints;

	public int m_credits;
	public int m_researchPoints;
	public int m_zomberries;
	public string m_equipmentUnlock = string.Empty;

	public MissionRewards()
	{
	}


	/// <summary>
	/// Scales each numeric reward and floors it, so 25 credits with factor 0.5 gives 12; the unlock
	/// is copied unchanged.
	/// </summary>
	public MissionRewards( MissionRewards max, float factor )
	{
		m_credits = Mathf.FloorToInt(max.m_credits * factor);
		m_researchPoints = Mathf.FloorToInt(max.m_researchPoints * factor);
		m_zomberries = Mathf.FloorToInt(max.m_zomberries * factor);
		m_equipmentUnlock = max.m_equipmentUnlock;
	}

	public void Init()
	{
		m_authoredResearchPoints = m_researchPoints;
	}

	public void MissionCreated()
	{
		m_zomberries = CalbemexPot.Instance().GetSideMissionReward();
		m_researchPoints = ResearchPot.Instance().GetSideMissionReward(m_authoredResearchPoints);
	}

	public bool IsUnlockMission()
	{
		return m_equipmentUnlock != string.Empty;
	}

	public bool HasRewards()
	{
		return ( m_credits > 0 || m_researchPoints > 0 || m_zomberries > 0 || IsUnlockMission() );
	}

}
