using UnityEngine;

public class GlobeProtectionMissionData : MonoBehaviour 
{
	public int m_numCredits; // scavenged not rewarded - not added to player during this mission type
	public int m_numZomberries; // calculated at start
	public int m_numResearchPoints; // calculated at start
	public float m_hoursToCollect = 0.5f; // max 1 hour

	int m_specIndex = -1;

	/*
	===============
	Init
	===============
	*/
	public void Init(int specIndex)
	{
		m_specIndex = specIndex;
	}

	/*
	===============
	GetIndex
	===============
	*/
	public int GetIndex()
	{
		return m_specIndex;
	}

	/*
	===============
	MissionStarted
	===============
	*/
	public void MissionStarted(GlobeLocationData location)
	{
		// calculate the currencies that this protection mission will reward ( researchPoints, zomberries )
		m_numZomberries = CalbemexPot.Instance().GetProtectionMissionReward();
		m_numResearchPoints = ResearchPot.Instance().GetProtectionMissionReward();
		location.SignUpForProtectionMission(m_specIndex, m_hoursToCollect);
	}

	/*
	===============
	MissionFinished
	===============
	*/
	public void MissionFinished(GlobeLocationData location)
	{
		// calculate the currencies that this protection mission will reward ( researchPoints, zomberries )
		m_numZomberries = CalbemexPot.Instance().GetProtectionMissionReward();
		m_numResearchPoints = ResearchPot.Instance().GetProtectionMissionReward();
		location.SignUpForProtectionMission(m_specIndex, m_hoursToCollect);
	}

	/*
	===============
	OnSaveTweaks
	===============
	*/
	void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath(name);
		profile.SerialiseValue("m_hoursToCollect", ref m_hoursToCollect);
		profile.SerialiseValue("m_numCredits", ref m_numCredits);
		profile.SerialiseValue("m_numZomberries", ref m_numZomberries);
		profile.SerialiseValue("m_numResearchPoints", ref m_numResearchPoints);
		profile.PopPath();
	}
	
	/*
	===============
	OnLoadTweaks
	===============
	*/
	void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath(name);
		profile.SerialiseValue("m_hoursToCollect", ref m_hoursToCollect);
		profile.SerialiseValue("m_numCredits", ref m_numCredits);
		profile.SerialiseValue("m_numZomberries", ref m_numZomberries);
		profile.SerialiseValue("m_numResearchPoints", ref m_numResearchPoints);
		profile.PopPath();
	}
}
