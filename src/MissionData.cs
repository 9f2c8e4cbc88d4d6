/*
 * Keeps the set of missions the player can pick from and decides which one is loaded next.
 * GenerateMissions rebuilds that set. It offers locale teasers first, then a mixed post-boss set,
 * and otherwise per-locale counts read from animation curves, choosing mission specs that favour
 * modes played less often lately. CreateMission turns a spec into an inactive LevelSpec child
 * object. SetMission and StartMission pick and load a mission, and OnLevelWasLoaded clones its
 * spec when the level scene loads and regenerates the set when the frontend returns. Success
 * streaks, teaser flags and recent-mode history persist across these calls and steer the next
 * generation.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionData : MonoBehaviour
{
	/// <summary>
	/// Counts successful missions in a row: a failure, a quit or a boss win resets it, and
	/// StartMission needs it above 3 to send the player to the boss level.
	/// </summary>
	private int m_missionsSinceLastBossLevel = 0;
	
	private bool m_playedSwampTeaser = false;
	private bool m_playedPrisonTeaser = false;

	private bool m_completedBossLevel = false;
	private bool m_completedTutorial = false;
	
	private bool m_isNextMissionSwampTeaser = false;
	private bool m_isNextMissionPrisonTeaser = false;
	
	public AnimationCurve m_numFavelaMissionsProgression = new AnimationCurve();
	public AnimationCurve m_numSwampMissionsProgression	= new AnimationCurve();
	public AnimationCurve m_numPrisonMissionsProgression = new AnimationCurve();
	
	public int m_swampTeaserLevel = 4;
	public int m_prisonTeaserLevel = 10;

	/// <summary>
	/// Chosen by SetMission; ClearMissions, the frontend reload and generation outside the teaser
	/// and boss branches set it back to null.
	/// </summary>
	private AvailableMission		m_currentMission = null;
	
	/// <summary>
	/// Lifetime play counts indexed by eMode cast to int, reported by GetNumPlays.
	/// </summary>
	private int[]					m_numModePlays = new int[6];
	/// <summary>
	/// Rolling window of recently started modes; callers drop the oldest entry when Count reaches
	/// Capacity, so the list holds at most five and the capacity does not grow.
	/// </summary>
	private List<eMode>				m_lastPlayedMissions = new List<eMode>(5);

	private List<AvailableMission> m_missions = new List<AvailableMission>(32);
	
	/// <summary>
	/// Rows are indexed by eLocaleOld cast to int, and CreateMission picks one column of the row at
	/// random.
	/// </summary>
	private readonly string[,] g_localeNames = {
		{ "DevTestLevel", "Favela_01" }, 
		{ "SwampLevel", "SwampLevel_Night" }, 
		{ "PrisonLevel", "PrisonLevel" } };	
	
	private readonly string[] g_reinforcementLocaleNames = {
		"Favela_ReinforcementLevel", "Swamp_ReinforcementLevel", "Prison_ReinforcementLevel" };
		
	private bool m_isReady = false;
	
	
    private void Awake()
    {	
		for (int i = 0; i < m_numModePlays.Length; i++)
		{
			m_numModePlays[i] = 0;
		}	
    }

    private void Start () 
	{	
		// Rebuilds a level spec for each mission already in the list before the first generation.
		foreach(AvailableMission mission in m_missions)
		{
			CreateMission(mission, mission.m_locale, mission.m_progressionLevel, mission.m_missionSpec);
		}

		GenerateMissions();
		m_isReady = true;
	}	
	
	public bool IsReady()
	{
		return m_isReady;
	}
	
	public bool IsNextMissionSwampTeaser()
	{
		return m_isNextMissionSwampTeaser;
	}
	
	public bool IsNextMissionPrisonTeaser()
	{
		return m_isNextMissionPrisonTeaser;
	}
	
	private void CreateTeaserLevel(eLocaleOld locale, eMode mode, float playerLevel)
	{
		MissionSpec missionSpec = GetMissionSpecByMode(mode, playerLevel);	
				
		AvailableMission mission = new AvailableMission();
		mission.m_mapNodeIndex = -1;
			
		CreateMission(mission, locale, playerLevel, missionSpec); 			
	}	
	
	private void CreateMarketingMissions()
	{
		// The marketing build always shows the same fixed grid of four modes across three locales,
		// each at its own progression level.
		ClearMissions();
	
		{
			CreateTeaserLevel(eLocaleOld.FAVELA, eMode.RESCUE, 1);
			CreateTeaserLevel(eLocaleOld.SWAMP, eMode.RESCUE, 20);
			CreateTeaserLevel(eLocaleOld.PRISON, eMode.RESCUE, 11);
			
			CreateTeaserLevel(eLocaleOld.FAVELA, eMode.ESCORT, 10);
			CreateTeaserLevel(eLocaleOld.SWAMP, eMode.ESCORT, 5);
			CreateTeaserLevel(eLocaleOld.PRISON, eMode.ESCORT, 17);
			
			CreateTeaserLevel(eLocaleOld.FAVELA, eMode.REPAIR, 20);
			CreateTeaserLevel(eLocaleOld.SWAMP, eMode.REPAIR, 8);
			CreateTeaserLevel(eLocaleOld.PRISON, eMode.REPAIR, 15);
			
			CreateTeaserLevel(eLocaleOld.FAVELA, eMode.EXTERMINATE, 3);
			CreateTeaserLevel(eLocaleOld.SWAMP, eMode.EXTERMINATE, 12);
			CreateTeaserLevel(eLocaleOld.PRISON, eMode.EXTERMINATE, 20);
		}
	}
	
	private void GenerateMissions()
	{	
		if(GameData.IsMarketingBuild())
		{
			CreateMarketingMissions();
			return;
		}
		
		float progressionLevel =  InGameProgressionData.Instance().GetProgressionLevel();
		m_isNextMissionSwampTeaser = false;
		m_isNextMissionPrisonTeaser = false;
		// Swamp takes priority over prison; each teaser keeps replacing the whole list until
		// OnMissionFinished marks it played.
		if (!m_playedSwampTeaser && progressionLevel >= m_swampTeaserLevel)
		{
			ClearMissions();
			CreateTeaserLevel(eLocaleOld.SWAMP, eMode.RESCUE, progressionLevel);
			m_isNextMissionSwampTeaser = true;
		}		
		else if (!m_playedPrisonTeaser && progressionLevel >= m_prisonTeaserLevel)
		{
			ClearMissions();
			CreateTeaserLevel(eLocaleOld.PRISON, eMode.ESCORT, progressionLevel);
			m_isNextMissionPrisonTeaser = true;
		}		
		else if (m_completedBossLevel)
		{
			ClearMissions();
			
			// One level from each locale per mode
			for (int i = 0; i < 3; i++)
			{	
				// Casts 0 to 2 to a locale, giving 12 missions: four modes in each of three
				// locales.
				CreateTeaserLevel((eLocaleOld) i, eMode.ESCORT, 	progressionLevel);
				CreateTeaserLevel((eLocaleOld) i, eMode.REPAIR, 	progressionLevel);
				CreateTeaserLevel((eLocaleOld) i, eMode.RESCUE, 	progressionLevel);
				CreateTeaserLevel((eLocaleOld) i, eMode.EXTERMINATE,progressionLevel);
			}
		}
		else
		{
			// Get rid of old levels
			for (int i = m_missions.Count - 1; i >= 0; i--)
			{
				// Prunes missions that have fallen behind, e.g. at level 5 any mission created
				// below level 4 is destroyed; newer ones stay and count against each locale's
				// target.
				if (m_missions[i].m_progressionLevel < (progressionLevel - 1))
				{
					Destroy(m_missions[i].m_levelSpec.gameObject);
					m_missions.RemoveAt(i);	
				}	
			}
			

			m_currentMission = null;
			List<MissionSpec> availableMissions = GetAvailableMissionSpecs(progressionLevel);
			
			// Prison is a special case
			GenerateMissionsFromLocale(m_numPrisonMissionsProgression, availableMissions, eLocaleOld.PRISON);		

			// After a while, fuck shit up!
			if (progressionLevel > 14)
			{
				// Above level 14 a coin flip decides whether swamp or favela gets the next pick of
				// the remaining specs.
				if (Random.Range(0, 2) == 0)
				{
					GenerateMissionsFromLocale(m_numSwampMissionsProgression, availableMissions, eLocaleOld.SWAMP);
					GenerateMissionsFromLocale(m_numFavelaMissionsProgression, availableMissions, eLocaleOld.FAVELA);
				}
				else
				{
					GenerateMissionsFromLocale(m_numFavelaMissionsProgression, availableMissions, eLocaleOld.FAVELA);
					GenerateMissionsFromLocale(m_numSwampMissionsProgression, availableMissions, eLocaleOld.SWAMP);
				}
			}
			else
			{
				// First few missions
				GenerateMissionsFromLocale(m_numSwampMissionsProgression, availableMissions, eLocaleOld.SWAMP);
				GenerateMissionsFromLocale(m_numFavelaMissionsProgression, availableMissions, eLocaleOld.FAVELA);
			}
		}
	}
	
	private List<MissionSpec> GetAvailableMissionSpecs(float progressionLevel)
	{
		// Includes only specs whose minimum level the player has reached.
		List<MissionSpec> availableMissions = new List<MissionSpec>(gameObject.GetComponentsInChildren<MissionSpec>());
		for (int i = availableMissions.Count - 1; i >= 0; i--)
		{
			if (progressionLevel < availableMissions[i].m_creationBias.m_minLevel)
			{
				availableMissions.RemoveAt(i);
			}			
		}
		
		int[] modesPlayed = new int[6];
		foreach (eMode mode in m_lastPlayedMissions)
		{
			modesPlayed[(int) mode]++;
		}
		
		// Sorts most recently played modes to the front: the comparer returns 1 when a has fewer
		// recent plays, placing it after b.
		availableMissions.Sort
		(
			delegate(MissionSpec a, MissionSpec b)
			{
				int aModePlays = modesPlayed[(int) a.m_mode];
				int bModePlays = modesPlayed[(int) b.m_mode];
				
				if (aModePlays < bModePlays)
				{
					return 1;
				}
				else if (bModePlays < aModePlays)
				{
					return -1;
				}
				
				return 0;
			} 
		);
		
		if (availableMissions.Count > 1)
		{
			// With a full history of 5, halfRange is 2, so any mode that leads the list with 3 or
			// more recent plays is stripped off, though at least one spec always remains.
			int halfRange = m_lastPlayedMissions.Count / 2;
			
			// If half or more of the available missions are over-played then only keep the least played ones
			while (availableMissions.Count > 1 && modesPlayed[(int) availableMissions[0].m_mode] > halfRange)
			{
				availableMissions.RemoveAt(0);
			}
		}
		
		// Make sure all games have the same number of tries for any given mode.
		int availableMissionCount = availableMissions.Count;
		// Pads by appending copies of the surviving specs until there are at least 4, e.g. 1 spec
		// becomes 4 entries and 3 specs become 6, so a spec can be picked more than once.
		while (availableMissions.Count < 4)
		{				
			for (int i = availableMissionCount - 1; i >= 0 ; i--)
			{
				availableMissions.Add(availableMissions[i]);
			}	
		}
		
		return availableMissions;
	}
	
	private void GenerateMissionsFromLocale
	(
		AnimationCurve 			missionsProgression, 
		List<MissionSpec>		availableMissions,
		eLocaleOld                   locale
	)
	{
		float progressionLevel = InGameProgressionData.Instance().GetProgressionLevel();
		int missionCount = 0;
		foreach (AvailableMission mission in m_missions)
		{
			if (mission.m_locale == locale)
			{	
				missionCount++;
			}	
		}
		
		// The curve gives the target count for this locale at the current level, and existing
		// missions there are subtracted: a value of 2.6 rounds to 3, and with one mission already
		// present 2 are created. A zero or negative result creates none.
		int missionsToCreate = Mathf.RoundToInt(missionsProgression.Evaluate(progressionLevel)) - missionCount;
		for (int i = 0; i < missionsToCreate; i++)
		{
			AvailableMission mission = new AvailableMission();
			mission.m_mapNodeIndex = -1;

			MissionSpec missionSpec = GetRandomMissionSpec(locale, availableMissions);
			// A null spec means every mode left is already used in this locale, so that slot stays
			// empty.
			if (missionSpec != null)
			{	
				CreateMission(mission, locale, progressionLevel, missionSpec);
				// Removes only one copy, so padded duplicates can still serve another locale.
				availableMissions.Remove(missionSpec);
			}
		}
	}
	
	private bool IsMissionAvailable(MissionSpec spec, eLocaleOld locale)
	{
		foreach (AvailableMission mission in m_missions)
		{
			// Returns true when the locale already has a mission of this mode;
			// GetRandomMissionSpec uses it to exclude such specs.
			if (mission.m_missionSpec.m_mode == spec.m_mode && locale == mission.m_locale)
			{	
				return true;
			}	
		}
		
		return false;
	}
	
	private MissionSpec GetMissionSpecByMode(eMode mode, float progressionLevel)
	{
		// Returns the first child spec with a matching mode, or null when there is none.
		MissionSpec[] specs = gameObject.GetComponentsInChildren<MissionSpec>();
		foreach (MissionSpec spec in specs)
		{
			if (spec.m_mode == mode)
			{
				return spec;
			}
		}
		
		return null;
	}
	
	private MissionSpec GetRandomMissionSpec(eLocaleOld locale, List<MissionSpec> availableMissions)
	{
		List<MissionSpec> uniqueMissions = new List<MissionSpec>(availableMissions);
		for (int i = uniqueMissions.Count - 1; i >= 0; i--)
		{
			if (IsMissionAvailable(uniqueMissions[i], locale)	)
			{
				uniqueMissions.RemoveAt(i);
			}
		}
		
		if (uniqueMissions.Count == 0)
		{
			return null;
		}

		int rand = Random.Range(0, uniqueMissions.Count);
		return uniqueMissions[rand];
	}
	
	public void CreateMission
	(	
		AvailableMission 	mission, 
		eLocaleOld 				locale, 
		float 				progressionLevel,
		MissionSpec 		missionSpec
	)
	{	
		// Calling this again on an existing mission, as Start does, replaces its old level spec.
		if (mission.m_levelSpec != null)
		{
			Destroy(mission.m_levelSpec.gameObject);
		}
		
		// Kept inactive under the mission data until the mission's level is loaded
		GameObject levelSpecObject = new GameObject("LevelSpec");
		levelSpecObject.transform.parent = transform;
		levelSpecObject.active = false;
		
		LevelSpec levelSpec = levelSpecObject.AddComponent<LevelSpec>();
		missionSpec.SetupLevelSpec(ref levelSpec, progressionLevel, InGameProgressionData.Instance().GetDifficulty(), 1.0f);
		levelSpec.m_locale = locale;
		// Reinforcement missions use a fixed scene per locale; other modes pick one of the
		// locale's two scene names at random.
		if (missionSpec.m_mode == eMode.REINFORCEMENT)
		{
			levelSpec.m_localeName = g_reinforcementLocaleNames[(int) locale];
		}
		else
		{
			levelSpec.m_localeName = g_localeNames[(int) locale, Random.Range(0, g_localeNames.GetLength(1))];
		}
		
		mission.m_missionSpec = missionSpec;
		mission.m_levelSpec = levelSpec;
		mission.m_locale = locale;
		mission.m_progressionLevel = progressionLevel;
		// Guards against duplicate entries when an existing mission is rebuilt.
		if (!m_missions.Contains(mission))
		{
			m_missions.Add(mission);
		}
	}

	private void OnLevelWasLoaded(int level) 
	{
		if (Application.loadedLevelName == "LoadLevel")
		{
			// Reseeding with the seed stored by SetMission makes a restart of the same mission
			// generate the same way.
			Random.seed = m_currentMission.m_usedSeed;	
			// Clones the inactive template and activates the clone, leaving the template intact so
			// a restart can clone it again.
			GameObject levelSpecObject = (GameObject) Instantiate(m_currentMission.m_levelSpec.gameObject);	
			levelSpecObject.active = true;
			
			GameData.Instance().MissionStarted();
		}
		else if (Application.loadedLevelName == "Frontend")
		{
			// Back at the frontend the finished mission is dropped and its template destroyed
			// before a new set is generated.
			m_missions.Remove(m_currentMission);
			if (m_currentMission != null)
			{
				Destroy(m_currentMission.m_levelSpec.gameObject);
			}
			m_currentMission = null;
			
			GenerateMissions();
		}
	}

	public void SetMission(AvailableMission mission)
	{
		m_currentMission = mission;
		// The seed is drawn once per selection and reused for every load of this mission.
		m_currentMission.m_usedSeed = Random.Range(int.MinValue, int.MaxValue);
			
		if (GameData.IsMarketingBuild())
		{
			SetupMarketingBuildMission();
		}
	}
	
	private void SetupMarketingBuildMission()
	{
		PlayerData playerData = GameData.GetPlayerData();
		playerData.DebugSetProgressionLevel(m_currentMission.GetProgressionLevel(), 0);
		GameData.GetCharacterData().DebugUpgradeCharacter(playerData.GetLevel());
		
		float normLevel = playerData.GetNormalisedProgressionLevel();
		// Maps normalised level to a weapon tier from 0 to 4, e.g. 0.5 gives 2 and 1.0 gives 5,
		// clamped to 4.
		int index = Mathf.Min(Mathf.FloorToInt(normLevel * 5f), 4);
		
		string[] primaryGuns = { "FAMAS", "AK47", "M4A1", "G36", "MG4" };
		string[] secondaryGuns = { "G18", "DesertEagle", "MiniUzi", "G36", "Striker" };
		
		Inventory inventory = GameData.GetInventory();
		inventory.SetPrimaryGun(primaryGuns[index]);
		inventory.SetSecondaryGun(secondaryGuns[index]);
		
		inventory.SetSpecial1("SentryGun");
		UnlockableEquipment equipment = inventory.GetSpecial1();
		// RequireReceiver makes Unity log an error if the equipment has no DebugMaxOut handler.
		equipment.SendMessage("DebugMaxOut", normLevel, SendMessageOptions.RequireReceiver);
		
		inventory.SetSpecial2("Droid");
		equipment = inventory.GetSpecial2();
		equipment.SendMessage("DebugMaxOut", normLevel, SendMessageOptions.RequireReceiver);
		
		inventory.SetSpecial3("MissileDrone");
		equipment = inventory.GetSpecial3();
		equipment.SendMessage("DebugMaxOut", normLevel, SendMessageOptions.RequireReceiver);
		
		inventory.SetSpecial4("defectantDrone");
		equipment = inventory.GetSpecial4();
		equipment.SendMessage("DebugMaxOut", normLevel, SendMessageOptions.RequireReceiver);
	}
				
	public void StartMission(bool isRestart)
	{
		if (GameData.IsMarketingBuild())
		{
			LoadScene.Instance().LoadLevel("LoadLevel");
			return;
		}
		
		// Bossy bossy time
		if (!m_completedBossLevel && InGameProgressionData.Instance().GetProgressionLevel() >= 19.5f && m_missionsSinceLastBossLevel > 3)
		{
			LoadScene.Instance().LoadLevel("LoadBossLevel");
		}
		else
		{
			m_numModePlays[(int) m_currentMission.GetMode()]++;
			
			// Keeps the recent-mode window at five entries by discarding the oldest first.
			if (m_lastPlayedMissions.Count == m_lastPlayedMissions.Capacity)
			{
				m_lastPlayedMissions.RemoveAt(0);
			}
			m_lastPlayedMissions.Add(m_currentMission.GetMode());
			
			LoadScene.Instance().LoadLevel("LoadLevel");
		}
	}
	
	
	public void RestartMission()
	{
		GameData.Instance().MissionRestarted();

		// This is a hack
		if (WorldGrid.Instance())
		{
			// Deactivates the current world grid before reloading the same scene.
			WorldGrid.Instance().gameObject.active = false;
		}			
		LoadScene.Instance().LoadLevel(Application.loadedLevelName);
	}

	public void OnQuitMission()
	{
		m_missionsSinceLastBossLevel = 0;
		m_completedTutorial = true;
	}

	public int GetNumMissions()
	{
		return m_missions.Count;
	}

	public AvailableMission GetMission(int i)
	{
		return m_missions[i];
	}
	
	public AvailableMission GetCurrentMission()
	{
		return m_currentMission;
	}

	
	public int GetNumPlays(eMode mode)
	{
		return m_numModePlays[(int) mode];
	}
	
	private void ClearMissions()
	{
		for (int i = 0; i < m_missions.Count; i++)
		{
			// Destroys each mission's level spec template along with the list entry, so no orphan
			// inactive objects remain under this object.
			Destroy(m_missions[i].m_levelSpec.gameObject);
		}
		m_missions.Clear();
		
		m_currentMission = null;
	}

	private void OnMissionFinished(MissionResults results)
	{
		if (results.IsSuccess())
		{
			m_missionsSinceLastBossLevel++;
		}
		else
		{
			m_missionsSinceLastBossLevel = 0;
		}
		
		// Each teaser counts as played once a mission finishes while its flag is set, whether or
		// not that mission succeeded.
		if (m_isNextMissionSwampTeaser)
		{
			m_playedSwampTeaser = true;
		}
		
		if (m_isNextMissionPrisonTeaser)
		{
			m_playedPrisonTeaser = true;
		}
	}
	
	public void OnBossMissionSuccessfull()
	{
		m_missionsSinceLastBossLevel = 0;
		m_completedBossLevel = true;
	}

	public void OnCompletedTutorial()
	{
		m_completedTutorial = true;
	}
	
	public bool HasCompletedTutorial()
	{
		return m_completedTutorial;
	}

	public void OnResetProfile()
	{
		// Returns every piece of progression state to its starting values and then builds a fresh
		// mission set.
		for (int i = 0; i < m_numModePlays.Length; i++)
		{
			m_numModePlays[i] = 0;
		}
		
		m_missionsSinceLastBossLevel = 0;
		
		m_completedBossLevel = false;
		m_completedTutorial = false;
		
		m_playedSwampTeaser = false;
		m_playedPrisonTeaser = false;
		
		m_lastPlayedMissions.Clear();
		
		ClearMissions();
		GenerateMissions();
	}
	
	public void DebugCompleteCurrentMission()
	{
		if (m_currentMission != null)
		{
			// Records the mode in the recent history as StartMission does, but leaves lifetime
			// play counts unchanged, then replaces the whole set.
			if (m_lastPlayedMissions.Count == m_lastPlayedMissions.Capacity)
			{
				m_lastPlayedMissions.RemoveAt(0);
			}
			m_lastPlayedMissions.Add(m_currentMission.GetMode());
		}
		
		ClearMissions();
		GenerateMissions();
	}
	
	/// <summary>
	/// Serializable so its fields can be edited in the Unity inspector.
	/// </summary>
	[System.Serializable]
	public class EnemyProgression
	{
		public EnemySpec		m_enemySpec;
		public IntCurveProgression	m_maxNumToSpawn = new IntCurveProgression();
	}
}
