/*
 * Xunit tests that assemble front-end objects from plain GameObjects with the GameTest helpers
 * Create and Child, step the engine with Run, and assert on active flags, label texts and camera
 * angles. Three static builders supply shared fixtures: a battle log with its label ticker, time
 * label, button view and small character dialog; a helicopter data prefab registered with the
 * engine; and a globe with a camera parented under it. Tests whose components use signals register
 * them first. They then drive the objects with SendMessage calls named like UI events (OnClick,
 * OnYesClicked, OnContinueClicked) and check the state after each one.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

/// <summary>
/// Holds no fields, so each test builds and checks only the objects it creates itself.
/// </summary>
public class J15_FrontEndScreens : GameTest
{
	// The front end HUD's battle log with its ticker, time, goto button and small character dialog.
	static BattleLogWidget CreateBattleLog()
	{
		// The children are added inside the setup callback, under the exact names the tests later
		// pass to transform.Find, such as BattleLogLabel and ButtonView.
		return Create<BattleLogWidget>("BattleLog", b =>
		{
			// The ticker sits on the same object as the label, and tests read the shown message
			// through the ticker's GetText rather than the label's text.
			Child(b.gameObject, "BattleLogLabel").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
			Child(b.gameObject, "TimeLabel").AddComponent<UILabel>();
			Child(b.gameObject, "ButtonView");
			GameObject dialog = Child(b.gameObject, "CharacterSmall");
			Child(dialog, "MessageLabel").AddComponent<UILabel>();
			Child(dialog, "ContinueButton");
			Child(Child(dialog, "GotoButton"), "Label").AddComponent<UILabel>();
			// The dialog component is added last, after its message label and its continue and
			// goto buttons already exist as children.
			dialog.AddComponent<CharacterDialog>();
		});
	}

	// The helicopter data prefab the helicopter controller copies.
	static GameObject HelicopterPrefab()
	{
		GameObject prefab = new GameObject("HeliData");
		// The prefab stays inactive while its HelicopterData is added and while it is registered
		// under Test/HeliData, so the component's Awake waits until the object is active again.
		prefab.active = false;
		prefab.AddComponent<HelicopterData>();
		Engine.RegisterPrefab("Test/HeliData", prefab);
		prefab.active = true;
		return prefab;
	}

	// The globe and its camera the quick links turn to a helicopter.
	static GlobeCamera CreateGlobeView()
	{
		GameObject camera = new GameObject("GlobeCamera");
		camera.AddComponent<Camera>();
		GlobeCamera globeCamera = camera.AddComponent<GlobeCamera>();
		Create<GlobeController>("Globe", c =>
		{
			c.gameObject.AddComponent<SphereCollider>();
			// The camera is parented under the globe inside the globe's setup callback, and the
			// returned GlobeCamera is the one whose GetLong the ground-team test reads.
			camera.transform.parent = c.transform;
		});
		return globeCamera;
	}

	[Fact]
	public void ScreensArePushedPoppedAndSwitched()
	{
		Create<GameStateDataController>("GameStateDataController");
		Create<PlayerData15>("PlayerData15");
		FrontEndScreen search = Create<FrontEndScreen>("LocationSearchScreen");
		FrontEndScreen mission = Create<FrontEndScreen>("MissionScreen");
		// Options is the only overlay here, so the test tracks it through its Panel child rather
		// than the screen object itself.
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
		// Switching to the screen already shown must leave the mission screen active.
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
		GameObject prefab = HelicopterPrefab();
		Equipment equip = new GameObject("Chinook").AddComponent<Equipment>();
		// Alpha is created before Bravo, and the quick link visits them in that order.
		helicopters.CreateHelicopter("Alpha", 1, Quaternion.Euler(0.0f, 30.0f, 0.0f), prefab, equip);
		helicopters.CreateHelicopter("Bravo", 2, Quaternion.Euler(10.0f, 60.0f, 0.0f), prefab, equip);

		CreateGlobeView();
		BattleLogWidget log = CreateBattleLog();
		HelicopterQuickLinkWidget link = Create<HelicopterQuickLinkWidget>("HelicopterQuickLink", l => Child(l.gameObject, "MessageCounterLabel").AddComponent<UILabel>());
		UILabelTicker ticker = log.transform.Find("BattleLogLabel").GetComponent<UILabelTicker>();

		// The counter shows both helicopters.
		Assert.Equal("2", link.transform.Find("MessageCounterLabel").GetComponent<UILabel>().text);
		// Each click moves to the next helicopter and the ticker shows its name followed by a full
		// stop. The third click wraps from Bravo back to Alpha.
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
		// The player data and, below, the roster are reset with OnResetProfile before any XP is
		// given.
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		GameObject soldier = FrontEndScene.CreateSoldierPrefab();
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100, 150 }; }, data.transform);
		roster.SendMessage("OnResetProfile");
		GlobeDataController globe = Create<GlobeDataController>("GlobeData", null, data.transform);
		globe.FindOrCreateGlobeLocationData(0, "Rio", eLocale.FAVELA, Quaternion.identity, Vector3.forward);
		Run(0.1f);
		// 1500 XP is enough for the first soldier to have an upgrade, as the next assertion
		// checks.
		roster.m_soldiers[0].AwardXP(1500);
		Assert.True(roster.m_soldiers[0].HasAvailableUpgrade());

		BattleLogWidget log = CreateBattleLog();
		UILabelTicker ticker = log.transform.Find("BattleLogLabel").GetComponent<UILabelTicker>();
		// Starts the log's checks; after one second nothing has been reported.
		log.SendMessage("OnTransitionToScreenStarted");
		Run(1.0f);
		Assert.Equal(string.Empty, ticker.GetText());

		// After fifty location checks the roster's turn comes; the quiet city gave no message.
		Run(1.5f);
		Assert.Equal("TEXT_Soldier_To_Train", ticker.GetText());
		Assert.True(log.transform.Find("ButtonView").gameObject.active);
	}

	// Two squads wait over cities with a repair job, a third helicopter is at base: the ground-team quick link
	// counts the two and goes to the first one first, then the second.
	[Fact]
	public void DeployGroundTeamQuickLinkGoesThroughTheReadySquadsFromTheFirst()
	{
		// All nine signals are registered before the globe, roster and helicopter controllers are
		// created.
		foreach (string signal in new[] { "OnHelicopterCreated", "OnHelicopterReadyForMission", "OnHelicopterReturnedToBase", "OnHelicopterRemoved", "OnTowerRemoved", "OnSoldierLevelledUp", "OnMissionCreated", "OnMissionCancelled", "OnMissionFinished" })
		{
			SigslotController.ResisterSignal(signal);
		}
		Create<Globe>("GlobeModel");
		GlobeDataController globe = Create<GlobeDataController>("GlobeData");
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => r.m_soldierPrefab = new GameObject("SoldierPrefab"));
		HelicopterDataController helicopters = Create<HelicopterDataController>("Helicopters");
		GameObject prefab = HelicopterPrefab();
		Equipment equip = new GameObject("Chinook").AddComponent<Equipment>();
		globe.FindOrCreateGlobeLocationData(0, "Outpost", eLocale.FAVELA, Quaternion.identity, Vector3.forward);
		// Each loop creates a helicopter. Charlie breaks out straight away and stays at base. For
		// Alpha and Bravo the city ID is the helicopter count, 1 and then 2, and the city is
		// rotated 30 times that, 30 and then 60 degrees.
		foreach (string squad in new[] { "Alpha", "Bravo", "Charlie" })
		{
			HelicopterData heli = helicopters.CreateHelicopter(squad, 0, Quaternion.identity, prefab, equip);
			if (squad == "Charlie")
			{
				break;
			}
			int id = helicopters.GetNumHelicopters();
			GlobeLocationData city = globe.FindOrCreateGlobeLocationData(id, squad + "City", eLocale.FAVELA, Quaternion.Euler(0.0f, 30.0f * id, 0.0f), Vector3.forward);
			city.CreateRepairMission();
			SoldierData soldier = new GameObject(squad + "Soldier").AddComponent<SoldierData>();
			soldier.AssignToHelicopter(heli.GetID());
			roster.m_soldiers.Add(soldier);
			heli.FillFuel();
			heli.SendToMission(id, city.GetCoords());
			// Up to 1000 lapses of 600 seconds each are applied until the helicopter is at its
			// city.
			for (int i = 0; i < 1000 && !heli.IsAtLocation(); i++)
			{
				heli.ApplyTimeLapse(600.0f);
			}
			Assert.True(heli.IsReadyForGroundMission());
		}

		GlobeCamera globeCamera = CreateGlobeView();
		BattleLogWidget log = CreateBattleLog();
		DeployGroundTeamQuickLinkWidget link = Create<DeployGroundTeamQuickLinkWidget>("DeployGroundTeamQuickLink", l => Child(l.gameObject, "MessageCounterLabel").AddComponent<UILabel>());
		Run(0.1f);
		// Only the two squads over cities are counted, not Charlie at base.
		Assert.Equal("2", link.transform.Find("MessageCounterLabel").GetComponent<UILabel>().text);

		// The expected longitudes are the negatives of the cities' 30 and 60 degree rotations:
		// Alpha, then Bravo, then Alpha again. Each click gets two seconds for the camera to turn.
		// DeltaAngle handles wrap-around, with a tolerance of 1.5 degrees either way.
		foreach (float longitude in new[] { -30.0f, -60.0f, -30.0f })
		{
			link.SendMessage("OnClick");
			Assert.Equal("TEXT_Squad_Ready_For_Mission", log.transform.Find("BattleLogLabel").GetComponent<UILabelTicker>().GetText());
			Run(2.0f);
			Assert.InRange(Mathf.DeltaAngle(globeCamera.GetLong(), longitude), -1.5f, 1.5f);
		}
	}

	// A yes/no answered yes calls back true and closes; a continue calls back once, and one shown with no callback just closes.
	[Fact]
	public void DialogsAnswerTheirCallerAndClose()
	{
		DialogManager dialogs = FrontEndScene.CreateDialogManager();
		Run(0.1f);
		GameObject yesNo = dialogs.transform.Find("YesNo").gameObject;
		GameObject shown = dialogs.transform.Find("Continue").gameObject;
		Assert.False(yesNo.active);
		Assert.False(dialogs.IsShowing());

		// A nullable answer tells a callback given false apart from one never called.
		bool? answer = null;
		dialogs.ShowYesNo("Abandon the city?", "Yes", "No", yes => answer = yes);
		Assert.True(dialogs.IsShowing());
		Assert.Equal("Abandon the city?", yesNo.transform.Find("MessageLabel").GetComponent<UILabel>().text);
		// The infection level part stays hidden for a plain yes/no.
		Assert.False(yesNo.transform.Find("InfectionLevel").gameObject.active);
		yesNo.SendMessage("OnYesClicked");
		Assert.True(answer);
		Assert.False(yesNo.active);
		Assert.False(dialogs.IsShowing());

		int continued = 0;
		dialogs.ShowContinue("Squad lost.", "OK", () => continued++);
		Assert.True(shown.active);
		Assert.Equal("Squad lost.", shown.transform.Find("MessageLabel").GetComponent<UILabel>().text);
		shown.SendMessage("OnContinueClicked");
		Assert.Equal(1, continued);
		Assert.False(shown.active);

		// With no callback the counter stays at 1, so the earlier callback is not called again.
		dialogs.ShowContinue("Nothing to do.");
		shown.SendMessage("OnContinueClicked");
		Assert.False(shown.active);
		Assert.Equal(1, continued);
	}
}
