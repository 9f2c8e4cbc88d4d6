/*
 * Records where a built tower stands and which equipment it came from. Init copies the location's
 * coordinates and ID and keeps the link list it is handed; GlobeTowerLocationData passes its own
 * list, so links added there later are seen here too. Saving and loading are forwarded by message
 * to the other components on this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeTowerData : MonoBehaviour
{
	public string								 								m_mapObjectName				= string.Empty;
	
	private Quaternion															m_coords					= Quaternion.identity;
	/// <summary>
	/// Stays -1 until Init runs.
	/// </summary>
	private int																	m_locationID				= -1;
	private List< GlobeLocationLinkData > 										m_targetLinks;
	private Equipment															m_equipment;
	
	
	public void Init( Equipment equipment, GlobeLocationData location, List< GlobeLocationLinkData > targetLinks )
	{
		m_equipment			= equipment;
		m_coords			= location.GetCoords();
		m_locationID		= location.GetID();
		m_targetLinks		= targetLinks;
	}
		
	public void SaveToProfile( SaveProfileUtil profile )
	{
		// DontRequireReceiver lets a tower with no OnSaveToProfile handler save without an error.
		gameObject.SendMessage( "OnSaveToProfile", profile, SendMessageOptions.DontRequireReceiver );
	}
	
	public void LoadFromProfile( LoadProfileUtil profile )
	{
		gameObject.SendMessage( "OnLoadFromProfile", profile, SendMessageOptions.DontRequireReceiver );
	}	
	
	public int GetLocationID()
	{
		return m_locationID;
	}
	
	public Quaternion GetCoords()
	{
		return m_coords;
	}

	public string GetModelName()
	{
		return m_mapObjectName;
	}
	
	public string GetEquipmentID()
	{
		return m_equipment.name;
	}
	
	public int GetSellingPrice()
	{
		return m_equipment.GetSellingPrice();
	}
	
	public List< GlobeLocationLinkData > GetTargetLinks()
	{
		return m_targetLinks;
	}
	
	public bool IsProtectingLink( int id )
	{
		foreach ( GlobeLocationLinkData link in m_targetLinks )
		{
			if ( link.GetID() == id )
			{
				return true;
			}
		}
		
		return false;
	}
}
