/*
 * Holds the upgrade counters for the droid item and reads each counter as an index into an
 * inspector-set curve. The curves give stats-bar ratios and the values that OnApplyUpgrades writes
 * onto the spawned droid's gun, movement, special weapon and damage components. Purchases raise
 * one counter per stat name. Load, save and reset keep the counters in the profile under keys
 * prefixed with the GameObject name, and DebugMaxOut sets them from a 0–1 scale.
 */
using UnityEngine;
using System.Runtime.Serialization;

public class DroidStats : MonoBehaviour {

	/// <summary>
	/// Each counter indexes its matching curve and must stay below that curve's length; the battery
	/// counter indexes m_distanceCurve.
	/// </summary>
	private int m_upgradedDamageStat;
	private int m_upgradedAmmoStat;
	private int m_turretSpeedStat;
	private int m_upgradedBatteryStat;
	private int m_upgradedArmourStat;
	
	public float[] m_damageCurve = new float[3];
	public float[] m_turretSpeedCurve = new float[3];
	public int[] m_ammoCurve = new int[3];
	public float[] m_distanceCurve = new float[3];
	/// <summary>
	/// With only two armour entries by default, one armour upgrade already reaches the last index.
	/// </summary>
	public float[] m_armourCurve = new float[2];

	int m_capacity = 1;

	// Use this for initialization
	void Awake () {
	}
	
	public float GetStatsBarDamageValue(){
		// Ratio to the top curve value, e.g. {10,20,40} at index 2 gives 40/40 = 1.0.
		return m_damageCurve[m_upgradedDamageStat] / m_damageCurve[ m_damageCurve.Length-1];
	}
	
	public float GetStatsBarTurretSpeedValue(){
		return m_turretSpeedCurve[m_turretSpeedStat] / m_turretSpeedCurve[ m_turretSpeedCurve.Length-1];
	}
	
	public float GetStatsBarBatteryValue(){
		return m_distanceCurve[m_upgradedBatteryStat] / m_distanceCurve[ m_distanceCurve.Length-1];
	}

	public int GetAmmo(){
		return m_ammoCurve[m_upgradedAmmoStat];
	}
	
	public int GetCapacity(){
		return m_capacity;
	}
	
	public int GetDamageStat(){
		return m_upgradedDamageStat;
	}
	
	public int GetTurretSpeedStat(){  
		return m_turretSpeedStat;
	}
	
	public int GetAmmoStat(){ 
		return m_upgradedAmmoStat;
	}
	
	public int GetDistanceStat(){
		return m_upgradedBatteryStat;
	}
	
	public void OnEquipmentPurchased(){
		GameData.GetInventory().SetSpecial2("Droid");
	}
	
	void OnUpgradePurchased( string statName ){
		// A stat name that matches none of these branches changes nothing.
		if ( statName == "Damage" ){
			m_upgradedDamageStat++;
		}else if ( statName == "Ammo" ){
			m_upgradedAmmoStat++;
		}else if ( statName == "Speed" ){
			m_turretSpeedStat++;
		}else if ( statName == "Battery" ){
			m_upgradedBatteryStat++;
		}else if ( statName == "Capacity" ){
			m_capacity++;
		}else if ( statName == "Armour" ){
			m_upgradedArmourStat++;
		}
	}

	// apply upgrades to droid game game object
	void OnApplyUpgrades( GameObject droidGameObject ){
		// Setup the droid gun
		DroidGun gun = droidGameObject.GetComponentInChildren<DroidGun>();
		// The gun gets raw curve values, not the normalised stats-bar ratios.
		gun.m_turnSpeed = m_turretSpeedCurve[ GetTurretSpeedStat() ];
		gun.m_damage = m_damageCurve[ GetDamageStat() ];
		gun.m_ammo = m_ammoCurve[ GetAmmoStat() ];

		// Droid movement
		DroidPlacement movement = droidGameObject.GetComponent<DroidPlacement>();
		// Movement speed is fixed and no upgrade changes it.
		movement.m_speed = 4.0f;
		movement.m_maxDistance = m_distanceCurve[ GetDistanceStat() ];

		// Droid capacity
		DroneSpecialWeapon specialWeapon = droidGameObject.GetComponentInChildren<DroneSpecialWeapon>();
		specialWeapon.m_capacity = m_capacity;

		// Droid armour
		CanBeAttackedByEnemy resistantToDamage = droidGameObject.GetComponentInChildren<CanBeAttackedByEnemy>();
		resistantToDamage.m_damageScale = m_armourCurve[ m_upgradedArmourStat ];
	}

	///////Profile Saving/Loading//////
	public void OnLoadProfile( SerializationInfo info ){
		// A key missing from the profile makes GetValue throw a SerializationException.
		m_upgradedDamageStat = (int)info.GetValue( name + "Damage", typeof(int) );
		m_upgradedAmmoStat = (int)info.GetValue( name + "Ammo", typeof(int) );
		m_turretSpeedStat = (int)info.GetValue( name + "Speed", typeof(int) );
		// The battery counter is stored under the "Distance" key, and save must use the same key.
		m_upgradedBatteryStat = (int)info.GetValue( name + "Distance", typeof(int) );
		m_upgradedArmourStat = (int)info.GetValue( name + "Armour", typeof(int) );
		m_capacity = (int)info.GetValue( name + "Capacity", typeof(int) );
	}
	
	public void OnSaveProfile(  SerializationInfo info  ){
		info.AddValue( name + "Damage", m_upgradedDamageStat );
		info.AddValue( name + "Ammo", m_upgradedAmmoStat );
		info.AddValue( name + "Speed", m_turretSpeedStat );
		info.AddValue( name + "Distance", m_upgradedBatteryStat );
		info.AddValue( name + "Armour", m_upgradedArmourStat );
		info.AddValue( name + "Capacity", m_capacity );
	}
	
	public void OnResetProfile(){
		m_upgradedArmourStat = 0;
		m_upgradedDamageStat = 0;
		m_upgradedAmmoStat = 0;
		m_turretSpeedStat = 0;
		m_upgradedBatteryStat = 0;
		m_capacity = 1;
	}
	
	public void DebugMaxOut(float scale){
		// Scale 1 puts every counter on its curve's last index; scale 0.6 on the two-entry armour
		// curve gives floor(0.6*1) = 0.
		m_upgradedDamageStat = Mathf.FloorToInt( scale * (m_damageCurve.Length-1) );
		m_upgradedAmmoStat = Mathf.FloorToInt( scale * (m_ammoCurve.Length-1) );
		m_turretSpeedStat = Mathf.FloorToInt( scale * (m_turretSpeedCurve.Length-1) );
		m_upgradedBatteryStat = Mathf.FloorToInt( scale * (m_distanceCurve.Length-1) );
		m_upgradedArmourStat = Mathf.FloorToInt( scale * (m_armourCurve.Length-1) );
		// Capacity is set straight to 2 and does not depend on the scale.
		m_capacity = 2;
	}
}
