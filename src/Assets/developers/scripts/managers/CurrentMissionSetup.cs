/*
 * Holds the settings of the mission about to run and builds its LevelSpec from them. Init stores
 * everything, then SetupLevelSpec derives difficulty from progression plus a squad-size curve and
 * enemy progression from the infection level. It hands these to the MissionSpec, then lets
 * listeners and LevelSpecMod children on the mission data adjust the spec. Enemy progression and
 * soldiers must be set before Init to count. Finish clears the per-mission state afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class CurrentMissionSetup : MonoBehaviour {

	public MissionRewards m_rewards;

	/// <summary>
	/// -1 until Init supplies a real location and helicopter.
	/// </summary>
	private int m_locationID = -1;
	private int m_helicopterID = -1;
	private eMode m_mode = eMode.EXTERMINATE;
	private eLocale m_locale = eLocale.LEVEL_CIRCLE_SLAUGHTERHOUSE;
	private eTimeOfDay m_time = eTimeOfDay.DAY;
	private MissionSpec m_missionSpec = null;
	private List<SoldierData> m_soldiers = new List<SoldierData>(4);

	private float m_minEnemyProgression = 0.0f;
	private float m_maxEnemyProgression = 1.0f;

	private float m_infectionLevel = 1.0f;
	private GameObject m_missionData;

	public int m_numSoldiersForMaxSquadPower = 2;
	public float m_weaponCostForMaxFirepower = 40.0f;
	public float m_firepowerEffectRatio = 0.5f;
	public float m_maxHealthLoss = 1.0f;
	public float m_minHealthLoss = 0.2f;
	public int m_minXPPerLevel = 100;
	public int m_maxXPPerLevel = 1000;

	//exposed funtions
	private static CurrentMissionSetup g_instance = null;
	public static CurrentMissionSetup Instance() {
		return g_instance;
	}

	void Awake() {
		g_instance = this;
	}

	/// <summary>
	/// Order matters: SetupLevelSpec reads m_soldiers.Count and the enemy progression range as they
	/// stand at this call.
	/// </summary>
	public void Init(int locationID, int helicopterID, eLocale locale, eMode mode, eTimeOfDay time, MissionSpec missionSpec, float infectionLevel, GameObject missionData, MissionRewards rewards) {
		m_mode = mode;
		m_locale = locale;
		m_locationID = locationID;
		m_missionSpec = missionSpec;
		m_time = time;
		m_infectionLevel = infectionLevel;
		m_helicopterID = helicopterID;
		m_rewards = rewards;
		m_missionData = missionData;
		SetupLevelSpec();
	}

	public void SetEnemyProgression(float minEnemyProgression, float maxEnemyProgression) {
		m_minEnemyProgression = minEnemyProgression;
		m_maxEnemyProgression = maxEnemyProgression;
	}

	public void SetInfectionLevel(float level) {
		m_infectionLevel = level;
	}

	public bool IsUnlockMission() {
		return m_rewards != null && m_rewards.IsUnlockMission();
	}

	public eMode GetMode() {
		return m_mode;
	}

	public float GetInfectionLevel() {
		return m_infectionLevel;
	}

	public GlobeLocationData GetLocation() {
		return GlobeDataController.Instance ().GetLocationData (m_locationID);
	}

	public eLocale GetLocale() {
		return m_locale;
	}

	public int GetHeloicopterID() {
		return m_helicopterID;
	}

	public void AddSoldier(SoldierData soldier) {
		m_soldiers.Add (soldier);
	}	

	public int GetNumSoldiers() {
		return m_soldiers.Count;
	}

	public SoldierData GetSoldier(int i) {
		return m_soldiers [i];
	}

	public GameObject GetMissionData() {
		return m_missionData;
	}

	public void Simulate () {
		// Only resets the results singleton; nothing is simulated here.
		CurrentMissionResults results = CurrentMissionResults.Instance ();
		results.Clear ();
	}

	//cleanup
	public void Finish () {
		m_soldiers.Clear ();
		// -1 marks that no mission is set up, as opposed to the default of 1.
		m_infectionLevel = -1.0f;
		m_rewards = null;
		m_missionData = null;
	}

	public LevelSpec GetLevelSpec() {
		return gameObject.GetComponent<LevelSpec> ();
	}

	//private functions
	private void SetupLevelSpec() {
		LevelSpec levelSpec = gameObject.GetComponent<LevelSpec> ();
		float sideMissionExtra = InGameProgressionData.Instance ().GetDifficulty ();
		// Uses the squad size at Init time; the sum is clamped to 0..1 below.
		sideMissionExtra += DifficultySettings.Instance ().m_numSoldiersToExtraDifficulty.Evaluate (m_soldiers.Count);

		sideMissionExtra = Mathf.Clamp01 (sideMissionExtra);

		// Example: progression 0.2..0.8 at infection 0.5 gives 0.5.
		m_missionSpec.SetupLevelSpec (ref levelSpec, Mathf.Lerp (m_minEnemyProgression, m_maxEnemyProgression, m_infectionLevel), sideMissionExtra, m_infectionLevel);
		// Other components on this object may modify the spec before the mission data's mods run.
		gameObject.SendMessage ("UpdateLevelSpec", levelSpec);

		if (m_missionData != null) {
			LevelSpecMod[] mods = m_missionData.GetComponentsInChildren<LevelSpecMod> ();
			foreach(LevelSpecMod mod in mods) {
				mod.UpdateLevelSpec(levelSpec);
			}
		}
		// Set last, so nothing above can overwrite the scene name.
		levelSpec.m_localeName = LocaleHelper.GetLocaleSceneName (m_locale, m_mode, m_time);
	}
}
