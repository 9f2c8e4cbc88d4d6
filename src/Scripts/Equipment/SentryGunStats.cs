/*
 * Tracks the sentry gun's upgrade levels as indices into the curve arrays. OnUpgradePurchased
 * raises a level by stat name, OnApplyUpgrades writes the current curve values onto a deployed
 * gun's components, and the stats-bar getters scale the current value by the last curve entry.
 * Levels and capacity are saved, loaded and reset under keys built from this object's name.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;

public class SentryGunStats : MonoBehaviour {

	/// <summary>
	/// Each level indexes its curve directly, so it must stay below that curve's length; capacity
	/// is a plain count starting at 1.
	/// </summary>
	private int m_upgradedDamageStat = 0;
	private int m_upgradedRangeStat = 0;
	private int m_upgradedAmmoStat = 0;
	private int m_upgradedTurretSpeedStat = 0;
	private int m_upgradedArmourStat = 0;
	
	public float[] m_ranges = new float[3];	
	public float[] m_damageCurve = new float[3];
	public float[] m_turretSpeedCurve = new float[3];
	public int[] m_ammoCurve = new int[3];
	public float[] m_armourCurve = new float[2];

	private int m_capacity = 1;

	void Awake()
	{		
	}
	// RESEARCH TREE
	public float GetStatsBarDamageValue()
	{
		// With a damage curve of 10, 20, 40 and level 1, this gives 20 / 40 = 0.5.
		return m_damageCurve[m_upgradedDamageStat] / m_damageCurve[ m_damageCurve.Length - 1];
	}
	
	public float GetStatsBarRangeValue()
	{
		return m_ranges[ m_upgradedRangeStat ] / m_ranges[ m_ranges.Length - 1];
	}
	
	public float GetStatsBarSpeedValue()
	{
		return m_turretSpeedCurve[ m_upgradedTurretSpeedStat ] / m_turretSpeedCurve[ m_turretSpeedCurve.Length - 1];
	}
	
	public int GetAmmo()
	{
		return m_ammoCurve[ m_upgradedAmmoStat ];
	}
	
	public int GetCapacity()
	{
		return m_capacity;
	}
	
	public void OnEquipmentPurchased()
	{
		GameData.GetInventory().SetSpecial1( "SentryGun" );
	}
	
	void OnUpgradePurchased( string statName )
	{
		// "Speed" raises the turret speed level; names not listed here are ignored.
		if( statName == "Damage" )		
			m_upgradedDamageStat++;
		else if( statName == "Ammo" )
			m_upgradedAmmoStat++;
		else if( statName == "Range" )
			m_upgradedRangeStat++;
		else if( statName == "Speed" )
			m_upgradedTurretSpeedStat++;
		else if( statName == "Capacity" )
			m_capacity++;
		else if( statName == "Armour" )
			m_upgradedArmourStat++;
			
	}	
	void OnApplyUpgrades( GameObject gunGameObject )
	{	
		SentryGun gun = gunGameObject.GetComponentInChildren< SentryGun >();	
		gun.m_damage = m_damageCurve[ m_upgradedDamageStat ];
		gun.m_ammo = m_ammoCurve[ m_upgradedAmmoStat ];
		gun.m_turnSpeed = m_turretSpeedCurve[ m_upgradedTurretSpeedStat ];
		
		//replace sight with a more powerful one:
		GameObject sightPrefab = Resources.Load( "SpecialWeapons/SentryGunSight_LV" + (m_upgradedRangeStat + 1), typeof( GameObject ) ) as GameObject;
	    GameObject sight = Instantiate( sightPrefab, gunGameObject.transform.position, gunGameObject.transform.rotation ) as GameObject;
		// SentryGun, SentryGunBase, DroneSpecialWeapon and CanBeAttackedByEnemy must all be under
		// the gun object, as each is dereferenced directly.
		SentryGunBase deployedSentryGun = gunGameObject.GetComponentInChildren< SentryGunBase >();
		sight.transform.parent = deployedSentryGun.transform;
		
		DroneSpecialWeapon droneSpecial = gunGameObject.GetComponentInChildren< DroneSpecialWeapon >();
		droneSpecial.m_capacity = m_capacity;
		
		CanBeAttackedByEnemy attackableComponent = gunGameObject.GetComponentInChildren< CanBeAttackedByEnemy >();
		attackableComponent.m_damageScale = m_armourCurve[ m_upgradedArmourStat ];
	}	
	public void OnLoadProfile( System.Runtime.Serialization.SerializationInfo info )
	{
		// Keys are this object's name plus the stat, e.g. "SentryGunDamage", with turret speed
		// stored as "TurretSpeed"; every key must be present, as GetValue throws for a missing
		// name.
		m_upgradedDamageStat = (int)info.GetValue( name + "Damage", typeof(int) );
		m_upgradedRangeStat = (int)info.GetValue( name + "Range", typeof(int) );
		m_upgradedAmmoStat = (int)info.GetValue( name + "Ammo", typeof(int) );
		m_upgradedTurretSpeedStat = (int)info.GetValue( name + "TurretSpeed", typeof(int) );
		m_upgradedArmourStat = (int)info.GetValue( name + "Armour", typeof(int) );
		m_capacity = (int)info.GetValue( name + "Capacity", typeof(int) );		
	}
	
	public void OnSaveProfile( System.Runtime.Serialization.SerializationInfo info )
	{
		info.AddValue( name + "Damage", m_upgradedDamageStat );
		info.AddValue( name + "Range", m_upgradedRangeStat );
		info.AddValue( name + "Ammo", m_upgradedAmmoStat );
		info.AddValue( name + "TurretSpeed", m_upgradedTurretSpeedStat );
		info.AddValue( name + "Armour", m_upgradedArmourStat );
		info.AddValue( name + "Capacity", m_capacity );	
	}
	
	public void OnResetProfile()
	{
		m_upgradedDamageStat = 0;
		m_upgradedRangeStat = 0;
		m_upgradedAmmoStat = 0;
		m_upgradedTurretSpeedStat = 0;
		m_upgradedArmourStat = 0;
		m_capacity = 1;
	}
	
	public void DebugMaxOut( float scale )
	{
		// Scale picks a fraction of each curve: with 3 entries, scale 1 gives index 2 and scale
		// 0.5 gives floor(1) = 1, while the 2-entry armour curve gives floor(0.5) = 0; indices
		// stay in range only for scales from 0 to 1.
		m_upgradedDamageStat = Mathf.FloorToInt( scale * (m_damageCurve.Length - 1) );
		m_upgradedRangeStat = Mathf.FloorToInt( scale * (m_ranges.Length - 1) );
		m_upgradedAmmoStat = Mathf.FloorToInt( scale * (m_ammoCurve.Length - 1) );
		m_upgradedTurretSpeedStat = Mathf.FloorToInt( scale * (m_turretSpeedCurve.Length - 1) );
		m_upgradedArmourStat = Mathf.FloorToInt( scale * (m_armourCurve.Length - 1) );	
		m_capacity = 2;
	}
}
