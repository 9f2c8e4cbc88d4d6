/*
 * Sets up the profile data and a soldier model whose stats are trained with XP, then checks
 * training and the boost and healing rules. The training screen spends a soldier's XP on armor and
 * raises the level, and it shows the XP offer when too little is left. The second test applies an
 * XP boost and heals a wounded soldier over a time lapse. CreateData resets both the player and
 * the roster profiles before either test reads a soldier.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J21_TrainingAndXP : GameTest
{
	// ExtractionData15's objects training uses (a soldier model of 5 stats, 4 levels, 1000 to 3000 XP a level) and the IAP dialogs.
	private static SoldierRoster CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<MetaGameParams>("MetaGameParams", null, data.transform);
		Create<NotificationManager>("Notifications", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");

		// The shared soldier prefab supplies the stat model described above.
		GameObject soldier = FrontEndScene.CreateSoldierPrefab();
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100, 150 }; }, data.transform);
		roster.SendMessage("OnResetProfile");

		FrontEndScene.CreateGameCurrency();
		Run(0.1f);
		return roster;
	}

	private static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	[Fact]
	public void TrainingScreenSpendsXPOnAStatAndLevelsTheSoldierUp()
	{
		SoldierRoster roster = CreateData();
		SoldierData soldier = roster.m_soldiers[0];
		// 1500 XP pays for one armor level at 1000, leaving 500.
		soldier.AwardXP(1500);

		SoldierTrainingScreen screen = Create<SoldierTrainingScreen>("SoldierTrainingScreen", s =>
		{
			GameObject go = s.gameObject;
			Label(go, "XPAvailableLabel");
			Label(go, "SoldierLevelLabel");
			Label(go, "NameLabel");
			GameObject level = Child(go, "Level");
			level.AddComponent<Animation>();
			Child(level, "Sparks");
			Child(go, "SoldierUpgradeScanner").AddComponent<Animation>();
			GameObject armor = Child(go, "Armor");
			Label(Child(armor, "UpgradeButton"), "CostLabel");
			Label(armor, "LevelLabel");
			GameObject bar = Child(armor, "LevelBar");
			bar.AddComponent<SoldierLevelBarWidget>();
			Child(bar, "Slider").AddComponent<UISlider>();
			Label(bar, "LevelETALabel");
			Label(Child(bar, "FinishButton"), "GreenZomberriesLabel").transform.parent.gameObject.AddComponent<ZomberriesButton>();
			armor.AddComponent<SoldierStatUpgradeWidget>().m_statType = eSoldierStat.SOLDIER_STAT_ArmorStat;
		});
		Transform armorWidget = screen.transform.Find("Armor");
		screen.Init(soldier);
		Run(0.1f);
		Assert.Equal(soldier.GetName(), GameObjectUtils.GetChildComponent<UILabel>(screen.transform, "NameLabel").text);
		Assert.Equal("1,500", GameObjectUtils.GetChildComponent<UILabel>(screen.transform, "XPAvailableLabel").text);
		// The first armor level costs 1000 XP, shown as "1,000".
		Assert.Equal("1,000", GameObjectUtils.GetChildComponent<UILabel>(armorWidget, "CostLabel").text);

		armorWidget.SendMessage("OnUpgradeClicked");
		Run(0.1f);
		Assert.Equal(1, soldier.GetStatLevel(eSoldierStat.SOLDIER_STAT_ArmorStat));
		Assert.Equal(1, soldier.GetLevel());
		Assert.Equal(1000, soldier.GetTotalXPSpent());
		Assert.Equal(1, roster.GetMaxTrainedSoldierLevel());
		Assert.Equal("500", GameObjectUtils.GetChildComponent<UILabel>(screen.transform, "XPAvailableLabel").text);
		// The level label reads "2" while GetLevel returns 1.
		Assert.Equal("2", GameObjectUtils.GetChildComponent<UILabel>(screen.transform, "SoldierLevelLabel").text);
		Assert.True(screen.transform.Find("Level/Sparks").gameObject.active);

		// 500 XP left does not pay for the next level: the XP boost offer is shown instead
		armorWidget.SendMessage("OnUpgradeClicked");
		Assert.Equal(1, soldier.GetLevel());
		Assert.Equal("TEXT_Purchase_More_XP", GameObjectUtils.GetChildComponent<UILabel>(GameCurrencyController.Instance().transform, "MessageLabel").text);
	}

	[Fact]
	public void BoostsAddXPAndWoundedSoldiersHealAtBase()
	{
		SoldierRoster roster = CreateData();
		SoldierData soldier = roster.m_soldiers[1];
		// With a 0.5 XP boost active, 1000 awarded XP becomes 1000 × 1.5 = 1500 available.
		PlayerData15.Instance().AwardBoost(PlayerData15.eBoostType.XP, 0.5f, 1.0f);
		soldier.AwardXP(1000);
		Assert.Equal(1500, soldier.GetAvailableXP());

		// Dropping to half health starts the healing, with 450 to heal.
		soldier.SetHealth(0.5f);
		Assert.True(soldier.IsHealing());
		// The time is compared to one decimal place.
		Assert.Equal(450.0f, soldier.GetTimeToHeal(), 1);
		// A lapse of 1.0 sent through the roster heals the soldier fully and ends the healing.
		roster.SendMessage("OnApplyTimeLapse", 1.0f);
		Assert.Equal(1.0f, soldier.GetHealth());
		Assert.False(soldier.IsHealing());
	}
}
