/*
 * Covers tower purchase, building, and combat against infection nodes. CreateWorld sets up cities
 * A and B joined by link AB, plus a tower site T one degree from A that targets that link. It adds
 * a gun turret costing 500 and selling for 200, then opens the purchase screen with site 2
 * selected. One test buys the turret, lets build time pass, and watches it spend its three-round
 * clip on a passing node before it goes. The other builds instantly to check damage from a fully
 * infected link, repair, selling and cancelled builds.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J12_TowersAndTurrets : GameTest
{
	// ExtractionData15's globe objects: two linked cities and a tower site beside the first, a gun turret in the
	// equipment database, the currency controller the shop spends with and the screens it returns to.
	private static GameObject CreateWorld()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		new GameObject("Globe").AddComponent<Globe>();
		GameObject globeData = Child(data, "GlobeData");
		GlobeDataController globes = globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<TowerLocationDataController>();
		Create<InfectionNodeDataController>("InfectionNodes", c => Child(c.gameObject, "Node").AddComponent<InfectionNodeData>(), data.transform);
		EquipmentDatabase equipment = Create<EquipmentDatabase>("Equipment", null, data.transform);

		globes.FindOrCreateGlobeLocationData(0, "A", eLocale.CITY, Globe.Instance().GetCoordsQuat(0, 0), Globe.Instance().GetLocalPosition(0, 0));
		globes.FindOrCreateGlobeLocationData(1, "B", eLocale.CITY, Globe.Instance().GetCoordsQuat(30, 0), Globe.Instance().GetLocalPosition(30, 0));
		GlobeLocationData site = globes.FindOrCreateGlobeLocationData(2, "T", eLocale.CITY, Globe.Instance().GetCoordsQuat(1, 0), Globe.Instance().GetLocalPosition(1, 0));
		site.SetLocationType(GlobeLocationData.eLocationType.TOWER);
		GlobeLocationLinkData link = globes.FindOrCreateGlobeLocationLinkData(0, "AB", 0, 1);
		// Tower site 2 is set to target link AB, the link the nodes below travel along.
		TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(2).AddTowerTargetLink(link);

		GameObject turret = new GameObject("TurretData");
		// The template is built inactive and switched back on after registering; its clip of 3
		// rounds sets how many shots a built turret gets.
		turret.active = false;
		turret.AddComponent<GlobeTowerData>();
		turret.AddComponent<GlobeTowerHealthData>();
		turret.AddComponent<GlobeGunTurretTowerData>().m_ammoClipSize = 3;
		Engine.RegisterPrefab("Test/TurretData", turret);
		turret.active = true;
		Create<Equipment>("GunTurret", e =>
		{
			e.m_type = Equipment.eType.TOWER;
			e.m_cost = 500;
			e.m_sellingPrice = 200;
			TowerEquipment tower = e.gameObject.AddComponent<TowerEquipment>();
			tower.m_towerDataPrefab = turret;
			tower.m_minutesToBuild = 2.0f;
		}, equipment.transform);
		GameObject item = new GameObject("TurretShopItem");
		item.AddComponent<TowerPurchaseListItem>();
		item.AddComponent<GunTurretPurchaseListItem>();

		FrontEndScene.CreateGameCurrency();

		new GameObject("FrontEnd").AddComponent<FrontEndStateController>();
		foreach (string name in new[] { "LocationSearchScreen", "MissionScreen", "TowerPurchaseScreen" })
		{
			new GameObject(name).AddComponent<FrontEndScreen>();
		}
		Run(0.1f);
		// OnResetProfile goes to the data root and to its children, so the controllers start from
		// a fresh profile after their first run.
		data.SendMessage("OnResetProfile");
		GameObjectUtils.SendMessageToChildren(data.transform, "OnResetProfile", true);
		FrontEndStateController.Instance().TransitionToNewScreen("TowerPurchaseScreen");
		// Selecting site 2 tells the purchase which tower site to build on.
		FrontEndStateController.Instance().SetSelectedLocation(2);
		return data;
	}

	[Fact]
	public void ABoughtTurretIsBuiltShootsTheInfectionAndGoesWhenOutOfAmmo()
	{
		GameObject data = CreateWorld();
		TowerLocationDataController towers = TowerLocationDataController.Instance();
		GameObject shopItem = GameObject.Find("TurretShopItem");
		shopItem.GetComponent<TowerPurchaseListItem>().Init(EquipmentDatabase.Instance().FindEquipment("GunTurret"), false);

		// not enough credits: nothing is built
		shopItem.SendMessage("OnBuyClicked");
		Assert.False(towers.IsBuilding());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("TowerPurchaseScreen"));

		PlayerData15.Instance().AwardCredits(600);
		shopItem.SendMessage("OnBuyClicked");
		Run(0.1f);
		// 600 awarded minus the 500 cost leaves 100, which also shows that the reset profile held
		// no credits and why the first buy was refused.
		Assert.Equal(100, PlayerData15.Instance().GetNumCredits());
		Assert.True(towers.IsBuilding());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("MissionScreen"));

		// A lapse one second short of the remaining build time leaves the turret unbuilt; two more
		// seconds finish it.
		data.BroadcastMessage("OnApplyTimeLapse", towers.GetBuildTimeRemaining() - 1.0f);
		Assert.Equal(0, towers.GetNumActiveTowers());
		data.BroadcastMessage("OnApplyTimeLapse", 2.0f);
		Assert.False(towers.IsBuilding());
		GlobeTowerData tower = Assert.Single(towers.GetActiveTowers());
		Assert.Equal(2, tower.GetLocationID());
		// One built turret's resource value equals its 200 selling price.
		Assert.Equal(200, towers.GetTotalResourceValue());

		// an infection node leaving A passes the turret: it is shot at until the clip is empty
		GlobeLocationLinkData link = GlobeDataController.Instance().GetLocationLinks()[0];
		Assert.True(link.CreateInfectionNode(0, 1, 1.0f, 0.0f, false));
		InfectionNodeData node = InfectionNodeDataController.Instance().GetNode(0);
		GlobeGunTurretTowerData gun = tower.GetComponent<GlobeGunTurretTowerData>();
		for (int i = 0; i < 10; i++)
		{
			// Ten fixed steps of 0.2 s give the turret two seconds in which to fire.
			data.BroadcastMessage("OnApplyFixedTimeLapse", 0.2f);
		}
		// Only three hits landed, so infection is 1.0 minus three times the damage, to three
		// decimals, after the clip of 3 ran dry.
		Assert.Equal(1.0f - 3 * gun.m_damage, node.GetInfection(), 3);
		// One engine step lets the empty turret be removed, after which the site reports no tower.
		Engine.Step(0.1f);
		Assert.Equal(0, towers.GetNumActiveTowers());
		Assert.False(towers.GetTowerLocation(2).HasTowerInstalled());
	}

	[Fact]
	public void ATowerOnAFullyInfectedLinkIsDamagedAndAskedToBeRepaired()
	{
		GameObject data = CreateWorld();
		TowerLocationDataController towers = TowerLocationDataController.Instance();
		// InstantBuildTower skips the shop and the build time and returns a finished tower at site
		// 2.
		GlobeTowerData tower = towers.InstantBuildTower(2, EquipmentDatabase.Instance().FindEquipment("GunTurret"));
		GlobeTowerHealthData health = tower.GetComponent<GlobeTowerHealthData>();
		GlobeLocationData site = GlobeDataController.Instance().GetLocationData(2);

		GlobeLocationLinkData link = GlobeDataController.Instance().GetLocationLinks()[0];
		// Signalling the link fully infected damages the tower that targets it and opens a repair
		// mission at its site.
		SigslotController.SendSignal("OnLinkFullyInfected", link);
		Assert.True(health.IsDamaged());
		Assert.True(site.IsRepairMissionAvailable());

		// a damaged turret holds its fire at a passing node until repaired
		Assert.True(link.CreateInfectionNode(0, 1, 1.0f, 0.0f, false));
		InfectionNodeData node = InfectionNodeDataController.Instance().GetNode(0);
		data.BroadcastMessage("OnApplyFixedTimeLapse", 0.2f);
		// Infection is still 1.0, so the damaged turret did not fire during that 0.2 s step.
		Assert.Equal(1.0f, node.GetInfection());
		health.Repair();
		Assert.False(health.IsDamaged());
		Assert.False(site.IsRepairMissionAvailable());
		data.BroadcastMessage("OnApplyFixedTimeLapse", 0.2f);
		Assert.True(node.GetInfection() < 1.0f);

		// selling the tower (or cancelling a build) leaves the site free
		towers.RemoveTower(2);
		Assert.False(towers.GetTowerLocation(2).HasTowerInstalled());
		// BuildTower starts a build that CancelBuilding then drops, leaving neither a build nor an
		// active tower.
		towers.BuildTower(2, EquipmentDatabase.Instance().FindEquipment("GunTurret"));
		towers.CancelBuilding();
		Assert.False(towers.IsBuilding());
		Assert.Equal(0, towers.GetNumActiveTowers());
	}
}
