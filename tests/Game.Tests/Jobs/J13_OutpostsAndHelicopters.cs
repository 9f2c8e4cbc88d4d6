/*
 * Tests outposts and their helicopters through the front end. Prefab builds a registered template,
 * and CreateEquipment gives each item a selling price of half its cost. CreateWorld sets up an
 * outpost site at longitude 0 and a city at 20, an outpost costing 300 and a clean-up helicopter
 * costing 400, plus the currencies, screens and a refuel dialog. The first test buys a helicopter
 * at the outpost, flies it out and back, refuels it with zomberries and sells it mid-flight. The
 * second drives the outpost screen and the sale rules, with OnApplyTimeLapse on the data root
 * moving simulated time forward.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J13_OutpostsAndHelicopters : GameTest
{
	private static GameObject Prefab(string name, System.Action<GameObject> setup)
	{
		GameObject go = new GameObject(name);
		// The template is built inactive, so its components stay dormant while setup runs and it
		// is registered under Test/name; it is switched on again afterwards.
		go.active = false;
		setup(go);
		Engine.RegisterPrefab("Test/" + name, go);
		go.active = true;
		return go;
	}

	private static Equipment CreateEquipment(string name, int cost, Transform parent, System.Action<Equipment> setup)
	{
		// Halving uses integer division: 300 sells for 150 and 400 for 200, the amounts the sale
		// checks add up.
		return Create<Equipment>(name, e => { e.m_cost = cost; e.m_sellingPrice = cost / 2; setup(e); }, parent);
	}

	// ExtractionData15's globe objects with an outpost site and an infected city, a clean-up helicopter, the
	// currencies, and the outpost screens.
	private static GameObject CreateWorld()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<CalbemexParams>("CalbemexParams", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		new GameObject("Globe").AddComponent<Globe>();
		GameObject globeData = Child(data, "GlobeData");
		GlobeDataController globes = globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<TowerLocationDataController>();
		globeData.AddComponent<OutbreakDataController>();
		Create<HelicopterDataController>("Helicopters", null, data.transform);
		EquipmentDatabase equipment = Create<EquipmentDatabase>("Equipment", null, data.transform);

		GlobeLocationData outpost = globes.FindOrCreateGlobeLocationData(0, "Outpost", eLocale.CITY, Globe.Instance().GetCoordsQuat(0, 0), Globe.Instance().GetLocalPosition(0, 0));
		// Site 0 is typed as a tower site and given tower location data, so an outpost can be
		// built on it.
		outpost.SetLocationType(GlobeLocationData.eLocationType.TOWER);
		TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(0);
		globes.FindOrCreateGlobeLocationData(1, "City", eLocale.CITY, Globe.Instance().GetCoordsQuat(20, 0), Globe.Instance().GetLocalPosition(20, 0));

		GameObject outpostData = Prefab("OutpostData", go => { go.AddComponent<GlobeTowerData>(); go.AddComponent<GlobeOutPostTowerData>(); });
		GameObject heliData = Prefab("HeliData", go => { HelicopterData h = go.AddComponent<HelicopterData>(); h.m_capacity = 0; h.m_speed = 2.0f; });
		CreateEquipment("Outpost", 300, equipment.transform, e => e.gameObject.AddComponent<TowerEquipment>().m_towerDataPrefab = outpostData);
		CreateEquipment("CleanUpHeli", 400, equipment.transform, e => e.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = heliData);

		FrontEndScene.CreateGameCurrency();

		new GameObject("FrontEnd").AddComponent<FrontEndStateController>();
		foreach (string name in new[] { "LocationSearchScreen", "HelicopterSelectScreen" })
		{
			new GameObject(name).AddComponent<FrontEndScreen>();
		}
		new GameObject("MissionScreen").AddComponent<FrontEndScreen>().gameObject.AddComponent<MissionScreen>();
		FrontEndScene.CreateOutPostControlScreen();
		Create<FillHelicopterFuelDialog>("RefuelDialog", d => Child(d.gameObject, "ZomberriesLabel").AddComponent<UILabel>());
		Run(0.1f);
		// Resets the data root's children to a fresh profile once the components have started.
		GameObjectUtils.SendMessageToChildren(data.transform, "OnResetProfile", true);
		return data;
	}

	[Fact]
	public void AHelicopterBoughtForAnOutpostFliesOutComesBackAndIsRefuelled()
	{
		GameObject data = CreateWorld();
		// The outpost is built instantly, with no purchase; the later 500 − 400 = 100 check shows
		// credits were still at zero.
		GlobeTowerData outpostTower = TowerLocationDataController.Instance().InstantBuildTower(0, EquipmentDatabase.Instance().FindEquipment("Outpost"));
		GlobeOutPostTowerData outpost = outpostTower.GetComponent<GlobeOutPostTowerData>();
		// The first outpost built is expected to get the squad name Alpha Squad.
		Assert.Equal("Alpha Squad", outpost.GetSquadName());

		FrontEndScene.CreateHelicopterRenderer();

		// at the mission screen a tap on the new outpost opens its helicopter shop
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		Run(0.1f);
		GameObject outpostObject = new GameObject("OutpostMapObject");
		outpostObject.AddComponent<TowerOutPostMapObject>();
		// The map object is bound to the outpost tower; its OnClick on the mission screen opens
		// the helicopter shop with that tower selected.
		outpostObject.AddComponent<TowerMapObject>().Init(outpostTower);
		outpostObject.SendMessage("OnClick");
		Run(0.1f);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("HelicopterSelectScreen"));
		Assert.Same(outpostTower, FrontEndStateController.Instance().GetSelectedTower());
		Equipment heliEquipment = EquipmentDatabase.Instance().FindEquipment("CleanUpHeli");
		HelicopterSelectListItem item = new GameObject("HeliItem").AddComponent<HelicopterSelectListItem>();
		// The list item is bound to the helicopter template's data and its equipment entry, and
		// buying through it attaches a helicopter to the selected outpost.
		item.SetHelicopter(heliEquipment.GetComponent<HelicopterEquipment>().m_helicopterDataPrefab.GetComponent<HelicopterData>(), heliEquipment, false, false);

		// not enough credits: no helicopter
		item.SendMessage("OnBuyClicked");
		Assert.Null(outpost.GetHelicopter());

		PlayerData15.Instance().AwardCredits(500);
		item.SendMessage("OnBuyClicked");
		HelicopterData heli = outpost.GetHelicopter();
		Assert.NotNull(heli);
		// 500 awarded minus the 400 price leaves 100.
		Assert.Equal(100, PlayerData15.Instance().GetNumCredits());
		Assert.True(heli.IsAtBase());
		Run(0.1f);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen"));
		UILabel squadName = GameObject.Find("OutPostControlScreen/SquadName").GetComponent<UILabel>();
		Assert.Equal("Alpha Squad", squadName.text);

		// on its way to the city it uses fuel; the screen offers the way home
		GlobeLocationData city = GlobeDataController.Instance().GetLocationData(1);
		// The city is marked as having a helicopter on its way before the mission starts, and the
		// return order clears that mark later.
		city.OnHelicopterOnRoute(heli.GetID());
		heli.SendToMission(1, city.GetCoords());
		// Ten simulated minutes are not enough to reach the city 20 degrees away, but they do burn
		// fuel.
		data.BroadcastMessage("OnApplyTimeLapse", 600.0f);
		Assert.True(heli.IsOnRouteToMission());
		Assert.True(heli.GetFuel() < heli.m_maxFuel);
		Run(0.1f);
		Assert.True(GameObject.Find("OutPostControlScreen/ReturnToBaseButton") != null);

		GameObject.Find("OutPostControlScreen").SendMessage("OnReturnToBaseClicked");
		Assert.True(heli.IsReturningToBase());
		Assert.False(city.IsHelicopterOnRoute());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("MissionScreen"));
		// Runs up to 200 lapses of 60 s and stops as soon as the helicopter is home; the assert
		// after the loop catches a flight that never lands.
		for (int i = 0; i < 200 && !heli.IsAtBase(); i++)
		{
			data.BroadcastMessage("OnApplyTimeLapse", 60.0f);
		}
		Assert.True(heli.IsAtBase());

		// back at the mission screen a tap on the outpost, or on its helicopter, opens the outpost's screen
		squadName.text = "";
		outpostObject.SendMessage("OnClick");
		Run(0.1f);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen"));
		Assert.Equal("Alpha Squad", squadName.text);
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		Run(0.1f);
		(Object.FindObjectOfType(typeof(HelicopterMapObject)) as HelicopterMapObject).OnHelicopterClicked();
		Run(0.1f);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen"));

		// a clean-up helicopter reaching a city with no infection turns for home by itself
		heli.SendToMission(1, city.GetCoords());
		for (int i = 0; i < 200 && heli.IsOnRouteToMission(); i++)
		{
			data.BroadcastMessage("OnApplyTimeLapse", 60.0f);
		}
		Assert.True(heli.IsReturningToBase());
		float fuelLeft = heli.GetFuel();
		for (int i = 0; i < 200 && !heli.IsAtBase(); i++)
		{
			data.BroadcastMessage("OnApplyTimeLapse", 60.0f);
		}
		// The return leg burns fuel too.
		Assert.True(heli.GetFuel() < fuelLeft);

		// filling the tank costs gold: refused without it, done with it
		float fuel = heli.GetFuel();
		FillHelicopterFuelDialog refuel = Object.FindObjectOfType(typeof(FillHelicopterFuelDialog)) as FillHelicopterFuelDialog;
		GlobeLocationData refuelledFor = null;
		// The callback receives the refuelled location; it stays null after the refused try and
		// becomes the city after the paid one.
		refuel.Init(l => refuelledFor = l, city);
		refuel.SendMessage("OnYesClicked");
		Assert.Equal(fuel, heli.GetFuel());
		Assert.Null(refuelledFor);
		PlayerData15.Instance().AwardZomberries(10, "Test");
		refuel.gameObject.SetActiveRecursively(true);
		refuel.SendMessage("OnYesClicked");
		Assert.Equal(heli.m_maxFuel, heli.GetFuel());
		Assert.Same(city, refuelledFor);
		// 10 were awarded and 5 are left, so a full tank cost 5 zomberries here.
		Assert.Equal(5, PlayerData15.Instance().GetNumZomberries());

		// a helicopter sold on its way frees its destination
		city.OnHelicopterOnRoute(heli.GetID());
		heli.SendToMission(1, city.GetCoords());
		HelicopterDataController.Instance().RemoveHelicopter(heli);
		Assert.Equal(0, HelicopterDataController.Instance().GetNumHelicopters());
		Assert.False(city.IsHelicopterOnRoute());
	}

	/// <summary>
	/// Reads a label's text by path; GameObject.Find sees only active objects, so a hidden label
	/// makes this throw instead of returning stale text.
	/// </summary>
	private static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void TheOutpostScreenSendsItsHelicopterAndAnOutpostIsSoldOnlyWithItsHelicopterHome()
	{
		GameObject data = CreateWorld();
		// The outpost and build screens answer through the dialog manager, whose message labels
		// the checks read.
		Create<SoldierRoster>("SoldierRoster", r => r.m_soldierPrefab = new GameObject("SoldierPrefab"), data.transform);
		FrontEndScene.CreateDialogManager();
		BuildScreen build = new GameObject("BuildScreen").AddComponent<BuildScreen>();
		Run(0.1f);
		TowerLocationDataController towers = TowerLocationDataController.Instance();
		GlobeOutPostTowerData outpost = towers.InstantBuildTower(0, EquipmentDatabase.Instance().FindEquipment("Outpost")).GetComponent<GlobeOutPostTowerData>();
		GlobeLocationData home = GlobeDataController.Instance().GetLocationData(0);
		GlobeLocationData city = GlobeDataController.Instance().GetLocationData(1);
		// The city is infected so the outpost screen has an infected node to send a helicopter to.
		city.Infect(0.5f);
		FrontEndStateController.Instance().SetSelectedLocation(0);
		// Site 0 is selected first so the outpost screen opens for that outpost.
		FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		Run(0.1f);
		GameObject screen = GameObject.Find("OutPostControlScreen");

		// no helicopter yet: nothing to send
		screen.SendMessage("OnInfectedNodeSelected", city);
		Assert.Equal("TEXT_Need_Heli", Text("DialogManager/CharacterSmall/MessageLabel"));
		Assert.False(city.IsHelicopterOnRoute());

		// CreateHelicopter gives the outpost a helicopter directly, bypassing the shop.
		HelicopterData heli = outpost.CreateHelicopter(EquipmentDatabase.Instance().FindEquipment("CleanUpHeli"));
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		Run(0.1f);
		// The outpost screen is left and entered again after the helicopter is created, so it is
		// entered with the helicopter in place.
		FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		Run(0.1f);
		screen.SendMessage("OnInfectedNodeSelected", city);
		Assert.Equal("TEXT_Send_Clean_Up", Text("DialogManager/HelicopterAssign/MessageLabel"));
		GameObject.Find("DialogManager/HelicopterAssign").SendMessage("OnYesClicked");
		Assert.True(heli.IsOnRouteToMission());
		Assert.True(city.IsHelicopterOnRoute());
		// While the helicopter flies there, its location id becomes the city's id, 1.
		Assert.Equal(1, heli.GetLocationID());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("MissionScreen"));

		// the build screen won't sell the outpost while its helicopter is out
		build.SendMessage("OnOutpostNodeSelected", home);
		Assert.Equal("TEXT_Heli_Cant_Sell", Text("DialogManager/Character/MessageLabel"));
		heli.ReturnToBase();
		for (int i = 0; i < 200 && !heli.IsAtBase(); i++)
		{
			data.BroadcastMessage("OnApplyTimeLapse", 60.0f);
		}

		// home again: the tower (150) and the helicopter (200) sell together, once confirmed
		int credits = PlayerData15.Instance().GetNumCredits();
		build.SendMessage("OnOutpostNodeSelected", home);
		Assert.Equal("TEXT_Sell_Heli_Tower", Text("DialogManager/YesNo/MessageLabel"));
		// Declining the sale leaves the outpost standing; the same selection is then made again
		// and confirmed.
		GameObject.Find("DialogManager/YesNo").SendMessage("OnNoClicked");
		Assert.NotNull(towers.GetTowerLocation(0).GetTower());
		build.SendMessage("OnOutpostNodeSelected", home);
		GameObject.Find("DialogManager/YesNo").SendMessage("OnYesClicked");
		Assert.Equal(credits + 350, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(0, HelicopterDataController.Instance().GetNumHelicopters());
		Assert.Null(towers.GetTowerLocation(0).GetTower());

		// an outpost without a helicopter sold from its own screen
		towers.InstantBuildTower(0, EquipmentDatabase.Instance().FindEquipment("Outpost"));
		FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		Run(0.1f);
		screen.SendMessage("OnDestroyClicked");
		Assert.Equal("TEXT_Sell_Tower", Text("DialogManager/YesNo/MessageLabel"));
		GameObject.Find("DialogManager/YesNo").SendMessage("OnYesClicked");
		// Selling this second outpost adds another 150, so the total gain is 350 + 150 = 500.
		Assert.Equal(credits + 500, PlayerData15.Instance().GetNumCredits());
		Assert.Null(towers.GetTowerLocation(0).GetTower());
	}
}
