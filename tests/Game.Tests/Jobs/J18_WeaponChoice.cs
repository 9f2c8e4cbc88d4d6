/*
 * Builds the weapon data and soldier roster that the front end reads, then drives two flows. In
 * the first flow, a soldier's equip widget opens the weapon select screen, which lists owned and
 * buyable primary guns. A buy is refused until the player has enough credits, and a successful buy
 * equips the gun back on the widget. In the second flow, a helicopter special weapon slot takes a
 * picked weapon and its armed count. Both tests share CreateData, which must run first because it
 * resets the profiles and creates the currency controller the screens use.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J18_WeaponChoice : GameTest
{
	// ExtractionData15's objects the weapon choice uses: the roster and the equipment database (MP5, G18, grenade and
	// the AK47 owned from the start, the AK47 sold for 50, the M4 still to research, a sentry gun special weapon).
	private static SoldierRoster CreateData()
	{
		// The root takes the ExtractionData component first, and every later manager is parented
		// under its transform.
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		GameObject db = Child(data, "EquipmentDatabase");
		db.active = false;
		db.AddComponent<EquipmentDatabase>();
		Weapon(db, "MP5", Equipment.eType.PRIMARY, 0, 0);
		Weapon(db, "G18", Equipment.eType.SECONDARY, 0, 0);
		Weapon(db, "StandardGrenade", Equipment.eType.OTHER, 0, 0);
		Weapon(db, "AK47", Equipment.eType.PRIMARY, 50, 0);
		Weapon(db, "M4", Equipment.eType.PRIMARY, 80, 10);
		Weapon(db, "Sentry", Equipment.eType.SPECIAL, 0, 0).m_niceName = "Sentry Gun";
		db.active = true;

		GameObject soldier = new GameObject("Soldier");
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			// Casting 0 to 4 to eSoldierStat gives one child per stat, each named after its enum
			// value and typed to match.
			Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>().m_type = (eSoldierStat)i;
		}
		// The soldier model is registered while inactive so the roster can instance it; it is then
		// reactivated so the roster's reset can use it.
		Engine.RegisterPrefab("Test/Soldier", soldier);
		soldier.active = true;
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100, 150 }; }, data.transform);
		roster.SendMessage("OnResetProfile");

		FrontEndScene.CreateGameCurrency();
		// Running the engine briefly lets the created components run their start-up before the
		// roster is handed back.
		Run(0.1f);
		return roster;
	}

	private static Equipment Weapon(GameObject db, string name, Equipment.eType type, int cost, int researchPoints)
	{
		Equipment weapon = Child(db, name).AddComponent<Equipment>();
		weapon.m_niceName = name;
		weapon.m_type = type;
		weapon.m_cost = cost;
		weapon.m_researchPointCost = researchPoints;
		return weapon;
	}

	[Fact]
	public void WeaponSelectBuysAndEquipsAGunForTheSoldier()
	{
		SoldierRoster roster = CreateData();
		SoldierData soldier = roster.m_soldiers[0];

		GameObject item = new GameObject("WeaponItem");
		item.active = false;
		item.AddComponent<WeaponSelectItem>();
		Child(item, "NameLabel").AddComponent<UILabel>();
		Child(item, "CostLabel").AddComponent<UILabel>();
		Child(item, "BuyState");
		Child(item, "EquippedState");
		Engine.RegisterPrefab("Test/WeaponItem", item);
		item.active = true;

		FrontEndScreen squad = Create<FrontEndScreen>("LocationSearchScreen");
		EquipSoldierWidget widget = Create<EquipSoldierWidget>("EquipSoldier", w =>
		{
			Child(Child(w.gameObject, "NameLabel"), "Label").AddComponent<UILabel>();
			Child(Child(w.gameObject, "LevelLabel"), "Label").AddComponent<UILabel>();
			Child(w.gameObject, "HealthBar").AddComponent<UISlider>();
			// The chain ends on the label, so transform.parent climbs back to PrimaryGun, which
			// receives the GunSelectionWidget that opens the weapon list on click.
			Child(Child(w.gameObject, "PrimaryGun"), "WeaponNameLabel").AddComponent<UILabel>().transform.parent.gameObject.AddComponent<GunSelectionWidget>();
		}, squad.transform);
		FrontEndScreen screen = Create<FrontEndScreen>("WeaponSelectScreen");
		// The list sits under the screen's grid and instances the inactive WeaponItem prefab for
		// each row.
		WeaponSelectList list = Create<SRUIGrid>("WeaponList", null, screen.transform).gameObject.AddComponent<WeaponSelectList>();
		list.m_weaponItem = item;
		screen.gameObject.AddComponent<WeaponSelectScreen>();
		FrontEndStateController flow = Create<FrontEndStateController>("FrontEnd");
		Run(0.1f);

		widget.Init(soldier);
		Run(0.1f);
		Assert.Equal(soldier.GetName(), widget.transform.Find("NameLabel/Label").GetComponent<UILabel>().text);
		UILabel gunLabel = widget.transform.Find("PrimaryGun/WeaponNameLabel").GetComponent<UILabel>();
		Assert.Equal("MP5", gunLabel.text);

		widget.transform.Find("PrimaryGun").SendMessage("OnClick");
		Run(0.1f);
		Assert.True(flow.IsAtScreen("WeaponSelectScreen"));
		// the primary guns the player owns: the soldier's MP5 and the AK47 to buy; the M4 is not researched
		Assert.Equal(2, list.transform.childCount);
		Transform ak = null;
		foreach (Transform t in list.transform)
		{
			// Rows are found by their name label, because the list's row order is not relied on.
			if (t.Find("NameLabel").GetComponent<UILabel>().text == "AK47")
			{
				ak = t;
			}
		}
		Assert.True(ak.Find("BuyState").gameObject.active);
		// An m_cost of 50 is displayed as "50,000" on the cost label.
		Assert.Equal("50,000", ak.Find("CostLabel").GetComponent<UILabel>().text);

		// With 0 credits the click does not buy: the primary stays MP5, and the currency dialog
		// opens with its purchase-more-credits message.
		ak.SendMessage("OnClick");
		Assert.Equal("MP5", soldier.GetPrimaryWeapon());
		Assert.Equal("TEXT_Purchase_More_Credits", GameObjectUtils.GetChildComponent<UILabel>(GameCurrencyController.Instance().transform, "MessageLabel").text);

		// 60 credits cover the AK47's 50, so the second click buys and equips it, leaving 10.
		PlayerData15.Instance().AwardCredits(60);
		ak.SendMessage("OnClick");
		Assert.Equal("AK47", soldier.GetPrimaryWeapon());
		Assert.True(soldier.IsEquipmentOwned("AK47"));
		Assert.Equal(10, PlayerData15.Instance().GetNumCredits());
		Assert.True(ak.Find("EquippedState").gameObject.active);

		// Confirming returns to the squad screen, and the widget's gun label picks up the new
		// primary.
		screen.SendMessage("OnConfirmClicked");
		Run(0.1f);
		Assert.True(flow.IsAtScreen("LocationSearchScreen"));
		Assert.Equal("AK47", gunLabel.text);
	}

	[Fact]
	public void HelicopterSpecialWeaponSlotTakesTheChosenWeaponAndItsCount()
	{
		CreateData();
		HelicopterData heli = Create<HelicopterData>("Heli");
		SpecialWeaponSelectionWidget widget = Create<SpecialWeaponSelectionWidget>("Slot", w =>
		{
			Child(w.gameObject, "WeaponNameLabel").AddComponent<UILabel>();
			GameObject num = Child(w.gameObject, "Num");
			Child(num, "MinusButton").AddComponent<BoxCollider>();
			Child(num, "PlusButton").AddComponent<BoxCollider>();
			Child(num, "NumLabel").AddComponent<UILabel>();
			num.AddComponent<PlusMinusWidget>().m_target = w.gameObject;
		});
		widget.Init(heli, 0);
		Assert.Equal("TEXT_Selection_None", GameObjectUtils.GetChildComponent<UILabel>(widget.transform, "WeaponNameLabel").text);
		// The count controls stay hidden while the slot has no weapon.
		Assert.False(widget.transform.Find("Num").gameObject.active);

		// the weapon picker's answer (its caller is not in the code)
		typeof(SpecialWeaponSelectionWidget).GetMethod("OnWeaponSelected", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(widget, new object[] { true, "Sentry" });
		// After the pick, the slot holds one sentry, and the count label reads "1".
		Assert.Equal("Sentry Gun", GameObjectUtils.GetChildComponent<UILabel>(widget.transform, "WeaponNameLabel").text);
		Assert.Equal("Sentry", heli.GetSpecialWeapon(0).name);
		Assert.True(heli.IsSpecialWeaponOnBoard("Sentry"));
		Assert.Equal(1, heli.GetNumSpecialWeaponsArmed(0));
		Assert.Equal("1", GameObjectUtils.GetChildComponent<UILabel>(widget.transform, "NumLabel").text);

		// Removing from the plus/minus widget lowers the armed count from 1 to 0.
		widget.transform.Find("Num").SendMessage("OnStartRemoving");
		Assert.Equal(0, heli.GetNumSpecialWeaponsArmed(0));
	}
}
