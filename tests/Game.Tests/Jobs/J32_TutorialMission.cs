using UnityEngine;
using Xunit;

namespace GameTests;

public class J32_TutorialMission : GameTest
{
	// The boot scene's flow with its loading screen, and ExtractionData15's objects the story screens use.
	private static SoldierRoster CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<R2Settings>("R2Settings", null, data.transform).SetPlayerToken("player-token");
		Create<LocationController>("LocationController", null, data.transform);
		Create<ProfileManager>("ProfileManager", null, data.transform);
		Create<PettyData>("PettyData", null, data.transform);
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Engine.RegisterPrefab("Frontend15/MapObjects/ArrowMapObject", new GameObject("ArrowMapObject"));
		Create<TutorialState>("TutorialState", null, Create<GameStateDataController>("GameState", null, data.transform).transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		Create<PlayerPreferences>("PlayerPreferences", null, data.transform);
		Create<MusicManager>("MusicManager", null, data.transform);
		Create<InGameProgressionData>("Progression", null, data.transform);
		Create<DifficultySettings>("Difficulty", null, data.transform);
		MissionSpecController specs = Create<MissionSpecController>("MissionSpecs", null, data.transform);
		Create<MissionSpec>("Exterminate", s =>
		{
			s.m_mode = eMode.EXTERMINATE;
			s.m_enemies = new EnemyProgressionSpec[0];
			s.m_spawnEnemies = new EnemyProgressionSpec[0];
		}, specs.transform);
		Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>(), data.transform);

		GameObject soldier = new GameObject("Soldier");
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			SoldierStat stat = Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
			stat.m_type = (eSoldierStat)i;
			stat.m_xpToUpgrade.m_maxX = 10;
		}
		soldier.active = true;
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100 }; }, data.transform);

		FlowController flow = Create<FlowController>("FlowController");
		GameObject loading = new GameObject("LoadingScreenWidget");
		MissionScene.Clips(loading.AddComponent<Animation>(), "MasterFadeIn", "MasterFadeOut");
		Child(loading, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Engine.RegisterPrefab("LoadingScreenWidget", loading);
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = loading; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);
		Run(0.1f);
		return roster;
	}

	[Fact]
	public void StoryScreenSkipStartsTheTutorialWithTwoEquippedSoldiers()
	{
		CreateData();
		PreMissionStoryScreen story = Create<PreMissionStoryScreen>("PreMissionStoryScreen");
		story.SendMessage("OnSkipClicked");
		story.SendMessage("OnSkipClicked");
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		Assert.Equal(2, setup.GetNumSoldiers());
		Assert.Equal(eMode.TUTORIAL, setup.GetMode());
		Assert.Equal(new[] { "M60", "SPAS12" }, new[] { setup.GetSoldier(0).GetPrimaryWeapon(), setup.GetSoldier(0).GetSecondaryWeapon() });
		Assert.Equal(new[] { "M4A1", "MiniUzi" }, new[] { setup.GetSoldier(1).GetPrimaryWeapon(), setup.GetSoldier(1).GetSecondaryWeapon() });
		Assert.True(setup.GetSoldier(1).IsEquipmentOwned("MiniUzi"));
		Assert.Empty(setup.GetLevelSpec().m_pickups);
		Run(7.0f);
		Assert.Equal("LoadLevel", Engine.LevelsRequested.ToArray()[^1]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void AfterTheTutorialTheStoryEndsInTheFrontEndWithTheMetaGameTutorial()
	{
		CreateData();
		FlowController.Instance().LoadPostMissionStory();
		Run(3.0f);
		Assert.Equal(new[] { "EmptyScene", "Post_Mission_StoryScreen" }, Engine.LevelsRequested.ToArray()[^2..]);
		PostMissionStoryScreen story = Create<PostMissionStoryScreen>("PostMissionStoryScreen");
		Run(2.0f);
		Assert.True(PettyData.Instance().m_playedThroughTutorial);
		story.SendMessage("OnSkipClicked");
		Assert.DoesNotContain(Engine.Log, line => line.Contains("OnStartMetaGameTutorial has no receiver"));
		Run(7.0f);
		Assert.Equal(new[] { "EmptyScene", "Globe" }, Engine.LevelsRequested.ToArray()[^2..]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
