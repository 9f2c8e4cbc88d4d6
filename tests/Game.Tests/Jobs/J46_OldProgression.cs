using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J46_OldProgression : GameTest
{
	// The old game's data object: GameData with PlayerData and StatsData below it, and the level's spec.
	private static PlayerData CreateOldGameData()
	{
		GameObject root = new GameObject("GameData");
		root.active = false;
		root.AddComponent<GameData>();
		PlayerData player = Child(root, "PlayerData").AddComponent<PlayerData>();
		// One multiplier per reputation level, from 0 to 5.
		player.m_reputationMultiplier = new[] { 1.0f, 1.05f, 1.2f, 1.3f, 1.4f, 1.5f };
		Child(root, "StatsData").AddComponent<StatsData>();
		root.active = true;
		Create<LevelSpec>("LevelSpec", s => s.m_ModeType = eMode.RESCUE);
		return player;
	}

	[Fact]
	public void FinishedMissionPaysItsResultsAndMovesReputation()
	{
		PlayerData player = CreateOldGameData();
		int money = player.GetMoney();

		// all civilians saved and extracted: 2 x 3000 + 5000 complete success bonus, one reputation star up
		MissionResults results = new MissionResults(2, 2, 0, 0, 0f, 0f, true, true);
		// 11000 = 2 × 3000 + 5000.
		Assert.Equal(11000, results.m_moneyEarnt);
		GameData.Instance().MissionFinished(results);
		Assert.Equal(money + 11000, player.GetMoney());
		Assert.Equal(1, player.GetReputationLevel());

		// the next complete success pays the reputation bonus (the whole 5% of the primary money at one star)
		results = new MissionResults(1, 2, 0, 0, 0f, 0f, true, true);
		// These results are not finished, so money and reputation stay as they are. 150 is 5% of
		// 3000 at one star, and 3150 = 3000 + 150.
		Assert.Equal(150, results.m_reputationBonus);
		Assert.Equal(3150, results.m_moneyEarnt);

		// not extracted: a failure, no complete success bonus, and reputation drops back
		results = new MissionResults(1, 2, 0, 0, 0f, 0f, false, true);
		Assert.False(results.IsSuccess());
		GameData.Instance().MissionFinished(results);
		Assert.Equal(0, player.GetReputationLevel());
		// The failed mission still paid 3150: 3000 for the saved civilian plus the one-star bonus,
		// without the 5000 bonus.
		Assert.Equal(money + 11000 + 3150, player.GetMoney());
	}

	// MissionData under the old GameData (with the progression, difficulty and scene loader it uses), with a mission spec for each mode given.
	internal static MissionData CreateMissionData(int favelaMissions, int swampMissions, params eMode[] modes)
	{
		// The signal is registered before GameData and MissionData wake and use it.
		SigslotController.ResisterSignal("OnMissionFinished");
		GameObject root = new GameObject("GameData");
		// The root stays inactive until the mission specs are added, so MissionData wakes seeing
		// them all.
		root.active = false;
		root.AddComponent<GameData>();
		Child(root, "InGameProgressionData").AddComponent<InGameProgressionData>();
		Child(root, "DifficultySettings").AddComponent<DifficultySettings>();
		Child(root, "LoadScene").AddComponent<LoadScene>();
		GameObject data = Child(root, "MissionData");
		MissionData missions = data.AddComponent<MissionData>();
		// A flat curve from 0 to 30 gives the same mission count at any progression.
		missions.m_numFavelaMissionsProgression = AnimationCurve.Linear(0, favelaMissions, 30, favelaMissions);
		missions.m_numSwampMissionsProgression = AnimationCurve.Linear(0, swampMissions, 30, swampMissions);
		foreach (eMode mode in modes)
		{
			MissionSpec spec = Child(data, mode.ToString()).AddComponent<MissionSpec>();
			spec.m_mode = mode;
			// Empty enemy lists are enough for a spec to make missions.
			spec.m_enemies = new EnemyProgressionSpec[0];
			spec.m_spawnEnemies = new EnemyProgressionSpec[0];
		}
		root.active = true;
		return missions;
	}

	// MissionData fills the map from its mission specs.
	[Fact]
	public void MissionDataCreatesMissionsAndStartingOneAsksForItsLevel()
	{
		MissionData missions = CreateMissionData(2, 1, eMode.RESCUE, eMode.REINFORCEMENT);
		Run(0.1f);

		// Two favela missions (one per mode) and one swamp mission, each with its level spec kept out of sight until played.
		Assert.Equal(3, missions.GetNumMissions());
		// No level spec is in the scene before a mission is played.
		Assert.Null(Object.FindObjectOfType(typeof(LevelSpec)));
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));
		AvailableMission reinforcement = null;
		for (int i = 0; i < missions.GetNumMissions(); i++)
		{
			AvailableMission mission = missions.GetMission(i);
			Assert.Equal(mission.GetMode(), mission.m_levelSpec.m_ModeType);
			Assert.Equal(5, mission.m_levelSpec.m_numRooms);
			string[] scenes = mission.m_locale == eLocaleOld.FAVELA ? new[] { "DevTestLevel", "Favela_01", "Favela_ReinforcementLevel" } : new[] { "SwampLevel", "SwampLevel_Night", "Swamp_ReinforcementLevel" };
			Assert.Contains(mission.m_levelSpec.m_localeName, scenes);
			Assert.Equal(mission.GetMode() == eMode.REINFORCEMENT, mission.m_levelSpec.m_localeName.Contains("Reinforcement"));
			if (mission.m_locale == eLocaleOld.FAVELA && mission.GetMode() == eMode.REINFORCEMENT)
			{
				reinforcement = mission;
			}
		}
		// Two of the three missions are favela missions.
		Assert.Equal(2, new[] { 0, 1, 2 }.Count(i => missions.GetMission(i).m_locale == eLocaleOld.FAVELA));

		// Starting it goes through the empty scene to LoadLevel, where its level spec is put in the scene.
		missions.SetMission(reinforcement);
		missions.StartMission(false);
		Run(0.1f);
		// The scenes are requested in this order: the empty scene first, then LoadLevel.
		Assert.Equal(new[] { "EmptyScene", "LoadLevel" }, Engine.LevelsRequested.ToArray());
		LevelSpec level = (LevelSpec)Object.FindObjectOfType(typeof(LevelSpec));
		Assert.Equal("Favela_ReinforcementLevel", level.m_localeName);
		Assert.Equal(1, missions.GetNumPlays(eMode.REINFORCEMENT));

		// Back in the front end the played mission is gone and its mode, just played, is not offered again.
		Application.LoadLevel("Frontend");
		Run(0.1f);
		Assert.Equal(2, missions.GetNumMissions());
		Assert.DoesNotContain(Enumerable.Range(0, 2), i => missions.GetMission(i) == reinforcement || missions.GetMission(i).m_locale == eLocaleOld.FAVELA && missions.GetMission(i).GetMode() == eMode.REINFORCEMENT);
		Assert.Null(Object.FindObjectOfType(typeof(LevelSpec)));
	}
}
