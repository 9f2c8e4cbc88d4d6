/*
 * Keeps a tower's damaged flag, saved and loaded through the messages GlobeTowerData forwards.
 * Damage and Repair set the flag, send a signal carrying the tower, then open or cancel the repair
 * mission at the tower's location.
 */
using UnityEngine;

public class GlobeTowerHealthData : MonoBehaviour
{
	private GlobeTowerData						m_tower;
	private bool								m_isDamaged;
	
	
	void Awake()
	{
		// Damage and Repair both read the tower's location ID through this cached component.
		m_tower = gameObject.GetComponent< GlobeTowerData >();
	}
	
	void OnLoadFromProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_isDamaged", ref m_isDamaged );
	}
	
	void OnSaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_isDamaged", ref m_isDamaged );
	}
	
	public void Damage()
	{
		m_isDamaged = true;
		SigslotController.SendSignal( "OnTowerDamaged", m_tower );
		
		// create repair mission.
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_tower.GetLocationID() );
		location.CreateRepairMission();
	}
	
	public void Repair()
	{
		m_isDamaged = false;
		SigslotController.SendSignal( "OnTowerRepaired", m_tower );
		
		// cancel repair mission.
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( m_tower.GetLocationID() );
		location.CancelRepairMission();
	}
	
	public bool IsDamaged()
	{
		return m_isDamaged;
	}
}
