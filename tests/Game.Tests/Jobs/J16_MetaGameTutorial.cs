using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J16_MetaGameTutorial : GameTest
{
	// The front end's globe screens (dialogs, narrative, battle log) come from scenes only the real engine loads,
	// so the tutorial is followed from its start to where it waits for the dialog manager, and through its mission signal.
	[Fact]
	public void TutorialStartsOnceAndEasesItsMission()
	{
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnMissionStarted", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnDoomsday", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		// The profile manager names the player for the tutorial's analytics; its settings load (online settings) is not part of this job.
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<AnalyticsTracker>("AnalyticsTracker");
		TimeData time = Create<TimeData>("TimeData");
		CurrentMissionSetup setup = Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>());
		TutorialState tutorial = Create<TutorialState>("TutorialState");
		Create<R2TimeSync>("R2TimeSync", s => s.enabled = false);
		Run(0.1f);

		// Part of the acceleration bar used up; starting the tutorial fills it.
		time.StartTimeAcceleration();
		// An hour of accelerated time draws on part of the bar.
		time.SendMessage("OnApplyTimeLapse", 3600.0f);
		time.StopTimeAcceleration();
		Assert.True(time.GetAvailableTimeAcceleration() < 1.0f);
		tutorial.SendMessage("OnStartMetaGameTutorial");
		// The bar is exactly full after the start.
		Assert.Equal(1.0f, time.GetAvailableTimeAcceleration());

		// Started once: a second start does not fill the bar again; the tutorial waits for the dialogs.
		time.StartTimeAcceleration();
		time.SendMessage("OnApplyTimeLapse", 3600.0f);
		float used = time.GetAvailableTimeAcceleration();
		Assert.True(used < 1.0f);
		// Two seconds let the tutorial go on to where it needs the dialog manager, which this test
		// never creates.
		Run(2.0f);
		tutorial.SendMessage("OnStartMetaGameTutorial");
		Assert.Equal(used, time.GetAvailableTimeAcceleration());
		Assert.True(DialogManager.Instance() == null);

		// The mission started from the tutorial is made easy.
		SigslotController.SendSignal("OnMissionStarted");
		LevelSpec spec = setup.GetLevelSpec();
		Assert.Equal(0.1f, setup.GetInfectionLevel());
		Assert.Equal(0.05f, spec.m_enemyCoverage);
		Assert.Equal(50, spec.m_maxNumRespawns);
		Assert.Equal(120.0f, spec.m_timeBetweenRespawns);
	}

	// The front end's screens with the buttons the tutorial locks and unlocks, the globe with its camera, the HUD's
	// battle log and the arrow it points with.
	private static void CreateFrontEnd()
	{
		GameObject mission = Create<FrontEndScreen>("MissionScreen", s => s.gameObject.AddComponent<MissionScreen>()).gameObject;
		// Buttons sit at the paths the test looks up later. Each has a collider, so the tutorial's
		// lock shows as the collider's enabled flag.
		Child(Child(mission, "BuildButtons"), "BuildButton_Available").AddComponent<BoxCollider>();
		Child(Child(mission, "TowerBuildingBar"), "ZomberriesButton").AddComponent<BoxCollider>();
		foreach (string name in new[] { "TimeAcceleratorWidget", "OptionsButton" })
		{
			Child(mission, name).AddComponent<BoxCollider>();
		}
		Child(mission, "HelpNode");
		Create<FrontEndScreen>("LocationSearchScreen");
		Child(Create<FrontEndScreen>("SquadSelectScreen").gameObject, "ConfirmButton").AddComponent<BoxCollider>();
		FrontEndScreen outpost = FrontEndScene.CreateOutPostControlScreen();
		outpost.transform.Find("StartMissionButton").gameObject.AddComponent<BoxCollider>();
		foreach (FrontEndScreen screen in new[] { outpost, Create<FrontEndScreen>("BuildScreen"), Create<FrontEndScreen>("TowerPurchaseScreen"), Create<FrontEndScreen>("HelicopterSelectScreen") })
		{
			// The tutorial's lock on a cancel button shows as this sprite's enabled flag.
			Child(Child(screen.gameObject, "CancelButton"), "Background").AddComponent<UISprite>();
		}
		Create<FrontEndStateController>("FrontEndStateController");
		GameObject camera = new GameObject("GlobeCamera");
		// Unity's Camera.main finds a camera by this tag.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		Create<GlobeController>("GlobeController", c =>
		{
			c.gameObject.AddComponent<SphereCollider>();
			camera.transform.parent = c.transform;
		});
		Create<BattleLogWidget>("BattleLog", b =>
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
		// The arrow the tutorial places is made from this prefab path. The test finds it as the
		// free site's only child.
		Engine.RegisterPrefab("Frontend15/MapObjects/ArrowMapObject", new GameObject("ArrowMapObject"));
	}

	// Answers the character dialog once it shows (as its continue button does) and returns its text.
	private static string Answer()
	{
		// Waits up to 600 frames of 1/30 second, 20 seconds of game time, for a dialog to show. If
		// none does, the assert below fails.
		for (int i = 0; i < 600 && !DialogManager.Instance().IsShowing(); ++i)
		{
			Run(1.0f / 30.0f);
		}
		CharacterDialog dialog = DialogManager.Instance().transform.Find("Character").GetComponent<CharacterDialog>();
		Assert.True(dialog.gameObject.active);
		UILabelTicker ticker = dialog.transform.Find("MessageLabel").GetComponent<UILabelTicker>();
		// A ticker that is still enabled holds the text it types; otherwise the label has it. The
		// text is read before the continue, which may bring on the next line.
		string text = ticker.enabled ? ticker.GetText() : ticker.GetComponent<UILabel>().text;
		dialog.SendMessage("OnContinueClicked");
		return text;
	}

	[Fact]
	public void TutorialPicksTheOutbreakGuardsItAndLeadsThePlayerFromBuildingAnOutpostToGivingTheSquadItsOrder()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnMissionStarted", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		GlobeScene.Build(server.BaseUrl, c =>
		{
			if (c is GlobeDataController)
			{
				c.gameObject.AddComponent<TowerLocationDataController>();
			}
			if (c is R2Settings settings)
			{
				// Both BI URLs point at the local server.
				settings.BI_PRODUCTION_URL = settings.BI_STAGING_URL = server.BaseUrl;
			}
		});
		GlobeDataController globe = GlobeDataController.Instance();
		TowerLocationDataController towers = TowerLocationDataController.Instance();
		// A tower site beside each link between the cities, and one more away from them.
		for (int i = 0; i < 5; ++i)
		{
			// Sites 0 to 3 sit at longitudes 5, 15, 25 and 35, latitude 44, one beside each link.
			// Site 4, at 60 and 30, stays off the links. Their ids run 5 to 9.
			Quaternion coords = Globe.Instance().GetCoordsQuat(i < 4 ? i * 10.0f + 5.0f : 60.0f, i < 4 ? 44.0f : 30.0f);
			globe.FindOrCreateGlobeLocationData(5 + i, "Site" + i, eLocale.CITY, coords, Globe.Instance().GetPosition(coords)).SetLocationType(GlobeLocationData.eLocationType.TOWER);
			GlobeTowerLocationData site = towers.FindOrCreateGlobeTowerLocationData(5 + i);
			if (i < 4)
			{
				// Site i guards link i.
				site.AddTowerTargetLink(globe.GetLocationLinks()[i]);
			}
		}
		EquipmentDatabase equipment = Create<EquipmentDatabase>("Equipment");
		GameObject turret = new GameObject("TurretData");
		turret.active = false;
		turret.AddComponent<GlobeTowerData>();
		turret.AddComponent<GlobeTowerHealthData>();
		turret.AddComponent<GlobeGunTurretTowerData>();
		turret.active = true;
		// The turret takes 60 minutes to build; the tutorial cancels it when it is built where the
		// outpost should go.
		Create<Equipment>("GunTurretL1Tower", e => { e.m_type = Equipment.eType.TOWER; TowerEquipment tower = e.gameObject.AddComponent<TowerEquipment>(); tower.m_towerDataPrefab = turret; tower.m_minutesToBuild = 60.0f; }, equipment.transform);
		GameObject outpost = new GameObject("OutpostData");
		outpost.active = false;
		outpost.AddComponent<GlobeTowerData>();
		outpost.AddComponent<GlobeOutPostTowerData>();
		Engine.RegisterPrefab("Test/OutpostData", outpost);
		outpost.active = true;
		// The outpost costs 300, the credits the player holds at the build screen.
		Create<Equipment>("OutpostTower", e => { e.m_type = Equipment.eType.TOWER; e.m_cost = 300; TowerEquipment tower = e.gameObject.AddComponent<TowerEquipment>(); tower.m_towerDataPrefab = outpost; tower.m_minutesToBuild = 60.0f; }, equipment.transform);
		GameObject jetRanger = new GameObject("JetRangerData");
		jetRanger.active = false;
		HelicopterData jetRangerData = jetRanger.AddComponent<HelicopterData>();
		// Room for two soldiers, so the tutorial asks for both to be assigned.
		jetRangerData.m_capacity = 2;
		jetRangerData.m_speed = 50.0f;
		Engine.RegisterPrefab("Test/JetRangerData", jetRanger);
		jetRanger.active = true;
		Create<Equipment>("JetRanger", e => { e.m_cost = 400; e.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = jetRanger; }, equipment.transform);
		Create<SoldierRoster>("SoldierRoster", r => r.m_soldierPrefab = FrontEndScene.CreateSoldierPrefab(), ExtractionData.Instance().transform);
		Create<HelicopterDataController>("Helicopters", null, ExtractionData.Instance().transform);
		Create<PettyData>("PettyData", null, ExtractionData.Instance().transform);
		FrontEndScene.CreateGameCurrency();
		GlobeScene.CreateLocations();
		FrontEndScene.CreateHelicopterRenderer();
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker");
		TutorialState tutorial = Create<TutorialState>("TutorialState");
		CreateFrontEnd();
		FrontEndScene.CreateDialogManager();
		Create<FENarrativeDirector>("FENarrativeDirector");
		TimeData.Instance().SendMessage("OnResetScenario");	// the doomsday clock is set before the globe's time runs
		Run(0.1f);
		// Profiles are reset only after the first frame has set the components up.
		GameObjectUtils.SendMessageToChildren(ExtractionData.Instance().transform, "OnResetProfile", true);
		// The tutorial stage's own start sets the doomsday clock.
		tutorial.SendMessage("OnStartScenario");

		tutorial.SendMessage("OnStartMetaGameTutorial");
		Assert.Equal("TEXT_Welcome_Back", Answer());
		// The narrative is held back, the battle log off, the screens' buttons locked.
		Assert.False(FENarrativeDirector.Instance().enabled);
		FrontEndScreen mission = FrontEndStateController.Instance().FindScreen("MissionScreen");
		// Inactive children are included: every collider on the mission screen is off.
		Assert.All(mission.GetComponentsInChildren<Collider>(true), c => Assert.False(c.enabled));
		Assert.False(FrontEndStateController.Instance().FindScreen("BuildScreen").GetComponentsInChildren<UISprite>(true)[0].enabled);

		// A city is made the potential outbreak, and a turret is built on each of its links.
		GlobeLocationData outbreak = globe.GetLocations().Find(l => l.IsOutbreakWaiting());
		Assert.NotNull(outbreak);
		List<GlobeLocationLinkData> links = new List<GlobeLocationLinkData>();
		outbreak.AddLinksToList(ref links);
		Assert.All(links, l => Assert.True(towers.IsATowerOnLink(l)));
		// There are as many towers as links, so none stands elsewhere.
		Assert.Equal(links.Count, towers.GetNumActiveTowers());

		Assert.Equal("TEXT_Reports_Of_Virus", Answer());
		Assert.Equal("TEXT_Assemble_Team", Answer());
		// The build button is unlocked; once the player is at the build screen the arrow points to the closest free site
		// and the player has the outpost's credits.
		Assert.True(mission.transform.Find("BuildButtons/BuildButton_Available").collider.enabled);
		Assert.False(mission.transform.Find("TowerBuildingBar/ZomberriesButton").collider.enabled);
		// A second later the help opens over the mission screen; leaving for the build screen
		// closes it.
		Run(1.0f);
		Assert.True(HelpManager.Instance().IsOpen());
		FrontEndStateController.Instance().TransitionToNewScreen("BuildScreen");
		Run(0.5f);
		Assert.False(HelpManager.Instance().IsOpen());
		Assert.Equal("TEXT_Green_Markers", Answer());
		GlobeTowerLocationData closest = towers.FindClosestFreeTower(outbreak);
		Assert.Equal(1, closest.transform.childCount);
		GameObject arrow = closest.transform.GetChild(0).gameObject;
		Assert.True(arrow.active);
		// 300 credits, exactly the outpost's cost.
		Assert.Equal(300, PlayerData15.Instance().GetNumCredits());

		// The player buys a gun turret there instead: the tutorial cancels it and sends the player back to build an outpost.
		FrontEndStateController.Instance().TransitionToNewScreen("TowerPurchaseScreen");
		Run(0.5f);
		Assert.False(arrow.active);
		// Once hidden, the arrow goes back under the tutorial.
		Assert.Same(tutorial.transform, arrow.transform.parent);
		towers.BuildTower(closest.GetLocationID(), EquipmentDatabase.Instance().FindEquipment("GunTurretL1Tower"));
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		Assert.True(towers.IsBuilding());
		// The tutorial's reaction to the built turret comes within these frames.
		Run(3.5f);
		Assert.Equal("TEXT_Wrong_Tower_Built", Answer());
		Assert.False(towers.IsBuilding());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("BuildScreen"));

		// An outpost there is kept, and the tutorial gives the gold to finish it at once.
		FrontEndStateController.Instance().TransitionToNewScreen("TowerPurchaseScreen");
		Run(0.5f);
		towers.BuildTower(closest.GetLocationID(), EquipmentDatabase.Instance().FindEquipment("OutpostTower"));
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		Run(3.5f);
		Assert.Equal("TEXT_Outpost_Building", Answer());
		Assert.Equal("TEXT_Outpost_Speed_Up", Answer());
		// The tutorial hands over exactly the zomberries a tower build costs.
		Assert.Equal(CalbemexParams.Instance().GetTowerBuildCost(), PlayerData15.Instance().GetNumZomberries());
		towers.InstantFinishBuild();	// as the gold button's payment does
		Assert.Equal("TEXT_Outpost_Ready", Answer());
		Assert.Equal("TEXT_Buy_Heli", Answer());

		// A tap on the outpost opens its helicopter shop; the helicopter bought, both soldiers are assigned.
		GameObject outpostObject = new GameObject("OutpostMapObject");
		outpostObject.AddComponent<TowerOutPostMapObject>();
		outpostObject.AddComponent<TowerMapObject>().Init(closest.GetTower());
		outpostObject.SendMessage("OnClick");
		Run(0.1f);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("HelicopterSelectScreen"));
		HelicopterSelectListItem item = new GameObject("HeliItem").AddComponent<HelicopterSelectListItem>();
		item.SetHelicopter(jetRangerData, EquipmentDatabase.Instance().FindEquipment("JetRanger"), false, false);
		item.SendMessage("OnBuyClicked");
		// The bought helicopter belongs to the outpost at the closest site.
		HelicopterData heli = closest.GetTower().GetComponent<GlobeOutPostTowerData>().GetHelicopter();
		Assert.Equal("TEXT_Assign_Both_Soldiers", Answer());
		Collider confirm = FrontEndStateController.Instance().FindScreen("SquadSelectScreen").GetComponentInChildren<Collider>();
		// Confirm stays locked until both seats are filled.
		Assert.False(confirm.enabled);
		SoldierRoster.Instance().m_soldiers.ForEach(soldier => soldier.AssignToHelicopter(heli.GetID()));
		Run(0.1f);
		Assert.True(confirm.enabled);
		FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");	// the squad screen's confirm

		// An outbreak: the squad is sent to it from the outpost's screen and the acceleration bar brings it there.
		Assert.Equal("TEXT_Outbreak_Developed", Answer());
		Assert.Equal("TEXT_Tap_Pod", Answer());
		FrontEndStateController.Instance().OnInfectedNodeSelected(outbreak);
		// Yes on the assign dialog sends the squad on its way.
		GameObject.Find("DialogManager/HelicopterAssign").SendMessage("OnYesClicked");
		Assert.True(heli.IsOnRouteToMission());
		Assert.Equal("TEXT_Heli_Speed_Up", Answer());
		TimeData.Instance().StartTimeAcceleration();	// as a press on the acceleration bar does
		Assert.Equal("TEXT_Squad_Arrived", Answer());
		Assert.Equal("TEXT_Give_The_Order", Answer());

		// A tap on the helicopter at the mission screen opens its outpost's screen, where the start button is unlocked.
		Assert.True(FrontEndStateController.Instance().IsAtScreen("MissionScreen"));
		(Object.FindObjectOfType(typeof(HelicopterMapObject)) as HelicopterMapObject).OnHelicopterClicked();
		Assert.Equal("TEXT_Click_The_Green_Button", Answer());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen"));
		Assert.True(FrontEndStateController.Instance().FindScreen("OutPostControlScreen").transform.Find("StartMissionButton").collider.enabled);
		// No exception was logged along the whole path.
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
