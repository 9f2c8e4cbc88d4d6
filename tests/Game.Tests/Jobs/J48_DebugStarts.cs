/*
 * Tests the debug and editor start paths. Editor-only boot components remove themselves on the
 * device, and DebugLoadLevel asks for the data scene when it is missing. Given that data and the
 * boot flow, an auto start equips the squad and sets up the mission before asking for the mission
 * level. QuitLevelWhenReady returns to the debug level once the world grid has been ready for
 * twenty seconds, and LoadMarketingLevel creates GameData only once.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J48_DebugStarts : GameTest
{
	[Fact]
	public void EditorBootsStandAsideOnTheDeviceAndTheDebugLevelAsksForTheGameData()
	{
		// On the device (Android) the editor-only starts remove themselves and load nothing.
		DebugBootFrontEnd bootFrontEnd = Create<DebugBootFrontEnd>("DebugBootFrontEnd");
		DebugBootMission bootMission = Create<DebugBootMission>("DebugBootMission");
		Run(0.1f);
		// Unity's overloaded == reports a destroyed object as null, even though the test still
		// holds the reference.
		Assert.True(bootFrontEnd == null);
		Assert.True(bootMission == null);
		Assert.Empty(Engine.LevelsRequested);

		// The debug level asks for the game's data scene when it isn't there, and waits for it.
		Create<DebugLoadLevel>("DebugLoadLevel", d => { d.m_autoStartLevel = true; d.m_quitLevelOnceLoaded = true; });
		// After 0.5 s only the data scene has been asked for, and no QuitLevelWhenReady exists yet
		// even though m_quitLevelOnceLoaded is set.
		Run(0.5f);
		Assert.Equal(new[] { "ExtractionData15" }, Engine.LevelsRequested.ToArray());
		Assert.Null(Object.FindObjectOfType(typeof(QuitLevelWhenReady)));
	}

	[Fact]
	public void AutoStartEquipsTheSquadAndAsksForTheMissionLevel()
	{
		// ExtractionData15's objects the debug start reads: roster (soldier prefab with its stats), stages, specs, mission setup.
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		GameObject soldier = new GameObject("Soldier");
		// The prefab root is activated only after its stat children and its registration are in
		// place.
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		// One stat child for each of the first five eSoldierStat values, each named and typed by
		// casting the index.
		for (int i = 0; i < 5; ++i)
		{
			Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>().m_type = (eSoldierStat)i;
		}
		Engine.RegisterPrefab("Test/Soldier", soldier);
		soldier.active = true;
		Create<SoldierRoster>("SoldierRoster", r => r.m_soldierPrefab = soldier, data.transform);
		GameObject stage = new GameObject("Stage2");
		Engine.RegisterPrefab("Stage2", stage);
		// Stage index 1 picks this registered Stage2, and after the start the state object is
		// expected to hold a child named Stage2.
		GameStateDataController state = Create<GameStateDataController>("GameState", g => g.m_stages = new[] { new GameObject("Stage1"), stage }, data.transform);
		Create<InGameProgressionData>("Progression", null, data.transform);
		Create<DifficultySettings>("Difficulty", null, data.transform);
		MissionSpecController specs = Create<MissionSpecController>("MissionSpecs", null, data.transform);
		// This is the only spec given, so the TUTORIAL start below takes the EXTERMINATE spec: the
		// setup reports TUTORIAL while its level spec says EXTERMINATE.
		Create<MissionSpec>("Exterminate", s => { s.m_mode = eMode.EXTERMINATE; s.m_enemies = s.m_spawnEnemies = new EnemyProgressionSpec[0]; }, specs.transform);
		CurrentMissionSetup setup = Create<CurrentMissionSetup>("CurrentMission", s => s.gameObject.AddComponent<LevelSpec>(), data.transform);
		// The boot scene's flow with its loading screen.
		Create<R2Settings>("R2Settings");
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<PettyData>("PettyData");
		FlowController flow = Create<FlowController>("FlowController");
		GameObject widget = new GameObject("LoadingScreenWidget");
		Animation animation = widget.AddComponent<Animation>();
		// Two 0.5 s clips, which the loading screen widget uses for its fades.
		foreach (string clip in new[] { "MasterFadeIn", "MasterFadeOut" })
		{
			animation.AddClip(new AnimationClip { length = 0.5f }, clip);
		}
		Child(widget, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = widget; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);

		// A tutorial start takes the exterminate spec; two soldiers of level 5 with the first gun configuration.
		Create<DebugLoadLevel>("DebugLoadLevel", d =>
		{
			d.m_autoStartLevel = true;
			d.m_numSoldiers = 2;
			d.m_soldierLevel = 5;
			d.m_mode = eMode.TUTORIAL;
			d.m_locale = eLocale.CITY;
			d.m_stageIndex = 1;
			d.m_characterLevelToPrimary = new[] { "AK47" };
			d.m_characterLevelToSecondary = new[] { "Shotgun" };
		});
		// After 0.5 s the mission level is not yet asked for, but the squad is already built: two
		// soldiers at level 5 holding entry 0 of each weapon table, and CITY mapped to
		// "City_Daytime".
		Run(0.5f);
		Assert.DoesNotContain("LoadLevel", Engine.LevelsRequested);
		Assert.Equal(2, setup.GetNumSoldiers());
		Assert.Equal(2, SoldierRoster.Instance().m_soldiers.Count);
		for (int i = 0; i < 2; ++i)
		{
			SoldierData s = setup.GetSoldier(i);
			Assert.Equal("AK47", s.GetPrimaryWeapon());
			Assert.Equal("Shotgun", s.GetSecondaryWeapon());
			Assert.True(s.IsEquipmentOwned("AK47") && s.IsEquipmentOwned("Shotgun"));
			Assert.Equal(5, s.GetLevel());
		}
		Assert.Equal(1, state.GetCurrentStageIndex());
		Assert.NotNull(state.transform.Find("Stage2"));
		Assert.Equal(eMode.TUTORIAL, setup.GetMode());
		Assert.Equal(eMode.EXTERMINATE, setup.GetLevelSpec().m_ModeType);
		Assert.Equal("City_Daytime", setup.GetLevelSpec().m_localeName);
		Assert.Null(Object.FindObjectOfType(typeof(QuitLevelWhenReady)));

		// Behind the loading screen the mission level is asked for.
		Run(7.0f);
		Assert.Equal("LoadLevel", Engine.LevelsRequested[Engine.LevelsRequested.Count - 1]);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void QuitLevelWhenReadyReturnsToTheDebugLevelOnceTheMissionIsUp()
	{
		GameObject quit = new GameObject("Quit");
		quit.AddComponent<QuitLevelWhenReady>();
		// Kept across the LoadLevel request so it can watch the mission scene.
		Object.DontDestroyOnLoad(quit);
		Application.LoadLevel("LoadLevel");
		Run(1.0f);

		// Not before the mission's world grid is ready, then after twenty seconds.
		WorldGrid grid = Create<WorldGrid>("WorldGrid");
		// Timing: with the grid not ready, 25 s pass with no request. Once it is ready, nothing
		// happens in 19 s, and by 20.5 s the debug level is requested, so the twenty seconds count
		// from readiness.
		Run(25.0f);
		Assert.Equal(new[] { "LoadLevel" }, Engine.LevelsRequested.ToArray());
		grid.SetReady();
		Run(19.0f);
		Assert.Equal(new[] { "LoadLevel" }, Engine.LevelsRequested.ToArray());
		Run(1.5f);
		Assert.Equal(new[] { "LoadLevel", "DebugLoadLevel" }, Engine.LevelsRequested.ToArray());
	}

	[Fact]
	public void MarketingLevelCreatesTheGameDataOnce()
	{
		GameObject prefab = new GameObject("GameDataPrefab");
		prefab.active = false;
		prefab.AddComponent<GameData>();
		Engine.RegisterPrefab("GameData", prefab);
		prefab.active = true;
		// Before any LoadMarketingLevel there is no GameData.
		Assert.True(GameData.Instance() == null);

		// Checked with no Run: GameData exists right after creation, under the name "GameData",
		// and the build is not a marketing build.
		Create<LoadMarketingLevel>("LoadMarketingLevel");
		Assert.NotNull(GameData.Instance());
		Assert.Equal("GameData", GameData.Instance().name);
		Assert.False(GameData.IsMarketingBuild());

		// A second loader leaves exactly one GameData in the scene.
		Create<LoadMarketingLevel>("LoadMarketingLevel2");
		Assert.Single(Object.FindObjectsOfType(typeof(GameData)));
	}
}
