/*
 * Holds gold-price settings on a single scene component, reached through the static Instance
 * accessor that Awake sets. Callers ask the Get methods for prices. Most Get methods evaluate a
 * NormalisedAnimationCurve at a level, count or index and truncate the result to int; a few
 * combine flat fields with curve values. OnSaveTweaks and OnLoadTweaks write tweakable values to a
 * profile and read them back under the CalbemexParams path, and WriteValues dumps the prices to a
 * CSV log.
 */
using System;
using UnityEngine;

public class CalbemexParams : MonoBehaviour
{
	/// <summary>
	/// Pairs an equipment ID with its gold price. Entries live in m_premiumEquipment, and
	/// GetEquipmentCost matches them by exact string equality.
	/// </summary>
	[Serializable]
	public class PremiumEquipment
	{
		public string m_equipmentID;

		public int m_gold = 1;

		/// <summary>
		/// Wraps both fields in their own PushPath/PopPath pair, so every array entry reuses the
		/// same two key names under a different varName. ReadFromProfile must use the same varName
		/// and key names to pair up with this.
		/// </summary>
		public void WriteToProfile(string varName, SaveProfileUtil profile)
		{
			profile.PushPath(varName);
			profile.SerialiseValue<string>("m_equipmentID", ref this.m_equipmentID);
			profile.SerialiseValue<int>("m_gold", ref this.m_gold);
			profile.PopPath();
		}

		public void ReadFromProfile(string varName, LoadProfileUtil profile)
		{
			profile.PushPath(varName);
			profile.SerialiseValue<string>("m_equipmentID", ref this.m_equipmentID);
			profile.SerialiseValue<int>("m_gold", ref this.m_gold);
			profile.PopPath();
		}
	}

	/// <summary>
	/// Base gold price for each premium recruit slot. GetPremiumRecruitCost clamps its index to the
	/// last entry, so every slot past the end costs the final value.
	/// </summary>
	public int[] m_premiumRecruitBaseCost = new int[]
	{
		5,
		10
	};

	public NormalisedAnimationCurve m_premiumSoldierPerLevel = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_deadSoldierPerLevel = new NormalisedAnimationCurve();

	public int m_healSoldierOnHelicopter = 10;

	public int m_healSoldierAtBase = 5;

	public NormalisedAnimationCurve m_finishTowerBuildPerActiveTower = new NormalisedAnimationCurve();

	public CalbemexParams.PremiumEquipment[] m_premiumEquipment = new CalbemexParams.PremiumEquipment[0];

	public NormalisedAnimationCurve m_upgradeEquipmentPerUnlock = new NormalisedAnimationCurve();

	public NormalisedAnimationCurve m_unlockCostPerWeapon = new NormalisedAnimationCurve();

	public int m_fillAccelerationBarCost = 20;

	public int m_fillHeloicopterFuelCost = 5;

	public int m_goldForAmmoRefill = 2;

	public int m_goldForGrenadesRefill = 2;

	public int m_goldAtStart = 5;

	public int m_goldAtStageComplete = 1;

	/// <summary>
	/// Set by Awake, so Instance returns null until some instance has woken, and the last one to
	/// wake replaces any earlier one.
	/// </summary>
	private static CalbemexParams g_instance = null;

	public static CalbemexParams Instance()
	{
		return CalbemexParams.g_instance;
	}

	private void Awake()
	{
		CalbemexParams.g_instance = this;
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("CalbemexParams");
		profile.SerialiseValue<int[]>("m_premiumRecruitBaseCost", ref this.m_premiumRecruitBaseCost);
		profile.SerialiseValue<int>("m_healSoldierOnHelicopter", ref this.m_healSoldierOnHelicopter);
		profile.SerialiseValue<int>("m_healSoldierAtBase", ref this.m_healSoldierAtBase);
		this.m_premiumSoldierPerLevel.SaveToProfile("m_premiumSoldierPerLevel", profile);
		this.m_deadSoldierPerLevel.SaveToProfile("m_deadSoldierPerLevel", profile);
		this.m_finishTowerBuildPerActiveTower.SaveToProfile("m_finishTowerBuildPerActiveTower", profile);
		this.m_upgradeEquipmentPerUnlock.SaveToProfile("m_upgradeEquipmentPerUnlock", profile);
		this.m_unlockCostPerWeapon.SaveToProfile("m_unlockCostPerWeapon", profile);
		// The entry count is written ahead of the entries so that OnLoadTweaks can size the array
		// before reading them. Entries are keyed PremiumEquipment0, PremiumEquipment1 and so on.
		profile.AddInt("m_premiumEquipment.Length", this.m_premiumEquipment.Length);
		for (int i = 0; i < this.m_premiumEquipment.Length; i++)
		{
			this.m_premiumEquipment[i].WriteToProfile("PremiumEquipment" + i, profile);
		}
		profile.SerialiseValue<int>("m_fillAccelerationBarCost", ref this.m_fillAccelerationBarCost);
		profile.SerialiseValue<int>("m_fillHeloicopterFuelCost", ref this.m_fillHeloicopterFuelCost);
		profile.SerialiseValue<int>("m_goldForAmmoRefill", ref this.m_goldForAmmoRefill);
		profile.SerialiseValue<int>("m_goldForGrenadesRefill", ref this.m_goldForGrenadesRefill);
		profile.SerialiseValue<int>("m_goldAtStart", ref this.m_goldAtStart);
		profile.SerialiseValue<int>("m_goldAtStageComplete", ref this.m_goldAtStageComplete);
		profile.PopPath();
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("CalbemexParams");
		profile.SerialiseValue<int[]>("m_premiumRecruitBaseCost", ref this.m_premiumRecruitBaseCost);
		profile.SerialiseValue<int>("m_healSoldierOnHelicopter", ref this.m_healSoldierOnHelicopter);
		profile.SerialiseValue<int>("m_healSoldierAtBase", ref this.m_healSoldierAtBase);
		this.m_premiumSoldierPerLevel.LoadFromProfile("m_premiumSoldierPerLevel", profile);
		this.m_finishTowerBuildPerActiveTower.LoadFromProfile("m_finishTowerBuildPerActiveTower", profile);
		this.m_upgradeEquipmentPerUnlock.LoadFromProfile("m_upgradeEquipmentPerUnlock", profile);
		this.m_unlockCostPerWeapon.LoadFromProfile("m_unlockCostPerWeapon", profile);
		// A missing count defaults to 0, which replaces the array with an empty one.
		int @int = profile.GetInt("m_premiumEquipment.Length", 0);
		this.m_premiumEquipment = new CalbemexParams.PremiumEquipment[@int];
		for (int i = 0; i < @int; i++)
		{
			// Fresh instances are needed because the new array holds only nulls, and
			// ReadFromProfile fills an existing object.
			this.m_premiumEquipment[i] = new CalbemexParams.PremiumEquipment();
			this.m_premiumEquipment[i].ReadFromProfile("PremiumEquipment" + i, profile);
		}
		profile.SerialiseValue<int>("m_fillAccelerationBarCost", ref this.m_fillAccelerationBarCost);
		profile.SerialiseValue<int>("m_fillHeloicopterFuelCost", ref this.m_fillHeloicopterFuelCost);
		profile.SerialiseValue<int>("m_goldForAmmoRefill", ref this.m_goldForAmmoRefill);
		profile.SerialiseValue<int>("m_goldForGrenadesRefill", ref this.m_goldForGrenadesRefill);
		profile.SerialiseValue<int>("m_goldAtStart", ref this.m_goldAtStart);
		profile.SerialiseValue<int>("m_goldAtStageComplete", ref this.m_goldAtStageComplete);
		profile.PopPath();
	}

	/// <summary>
	/// A linear scan that returns the gold of the first entry whose ID equals equipID. An unknown
	/// or null ID costs 0. Every entry in the array must be non-null.
	/// </summary>
	public int GetEquipmentCost(string equipID)
	{
		CalbemexParams.PremiumEquipment[] premiumEquipment = this.m_premiumEquipment;
		for (int i = 0; i < premiumEquipment.Length; i++)
		{
			CalbemexParams.PremiumEquipment premiumEquipment2 = premiumEquipment[i];
			if (equipID == premiumEquipment2.m_equipmentID)
			{
				return premiumEquipment2.m_gold;
			}
		}
		return 0;
	}

	/// <summary>
	/// Adds the clamped base cost to the per-level curve value truncated to int. With the default
	/// {5, 10}, index 0 gives 5 and any higher index gives 10. If the curve gives 3.7 at the level,
	/// index 4 costs 10 + 3 = 13.
	/// </summary>
	public int GetPremiumRecruitCost(int index, int level)
	{
		return this.m_premiumRecruitBaseCost[Mathf.Min(index, this.m_premiumRecruitBaseCost.Length - 1)] + (int)this.m_premiumSoldierPerLevel.Evaluate((float)level);
	}

	public int GetKilledSoldierCost(int level)
	{
		return (int)this.m_deadSoldierPerLevel.Evaluate((float)level);
	}

	/// <summary>
	/// Caps the flat heal price at the revive price for the same level. With m_healSoldierAtBase 5
	/// and a revive cost of 3, healing costs 3; if revive costs 8, healing costs 5.
	/// </summary>
	public int GetHealSoldierAtBaseCost(int level)
	{
		return Mathf.Min(this.m_healSoldierAtBase, this.GetKilledSoldierCost(level));
	}

	/// <summary>
	/// Same cap as the base heal, using the helicopter price instead.
	/// </summary>
	public int GetHealSoldierOnHelicopterCost(int level)
	{
		return Mathf.Min(this.m_healSoldierOnHelicopter, this.GetKilledSoldierCost(level));
	}

	/// <summary>
	/// Needs TowerLocationDataController to be available. The curve is evaluated at the current
	/// number of active towers, so each extra tower can move the price along the curve.
	/// </summary>
	public int GetTowerBuildCost()
	{
		return (int)this.m_finishTowerBuildPerActiveTower.Evaluate((float)TowerLocationDataController.Instance().GetNumActiveTowers());
	}

	public int GetUpgradeEquipmentCost(int unlockIndex)
	{
		return (int)this.m_upgradeEquipmentPerUnlock.Evaluate((float)unlockIndex);
	}

	public int GetUnlockWeaponCost(int weaponNumber)
	{
		return (int)this.m_unlockCostPerWeapon.Evaluate((float)weaponNumber);
	}

	/// <summary>
	/// Writes each curve as a table with a title and axis labels, and each flat price as a "label,
	/// value" line. Empty lines separate the sections.
	/// </summary>
	public void WriteValues(CSVLogger logger)
	{
		this.m_premiumSoldierPerLevel.WriteValues(logger, "Premium Soldier Gold Cost", "Level", "Gold", 1f);
		this.m_deadSoldierPerLevel.WriteValues(logger, "Revive Dead Soldier", "Level", "Gold", 1f);
		logger.WriteLine(string.Empty);
		logger.WriteLine("Gold to heal Soldier on Chopper, " + this.m_healSoldierOnHelicopter);
		logger.WriteLine("Gold to heal Soldier at Base, " + this.m_healSoldierAtBase);
		this.m_finishTowerBuildPerActiveTower.WriteValues(logger, "Finish Tower Gold Cost", "Active Towers", "Gold", 1f);
		this.m_upgradeEquipmentPerUnlock.WriteValues(logger, "Instant Upgrade Weapon", "Upgrade Number", "Gold", 1f);
		this.m_unlockCostPerWeapon.WriteValues(logger, "Instant Research New Weapon", "Unlock Number", "Gold", 1f);
		logger.WriteLine("Gold To Refuel Helicopter, " + this.m_fillHeloicopterFuelCost);
		logger.WriteLine("Gold To Fill Acceleration Bar, " + this.m_fillAccelerationBarCost);
		logger.WriteLine("Gold For Ammo Refill, " + this.m_goldForAmmoRefill);
		logger.WriteLine("Gold For Grenades Refill, " + this.m_goldForGrenadesRefill);
		logger.WriteLine(string.Empty);
		logger.WriteLine("Gold to start, " + this.m_goldAtStart);
		logger.WriteLine("Gold for stage complete, " + this.m_goldAtStageComplete);
	}
}
