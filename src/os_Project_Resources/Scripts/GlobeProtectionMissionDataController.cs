using UnityEngine;
using System.Collections.Generic;

public class GlobeProtectionMissionDataController : MonoBehaviour 
{
	GlobeProtectionMissionData[] m_missionSpecs;
	int m_nextMissionIndex;

	List<GlobeLocationData> m_activeMissions = new List<GlobeLocationData>();

	static GlobeProtectionMissionDataController g_instance = null;
	public static GlobeProtectionMissionDataController Instance()
	{
		return g_instance;
	}

	/*
	===============
	Awake
	===============
	*/
	void Awake()
	{
		g_instance = this;
		m_missionSpecs = gameObject.GetComponentsInChildren<GlobeProtectionMissionData>();
		System.Array.Sort( m_missionSpecs, GameObjectUtils.SortByName<GlobeProtectionMissionData> );
		for(int i = 0; i<m_missionSpecs.Length; ++i)
		{
			m_missionSpecs[i].Init(i);
		}
	}

	/*
	===============
	OnSaveProfile
	===============
	*/
	void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_nextMissionIndex", ref m_nextMissionIndex);
	}

	/*
	===============
	OnLoadProfile
	===============
	*/
	void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_nextMissionIndex", ref m_nextMissionIndex);
	}

	/*
	===============
	OnProfileUpdated
	===============
	*/
	void OnProfileUpdated()
	{
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();

		// build list of active missions
		m_activeMissions.Clear();
		foreach(GlobeLocationData location in locations)
		{
			if(location.IsProtectionMission())
			{
				m_activeMissions.Add(location);
			}
		}
	}

	/*
	===============
	CreateSignup
	
	Remove any failed signups so we dont try again
	==============
	*/
	public bool CreateSignup(ref List<GlobeLocationData> potentialLocations)
	{
		while(potentialLocations.Count > 0)
		{
			int index = Random.Range(0, potentialLocations.Count);

			if( CreateSignup(potentialLocations[index]) )
			{
				return true;
			}

			potentialLocations.RemoveAt(index);
		}

		return false;
	}

	/*
	===============
	GetNextMission

	Get the next mission spec that is free to be used ( null 
	if none is returned )
	
	==============
	*/
	GlobeProtectionMissionData GetNextMission()
	{
		float totalSecondsLeft = TimeData.Instance().GetTimeRemaining();

		if (m_activeMissions.Count == m_missionSpecs.Length)
		{
			return null;
		}

		if (m_nextMissionIndex >= m_missionSpecs.Length)
		{
			m_nextMissionIndex = 0;
		}

		//find mission which isn't already added and search ahead
		while(IsMissionUsed(m_missionSpecs[m_nextMissionIndex]))
		{
			m_nextMissionIndex ++;
			if (m_nextMissionIndex >= m_missionSpecs.Length)
			{
				return null;
			}
		}

		GlobeProtectionMissionData nextMission = m_missionSpecs[m_nextMissionIndex];

		if(nextMission.m_hoursToCollect < MathUtils.SecondsToHours(totalSecondsLeft) + 0.25f)
		{
			m_nextMissionIndex ++;
			return nextMission;
		}

		return null;
	}

	/*
	===============
	IsMissionUsed
	===============
	*/
	bool IsMissionUsed(GlobeProtectionMissionData mission)
	{
		foreach (GlobeLocationData location in m_activeMissions)
		{
			if (location.GetProtectionMissionSpecIndex() == mission.GetIndex())
			{
				return true;
			}
		}
		return false;
	}

	/*
	===============
	CreateSignup
	
	Returns true if we create a signup for the passed location
	
	Setup a signup for the given location / GlobeLocationData
	It will be marked as a protection mission, the reward will be marked
	and the timer ( based on length of mission will be setup )
	==============
	*/
	public bool CreateSignup(GlobeLocationData location)
	{
		if (location.IsAvailableForProtectionMission())
		{
			GlobeProtectionMissionData mission = GetNextMission();

			if(mission != null)
			{
				mission.MissionStarted(location);

				// add this mission to the tracking array
				m_activeMissions.Add(location);
				return true;
			}
		}
		return false;
	}

	/*
	===============
	GetMissionSpec
	===============
	*/
	public GlobeProtectionMissionData GetMissionSpec(int specIndex)
	{
		return m_missionSpecs[specIndex];
	}

	/*
	===============
	GetNumActiveMissions
	===============
	*/
	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}

	/*
	===============
	GetActiveMission
	===============
	*/
	public GlobeLocationData GetActiveMission(int i)
	{
		return m_activeMissions[i];
	}
	
	/*
	===============
	OnMissionFinished
	===============
	*/
	public void OnMissionFinished(GlobeLocationData location)
	{
		// remove this mission from the tracking array
		m_activeMissions.Remove(location);
	}
}
