/*
 * Research tests. CreateData builds an ExtractionData parent holding parameters, player data, a
 * research pot and an equipment database with MP5 and AK47. It sets research costs to 3 points and
 * 10 minutes per upgrade and 20 points and 60 minutes per weapon unlock, broadcasts
 * OnResetProfile, and adds game currency. Widget gives a ResearchableWidget its labels, slider and
 * a finish button that calls OnZomberriesPaidForUpgrade on the widget. The tests click widgets,
 * send time lapses to the database and check states, points, levels and ownership.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J17_Research : GameTest
{
	// ExtractionData15's objects research uses; the equipment database holds the MP5 (owned from the start) whose
	// research tree has a Damage upgrade of 2 levels and the AK47 unlock.
	private static EquipmentDatabase CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		// Sets 15 as the gold cost that GetNumZomberriesToFinish reports for the AK47 unlock.
		Create<CalbemexParams>("CalbemexParams", c => c.m_unlockCostPerWeapon.m_minY = 15, data.transform);
		Create<GeneralAudioManager>("Audio", a => a.m_clips = new GeneralAudioManager.Clip[0], data.transform);
		Create<ResearchPot>("ResearchPot", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform);
		Create<ResearchParams>("ResearchParams", p =>
		{
			// The tests move research on only by sending OnApplyTimeLapse to the database.
			p.m_useRealTimeResearch = false;
			p.m_researchPointsPerUpgrade.m_minY = 3;
			p.m_minutesToUpgrade.m_minY = 10;
			p.m_researchPointsPerWeaponUnlock.m_minY = 20;
			p.m_minutesToWeaponUnlock.m_minY = 60;
		}, data.transform);

		GameObject db = Child(data, "EquipmentDatabase");
		// The database object stays inactive until its whole tree and the EquipmentDatabase
		// component are in place, so Awake runs on the finished hierarchy.
		db.active = false;
		GameObject mp5 = Child(db, "MP5");
		mp5.AddComponent<Equipment>();
		EquipmentStat damage = Child(mp5, "Damage").AddComponent<EquipmentStat>();
		// One value per level from 0 to 2; one upgrade takes the display value to 2.0.
		damage.m_displayStatPerLevel = new[] { 1.0f, 2.0f, 3.0f };
		GameObject ak = Child(db, "AK47");
		ak.AddComponent<Equipment>().m_researchPointCost = 10;
		Child(ak, "Research").AddComponent<ResearchTree15>();
		GameObject tree = Child(mp5, "Research");
		tree.AddComponent<ResearchTree15>();
		GameObject damage1 = Child(tree, "Damage1");
		damage1.AddComponent<Researchable>().m_itemToResearch = damage.gameObject;
		// Damage2 is a child of Damage1 and stays LOCKED until Damage1 is unlocked.
		Child(damage1, "Damage2").AddComponent<Researchable>().m_itemToResearch = damage.gameObject;
		Child(tree, "UnlockAK47").AddComponent<Researchable>().m_itemToResearch = ak;
		foreach (Researchable r in db.GetComponentsInChildren<Researchable>(true))
		{
			r.m_auxiliaryUnlocks = new Researchable[0];
		}
		EquipmentDatabase database = db.AddComponent<EquipmentDatabase>();
		db.active = true;
		Run(0.1f);
		// After this reset the tests find MP5 owned and AK47 not.
		data.BroadcastMessage("OnResetProfile");

		FrontEndScene.CreateGameCurrency();
		Run(0.1f);
		return database;
	}

	private static ResearchableWidget Widget(Researchable researchable)
	{
		ResearchableWidget widget = Create<ResearchableWidget>("Widget" + researchable.name, w =>
		{
			Child(Child(w.gameObject, "ResearchableState"), "RPLabel").AddComponent<UILabel>();
			GameObject researching = Child(w.gameObject, "ResearchingState");
			Child(researching, "Slider").AddComponent<UISlider>();
			Child(researching, "LevelETALabel").AddComponent<UILabel>();
			GameObject finish = Child(researching, "FinishButton");
			Child(finish, "GreenZomberriesLabel").AddComponent<UILabel>();
			// The finish button sends OnZomberriesPaidForUpgrade back to this widget.
			finish.AddComponent<ZomberriesButton>().m_functionName = "OnZomberriesPaidForUpgrade";
			finish.GetComponent<ZomberriesButton>().m_target = w.gameObject;
		});
		widget.Init(researchable);
		return widget;
	}

	[Fact]
	public void ResearchSpendsPointsAndUpgradesTheWeaponWhenTheTimeIsUp()
	{
		EquipmentDatabase db = CreateData();
		PlayerData15 player = PlayerData15.Instance();
		Researchable damage1 = db.transform.Find("MP5/Research/Damage1").GetComponent<Researchable>();
		Researchable damage2 = damage1.transform.Find("Damage2").GetComponent<Researchable>();
		Assert.True(db.IsOwned("MP5"));
		Assert.False(db.IsOwned("AK47"));
		Assert.Equal(Researchable.eState.LOCKED, damage2.GetState());
		// Only Damage1 counts, because Damage2 is locked and the unlock's 20 points are more than
		// the player holds.
		Assert.Equal(1, db.GetNumUpgradableAndAffordable());

		ResearchableWidget widget = Widget(damage1);
		Assert.Equal("3", GameObjectUtils.GetChildComponent<UILabel>(widget.transform, "RPLabel").text);
		widget.SendMessage("OnResearchClicked");
		Run(0.1f);
		// Two points remain after the 3-point cost, so the profile starts with 5.
		Assert.Equal(2, player.GetNumResearchPoints());
		Assert.Equal(Researchable.eState.RESEARCHING, damage1.GetState());
		Assert.True(widget.transform.Find("ResearchingState").gameObject.active);
		// The 10 minutes per upgrade, shown as hours, minutes and seconds.
		Assert.Equal("00:10:00", GameObjectUtils.GetChildComponent<UILabel>(widget.transform, "LevelETALabel").text);

		// 601 seconds passes the 600-second duration.
		db.SendMessage("OnApplyTimeLapse", 601.0f);
		Assert.Equal(Researchable.eState.UNLOCKED, damage1.GetState());
		Assert.Equal(Researchable.eState.RESEARCHABLE, damage2.GetState());
		Assert.Equal(1, db.FindEquipment("MP5").GetLevel());
		Assert.Equal(2.0f, db.transform.Find("MP5/Damage").GetComponent<EquipmentStat>().GetDisplayValue());
		// A further lapse clears the finished research from the active count.
		db.SendMessage("OnApplyTimeLapse", 1.0f);
		Assert.Equal(0, db.GetNumActiveResearchables());
	}

	[Fact]
	public void TooFewPointsAsksToBuyMoreAndGoldFinishesAnUnlock()
	{
		EquipmentDatabase db = CreateData();
		PlayerData15 player = PlayerData15.Instance();
		Researchable unlock = db.transform.Find("MP5/Research/UnlockAK47").GetComponent<Researchable>();
		Assert.Equal(20, unlock.m_researchPoints);
		Assert.Equal(15, unlock.GetNumZomberriesToFinish());
		ResearchableWidget widget = Widget(unlock);
		widget.SendMessage("OnResearchClicked");
		// With too few points the unlock stays RESEARCHABLE and a purchase prompt is shown
		// instead.
		Assert.Equal(Researchable.eState.RESEARCHABLE, unlock.GetState());
		Assert.Equal("TEXT_Purchase_More_ResearchPoints", GameObjectUtils.GetChildComponent<UILabel>(GameCurrencyController.Instance().transform, "MessageLabel").text);

		player.AwardResearchPoints(20);
		// The pot goes to minus the 20 points awarded.
		Assert.Equal(-20.0f, ResearchPot.Instance().GetPotSize());
		widget.SendMessage("OnResearchClicked");
		Run(0.1f);
		// 5 + 20 − 20 leaves 5.
		Assert.Equal(5, player.GetNumResearchPoints());
		Assert.Equal(Researchable.eState.RESEARCHING, unlock.GetState());

		// The finish costs 15, so awarding 16 leaves exactly 1 gold after the click.
		player.AwardZomberries(unlock.GetNumZomberriesToFinish() + 1, "Test");
		widget.transform.Find("ResearchingState/FinishButton").SendMessage("OnClick");
		Assert.Equal(Researchable.eState.UNLOCKED, unlock.GetState());
		Assert.True(db.IsOwned("AK47"));
		Assert.Equal(1, player.GetNumZomberries());
	}
}
