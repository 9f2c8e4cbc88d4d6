/*
 * Builds the profile data, soldier model and currency dialogs for the roster of soldiers and
 * recruits, then drives the roster in two ways. The squad select screen assigns a soldier to a
 * helicopter and recruits a new one once credits allow. The second test kills soldiers and checks
 * that a save and load drops the dead. Prefab and Activate bracket each prefab's setup: objects
 * start inactive and are registered and activated only once their children are in place.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J20_RosterAndRecruiting : GameTest
{
	// ExtractionData15's objects the roster uses, the IAP dialogs, and the soldier model prefab (5 stats of 4 levels).
	private static SoldierRoster CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<CalbemexParams>("CalbemexParams", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");

		GameObject soldier = Prefab("Soldier");
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			SoldierStat stat = Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
			stat.m_type = (eSoldierStat)i;
			stat.m_xpToUpgrade.m_maxX = 4;
		}
		// The soldier prefab is activated and registered inside the roster's setup, so the model
		// has all its stats before the roster uses it.
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = Activate(soldier); r.m_costPerLevel = new[] { 100, 150, 200 }; }, data.transform);
		roster.SendMessage("OnResetProfile");

		FrontEndScene.CreateGameCurrency();
		Run(0.1f);
		return roster;
	}

	private static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		return go;
	}

	private static GameObject Activate(GameObject prefab)
	{
		// The registry path is "Test/" plus the object's name, for example "Test/SoldierItem".
		Engine.RegisterPrefab("Test/" + prefab.name, prefab);
		prefab.active = true;
		return prefab;
	}

	private static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	[Fact]
	public void SquadSelectAssignsSoldiersAndRecruitsForCredits()
	{
		SoldierRoster roster = CreateData();
		Assert.Equal(2, roster.m_soldiers.Count);
		Assert.Equal(20, roster.GetMaxSoldierLevel());

		GameObject item = Prefab("SoldierItem");
		item.AddComponent<SquadSelectSoldierItem>();
		Label(item, "NameLabel");
		GameObject recruit = Prefab("RecruitItem");
		recruit.AddComponent<SquadSelectRecruitItem>();
		Label(recruit, "LevelLabel");
		Label(Child(recruit, "CreditsButton"), "Label");
		Label(Child(recruit, "ZomberriesButton"), "GreenZomberriesLabel").transform.parent.gameObject.AddComponent<ZomberriesButton>();

		Create<FrontEndScreen>("LocationSearchScreen");
		Create<FrontEndScreen>("OutPostControlScreen");
		FrontEndScreen screen = Create<FrontEndScreen>("SquadSelectScreen");
		UILabel capacity = Label(screen.gameObject, "CapacityLabel");
		Create<SRUIGrid>("SoldierList", null, screen.transform).gameObject.AddComponent<SquadSelectSoldierList>();
		SquadSelectSoldierList list = screen.GetComponentInChildren<SquadSelectSoldierList>();
		list.m_soldierItem = Activate(item);
		list.m_soldierRecruitItem = Activate(recruit);
		list.m_specialRecruitItems = new IAPEliteSoldierData[0];
		screen.gameObject.AddComponent<SquadSelectScreen>();
		FrontEndStateController flow = Create<FrontEndStateController>("FrontEnd");
		HelicopterData heli = Create<HelicopterData>("Heli", null, flow.transform);
		heli.Init("Alpha", 3, "Heli01", -1, Quaternion.identity);
		flow.SetSelectedHelicopter(heli);
		flow.SetSelectedTower(Create<GlobeTowerData>("Tower"));
		Run(0.1f);

		flow.TransitionToNewScreen("SquadSelectScreen");
		Run(0.1f);
		Assert.True(flow.IsAtScreen("SquadSelectScreen"));
		Assert.Equal("0/4", capacity.text);
		// the 2 soldiers, a level 1 recruit for credits and level 3 and 7 recruits for gold
		Assert.Equal(5, list.transform.childCount);
		list.transform.Find(roster.m_soldiers[0].GetName()).SendMessage("OnClick");
		Run(0.1f);
		Assert.Equal("1/4", capacity.text);

		Transform level1 = list.transform.Find("Recruit 0");
		// A cost of 100 for a level 1 recruit shows as "100,000".
		Assert.Equal("100,000", level1.Find("CreditsButton").GetComponentInChildren<UILabel>().text);
		// With no credits, recruiting adds no soldier and opens the currency dialog instead.
		level1.SendMessage("OnRecruitClicked");
		Assert.Equal(2, roster.m_soldiers.Count);
		Assert.True(GameCurrencyController.Instance().IsShowing());

		// 130 pays the 100 for the recruit, leaving 30 credits.
		PlayerData15.Instance().AwardCredits(130);
		level1.SendMessage("OnRecruitClicked");
		Run(0.1f);
		Assert.Equal(3, roster.m_soldiers.Count);
		Assert.Equal(30, PlayerData15.Instance().GetNumCredits());
		Assert.True(roster.m_soldiers[2].IsAssignedToHelicopter(3));
		Assert.Equal("2/4", capacity.text);

		screen.SendMessage("OnConfirmClicked");
		Run(0.1f);
		Assert.True(flow.IsAtScreen("OutPostControlScreen"));
	}

	[Fact]
	public void KilledSoldiersLeaveTheRosterAndDeadOnesAreDroppedOnLoad()
	{
		SoldierRoster roster = CreateData();
		Assert.Equal(250, roster.GetCostToRecruitLevel(3));

		SoldierData first = roster.m_soldiers[0];
		// A soldier killed through the roster is marked dead and removed from its list at once.
		roster.SoldierKilled(first);
		Assert.True(first.IsDead());
		Assert.Single(roster.m_soldiers);

		SoldierData recruit = roster.CreateNewSoldier(7, 12);
		Assert.Equal(7, recruit.GetLevel());
		Assert.Equal(eSoldierLocation.AT_BASE, recruit.GetLocation());
		// Killing the recruit on the soldier alone leaves it in the roster's list until the reload
		// below drops it.
		recruit.KillSoldier();

		// The save and load share one in-memory SerializationInfo, so the load reads exactly what
		// was just saved.
		SerializationInfo info = new SerializationInfo(typeof(object), new FormatterConverter());
		roster.SendMessage("OnSaveProfile", new SaveProfileUtil(info));
		roster.SendMessage("OnLoadProfile", new LoadProfileUtil(info));
		Run(0.1f);
		Assert.Single(roster.m_soldiers);
		Assert.Equal(roster.m_soldiers[0].GetName(), roster.FindSoldierByName(roster.m_soldiers[0].GetName()).GetName());
		Assert.Null(roster.FindSoldierByName(recruit.GetName()));
	}
}
