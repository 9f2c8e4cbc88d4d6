using UnityEngine;
using Xunit;

namespace GameTests;

public class J15_FrontEndScreens : GameTest
{
	// The front end HUD's battle log with its ticker, time, goto button and small character dialog.
	static BattleLogWidget CreateBattleLog()
	{
		return Create<BattleLogWidget>("BattleLog", b =>
		{
			Child(b.gameObject, "BattleLogLabel").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
			Child(b.gameObject, "TimeLabel").AddComponent<UILabel>();
			Child(b.gameObject, "ButtonView");
			GameObject dialog = Child(b.gameObject, "CharacterSmall");
			Child(dialog, "MessageLabel").AddComponent<UILabel>();
			Child(dialog, "ContinueButton");
			Child(Child(dialog, "GotoButton"), "Label").AddComponent<UILabel>();
			dialog.AddComponent<CharacterDialog>();
		});
	}

	[Fact]
	public void ScreensArePushedPoppedAndSwitched()
	{
		Create<GameStateDataController>("GameStateDataController");
		Create<PlayerData15>("PlayerData15");
		FrontEndScreen search = Create<FrontEndScreen>("LocationSearchScreen");
		FrontEndScreen mission = Create<FrontEndScreen>("MissionScreen");
		FrontEndScreen options = Create<FrontEndScreen>("OptionsScreen", s => s.m_isOverlay = true);
		Child(options.gameObject, "Panel");
		FrontEndStateController controller = Create<FrontEndStateController>("FrontEndStateController");

		// No stage in progress: the front end opens at the location search, all other screens off.
		Run(0.1f);
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.True(search.gameObject.active);
		Assert.False(mission.gameObject.active);
		Assert.False(options.transform.Find("Panel").gameObject.active);

		// An overlay is shown over the current screen, and popping it resumes the one below.
		controller.PushScreen("OptionsScreen");
		Assert.True(controller.IsAtScreen("OptionsScreen"));
		Assert.True(options.transform.Find("Panel").gameObject.active);
		Assert.True(search.gameObject.active);
		Assert.Equal(1, controller.GetStackSize());
		controller.PopScreen();
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.False(options.gameObject.active);
		Assert.Equal(0, controller.GetStackSize());

		// A full screen replaces the current one; a switch to the screen already shown is ignored.
		controller.PushScreen("MissionScreen");
		Run(0.1f);
		Assert.True(controller.IsAtScreen("MissionScreen"));
		Assert.False(search.gameObject.active);
		controller.TransitionToNewScreen("MissionScreen");
		Run(0.1f);
		Assert.True(mission.gameObject.active);
		controller.PopScreen();
		Run(0.1f);
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.True(search.gameObject.active);
		Assert.False(mission.gameObject.active);
	}

	// The globe, the helicopters and the battle log the HUD's helicopter quick link works on.
	[Fact]
	public void HelicopterQuickLinkGoesThroughTheHelicoptersFromTheFirst()
	{
		foreach (string signal in new[] { "OnHelicopterCreated", "OnMissionCancelled", "OnMissionFinished" })
		{
			SigslotController.ResisterSignal(signal);
		}
		HelicopterDataController helicopters = Create<HelicopterDataController>("Helicopters");
		GameObject prefab = new GameObject("HeliData");
		prefab.active = false;
		prefab.AddComponent<HelicopterData>();
		Engine.RegisterPrefab("Test/HeliData", prefab);
		prefab.active = true;
		Equipment equip = new GameObject("Chinook").AddComponent<Equipment>();
		helicopters.CreateHelicopter("Alpha", 1, Quaternion.Euler(0.0f, 30.0f, 0.0f), prefab, equip);
		helicopters.CreateHelicopter("Bravo", 2, Quaternion.Euler(10.0f, 60.0f, 0.0f), prefab, equip);

		GameObject camera = new GameObject("GlobeCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		Create<GlobeController>("Globe", c =>
		{
			c.gameObject.AddComponent<SphereCollider>();
			camera.transform.parent = c.transform;
		});
		BattleLogWidget log = CreateBattleLog();
		HelicopterQuickLinkWidget link = Create<HelicopterQuickLinkWidget>("HelicopterQuickLink", l => Child(l.gameObject, "MessageCounterLabel").AddComponent<UILabel>());
		UILabelTicker ticker = log.transform.Find("BattleLogLabel").GetComponent<UILabelTicker>();

		Assert.Equal("2", link.transform.Find("MessageCounterLabel").GetComponent<UILabel>().text);
		link.SendMessage("OnClick");
		Assert.Equal("Alpha.", ticker.GetText());
		Assert.True(log.transform.Find("ButtonView").gameObject.active);
		link.SendMessage("OnClick");
		Assert.Equal("Bravo.", ticker.GetText());
		link.SendMessage("OnClick");
		Assert.Equal("Alpha.", ticker.GetText());
	}

	// The battle log goes round the globe's locations, then the roster, and reports a soldier who can train.
	[Fact]
	public void BattleLogReportsASoldierReadyToTrain()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<MetaGameParams>("MetaGameParams", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		GameObject soldier = new GameObject("Soldier");
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			SoldierStat stat = Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
			stat.m_type = (eSoldierStat)i;
			stat.m_xpToUpgrade.m_maxX = 4;
			stat.m_xpToUpgrade.m_minY = 1000;
			stat.m_xpToUpgrade.m_maxY = 3000;
		}
		Engine.RegisterPrefab("Test/Soldier", soldier);
		soldier.active = true;
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100, 150 }; }, data.transform);
		roster.SendMessage("OnResetProfile");
		GlobeDataController globe = Create<GlobeDataController>("GlobeData", null, data.transform);
		globe.FindOrCreateGlobeLocationData(0, "Rio", eLocale.FAVELA, Quaternion.identity, Vector3.forward);
		Run(0.1f);
		roster.m_soldiers[0].AwardXP(1500);
		Assert.True(roster.m_soldiers[0].HasAvailableUpgrade());

		BattleLogWidget log = CreateBattleLog();
		UILabelTicker ticker = log.transform.Find("BattleLogLabel").GetComponent<UILabelTicker>();
		log.SendMessage("OnTransitionToScreenStarted");
		Run(1.0f);
		Assert.Equal(string.Empty, ticker.GetText());

		// After fifty location checks the roster's turn comes; the quiet city gave no message.
		Run(1.5f);
		Assert.Equal("TEXT_Soldier_To_Train", ticker.GetText());
		Assert.True(log.transform.Find("ButtonView").gameObject.active);
	}
}
