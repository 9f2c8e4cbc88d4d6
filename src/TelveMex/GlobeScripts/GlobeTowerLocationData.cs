/*
 * Gives a globe location a slot for one tower: it gathers the links a tower there would guard,
 * builds the tower from an equipment's prefab and answers protection and infection queries over
 * those links. The tower receives this component's own link list rather than a copy, and signals
 * announce availability, creation and removal.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerLocationData : MonoBehaviour
{
	private GlobeLocationData					m_location;
	private GlobeTowerData						m_tower;
	private List< GlobeLocationLinkData > 		m_towerTargetlinks				= new List< GlobeLocationLinkData >( 4 );
	
	
	void Awake()
	{
		m_location = gameObject.GetComponent< GlobeLocationData >();
	}
	
	/// <summary>
	/// Destroys the tower without the removal signal or repair-mission cancel that RemoveTower
	/// performs.
	/// </summary>
	public void Reset()
	{
		if ( m_tower != null )
		{
			GameObject.Destroy( m_tower.gameObject );
			m_tower = null;	
		}
	}
	
	public bool HasTowerInstalled()
	{
		return m_tower != null;
	}
	
	/// <summary>
	/// True when the location is either end of any guarded link.
	/// </summary>
	public bool IsProtecting( GlobeLocationData location )
	{
		foreach ( GlobeLocationLinkData link in m_towerTargetlinks )
		{
			if ( link.GetLocationA() == location || link.GetLocationB() == location )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Matches by reference, not by link ID.
	/// </summary>
	public bool IsProtecting( GlobeLocationLinkData linkToProtect )
	{
		foreach ( GlobeLocationLinkData link in m_towerTargetlinks )
		{
			if ( link == linkToProtect )
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Highest spread in either direction over all guarded links, or 0 with none. Example: spreads
	/// 0.3/0.1 and 0.2/0.6 give 0.6.
	/// </summary>
	public float GetMaxProtectedLinkInfection()
	{
		float maxLinkInfection = 0.0f;
		
		foreach ( GlobeLocationLinkData link in m_towerTargetlinks )
		{
			maxLinkInfection = Mathf.Max( maxLinkInfection, link.GetSpreadFromA() );
			maxLinkInfection = Mathf.Max( maxLinkInfection, link.GetSpreadFromB() );
		}
		
		return maxLinkInfection;
	}
	
	public void EnableLocation()
	{
		SigslotController.SendSignal( "OnTowerAvailable", this );
	}
	
	public GlobeTowerData CreateTower( Equipment equipment )
	{
		TowerEquipment towerEquipment = equipment.GetComponent< TowerEquipment >();
		
		// The prefab comes from the equipment's TowerEquipment component; parenting at the local
		// origin puts the tower on this location's transform.
		GameObject towerDataGO	= GameObject.Instantiate( towerEquipment.m_towerDataPrefab ) as GameObject;
		towerDataGO.transform.parent = transform;
		towerDataGO.transform.localPosition = Vector3.zero;
		towerDataGO.transform.localRotation = Quaternion.identity;
		
		GlobeTowerData towerData = towerDataGO.GetComponent< GlobeTowerData >();
		towerData.Init( equipment, m_location, m_towerTargetlinks );
		
		m_tower 				= towerData;
		
		SigslotController.SendSignal( "OnTowerCreated", m_tower );
		
		return towerData;
	}
	
	public void RemoveTower()
	{
		// The signal goes out before the tower is destroyed, and is sent even when no tower is
		// installed.
		SigslotController.SendSignal( "OnTowerRemoved", m_tower );
		
		if ( m_tower != null )
		{
			GameObject.Destroy( m_tower.gameObject );
			m_tower = null;	
		}
		
		m_location.CancelRepairMission();
	}
	
	public void AddTowerTargetLink( GlobeLocationLinkData link )
	{
		m_towerTargetlinks.Add( link );
	}
	
	public List< GlobeLocationLinkData > GetTargetLinks()
	{
		return m_towerTargetlinks;
	}
	
	public GlobeTowerData GetTower()
	{
		return m_tower;
	}

	public int GetLocationID()
	{
		return m_location.GetID();
	}
	
	public Quaternion GetCoords()
	{
		return m_location.GetCoords();
	}
}
