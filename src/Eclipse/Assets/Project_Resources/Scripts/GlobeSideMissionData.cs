using UnityEngine;

public class GlobeSideMissionData : MonoBehaviour 
{
	public eMode			m_mode;
	public eLocale			m_locale;
	public eTimeOfDay		m_timeOfDay;
	public int				m_numMissionsToUnlock = 0;	// how many sidemissions are required to unlock this mission
	public float			m_expireHours = 0.5f;
	public MissionRewards	m_rewards = new MissionRewards();
	public float			m_infectionLevel = 1.0f;
	public string			m_description = string.Empty;
	public string			m_descriptionLocalizeTextID = string.Empty;

	// Settings
	int m_specIndex = -1;
	int		m_locationID = -1;
	float	m_remainingTime = -1;

	/*
	===============
	Init
	===============
	*/
	public void Init(int specIndex)
	{
		m_specIndex = specIndex;
		m_rewards.Init();
	}

	/*
	===============
	MissionStarted
	===============
	*/
	public void MissionStarted(int locationID)
	{
		m_locationID = locationID;
		m_remainingTime = MathUtils.HoursToSeconds(m_expireHours);

		// Called when a mission of this type has been created ( only mission types that are shared )
		m_rewards.MissionCreated();
	}

	/*
	===============
	MissionFinished
	===============
	*/
	public void MissionFinished()
	{
		m_locationID = -1;
		m_remainingTime = -1;
	}

	/*
	===============
	IsUnlockMission
	===============
	*/
	public bool IsUnlockMission()
	{
		return m_rewards.IsUnlockMission() || m_numMissionsToUnlock > 0;
	}


	/*
	===============
	IsMissionAvailable
	===============
	*/
	public bool IsMissionAvailable()
	{
		return m_locationID == -1;
	}

	/*
	===============
	GetRemainingTime
	===============
	*/
	public float GetRemainingTime()
	{
		return m_remainingTime;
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
	GetLocationID
	===============
	*/
	public int GetLocationID()
	{
		return m_locationID;
	}


	/*
	===============
	ApplyTimeLapse
	
	Reduce the current time and cancel the side mission once it
	runs out, unless a helicopter is on route to it.
	===============
	*/
	public void ApplyTimeLapse(float dt)
	{
		m_remainingTime -= dt;

		// if the time ran out and not helicopter on route, cancel side mission
		if (m_remainingTime < 0)
		{
			GlobeLocationData location = GlobeDataController.Instance().GetLocationData(m_locationID);
			if (!location.IsHelicopterOnRoute())
			{
				location.CancelSideMission();
			}
		}
	}

	/*
	===============
	SaveToProfile
	===============
	*/
	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_locationID", ref m_locationID);
		profile.SerialiseValue("m_remainingTime", ref m_remainingTime);

		profile.SerialiseValue("m_rewards.m_researchPoints", ref m_rewards.m_researchPoints);
		profile.SerialiseValue("m_rewards.m_zomberries", ref m_rewards.m_zomberries);
	}

	/*
	===============
	LoadFromProfile
	===============
	*/
	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_locationID", ref m_locationID);
		profile.SerialiseValue("m_remainingTime", ref m_remainingTime);

		profile.SerialiseValue("m_rewards.m_researchPoints", ref m_rewards.m_researchPoints);
		profile.SerialiseValue("m_rewards.m_zomberries", ref m_rewards.m_zomberries);
	}
	
	/*
	===============
	OnSaveTweaks
	===============
	*/
	void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath(name);
		profile.SerialiseValue("m_rewards.m_credits", ref m_rewards.m_credits);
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
		profile.SerialiseValue("m_rewards.m_credits", ref m_rewards.m_credits);
		profile.PopPath();
	}

	/*
	===============
	GetDescription
	===============
	*/
	public string GetDescription()
	{
		if (!string.IsNullOrEmpty(m_descriptionLocalizeTextID) && Localization.instance != null)
		{
			return Localization.instance.Get(m_descriptionLocalizeTextID);
		}
		return m_description;
	}
}
