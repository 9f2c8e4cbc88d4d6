/*
 * Counts the blast-radius upgrades and the capacity of a drone item, turns them into a stats-bar
 * ratio and into settings on a spawned drone, and keeps them in the player profile. Purchases
 * raise the counters. OnApplyUpgrades copies them onto the drone's components. The profile methods
 * save, load or reset them under keys prefixed with the GameObject name.
 */
using UnityEngine;
using System.Runtime.Serialization;

public class DefectantDroneStats : MonoBehaviour {

	/// <summary>
	/// Index into m_blastRadiusCurve, so it must stay below the curve's length.
	/// </summary>
	private int m_upgradedBlastRadiusStat;

	public float[] m_blastRadiusCurve = new float[3];
	
	int m_capacity = 1;

	// Use this for initialization
	void Awake () {
	}
	
	public float GetStatsBarBlastRadiusValue(){
		// Current radius as a fraction of the last curve entry, e.g. curve {2,4,8} at index 1
		// gives 4/8 = 0.5.
		return m_blastRadiusCurve[m_upgradedBlastRadiusStat] / m_blastRadiusCurve[ m_blastRadiusCurve.Length-1];
	}
	
	public int GetCapacity(){
		return m_capacity;
	}

	public void OnEquipmentPurchased(){
		GameData.GetInventory().SetSpecial4("defectantDrone");
	}

	void OnUpgradePurchased( string statName ){
		if ( statName == "Capacity" ){
			m_capacity++;
		}else if ( statName == "BlastRadius" ){
			m_upgradedBlastRadiusStat++;
		}
	}

	// apply upgrades to drone game object
	void OnApplyUpgrades( GameObject droneGameObject ){
		
		// set blast radius
		MissileDrone drone = droneGameObject.GetComponentInChildren<MissileDrone>();
		drone.m_ammo = 1;
		drone.m_damage = 0;
		drone.m_explosionRadius = m_blastRadiusCurve[ m_upgradedBlastRadiusStat ];
		
		// set capacity
		DroneSpecialWeapon weapon = droneGameObject.GetComponentInChildren<DroneSpecialWeapon>();
		weapon.m_capacity = m_capacity;
	}

	///////Profile Saving/Loading//////
	public void OnLoadProfile( SerializationInfo info ){
		m_upgradedBlastRadiusStat = (int)info.GetValue( name + "BlastRadius", typeof(int) );
		m_capacity = (int)info.GetValue( name + "Capacity", typeof(int) );
	}
	
	public void OnSaveProfile(  SerializationInfo info  ){
		info.AddValue( name + "BlastRadius", m_upgradedBlastRadiusStat );
		info.AddValue( name + "Capacity", m_capacity );
	}
	
	public void OnResetProfile(){
		m_upgradedBlastRadiusStat = 0;
		m_capacity = 1;
	}
	
	public void DebugMaxOut(float scale){
		// Scale 0.5 on a three-entry curve gives floor(0.5*2) = 1.
		m_upgradedBlastRadiusStat = Mathf.FloorToInt( scale * (m_blastRadiusCurve.Length-1) );
		m_capacity = 2;
	}
}
