/*
 * Keeps the globe's location and link components as a singleton, creates them on demand as
 * children of its own GameObject, and answers queries over them. Locations are indexed by ID in a
 * list and links by ID in a fixed array, so IDs double as indices. City totals and counts are
 * recomputed by scanning every location on each call. It resets, saves and loads every location
 * and link under per-index profile paths, stores the base orientation, and listens for helicopter
 * signals to cancel a helicopter at its location. The slots are registered in Start and
 * unregistered in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobeDataController : MonoBehaviour 
{
	/// <summary>
	/// A location's index equals its ID only if IDs are created in ascending order from 0, because
	/// FindOrCreateGlobeLocationData appends.
	/// </summary>
	List<GlobeLocationData> m_locations = new List<GlobeLocationData>(512);
	/// <summary>
	/// Fixed at 256 slots; a link ID of 256 or more throws IndexOutOfRangeException.
	/// </summary>
	GlobeLocationLinkData[] m_links = new GlobeLocationLinkData[256];
	Quaternion m_baseCoords = Quaternion.identity;
	Vector3 m_basePosition = Vector3.zero;
	
	static GlobeDataController	g_instance = null;
	public static GlobeDataController Instance() { return g_instance; }
	
	void Awake()
	{
		g_instance = this;
	}
	
	void Start()
	{
		// Slots are registered by method name, so renaming either handler breaks delivery of that
		// signal.
		SigslotController.RegisterSlot( this, "OnHelicopterReturningToBase" );
		SigslotController.RegisterSlot( this, "OnHelicopterRemoved" );
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnHelicopterReturningToBase" );
		SigslotController.UnRegisterSlot( this, "OnHelicopterRemoved" );
	}
	
	void OnSetBasePosition( Quaternion coords )
	{
		m_baseCoords = coords;
		// Both values are kept so GetBasePosition does not need to go back to Globe.
		m_basePosition = Globe.Instance().GetLocalPosition( coords );
    }
	
	/// <summary>
	/// Returns the city whose position makes the smallest angle with the base position, or null
	/// when there are no cities; on a tie the first one found is kept.
	/// </summary>
	public GlobeLocationData GetClosestLinkedCityToBase()
	{
		float closestDist = float.MaxValue;
		GlobeLocationData closestLocation = null;
		
		foreach( var location in m_locations )
		{
			if( location.GetLocationType() == GlobeLocationData.eLocationType.CITY )
			{
				// Vector3.Angle measures degrees between the two vectors as directions from the
				// world origin.
				float dist = Vector3.Angle( location.transform.position, m_basePosition );
				if( dist < closestDist )
				{
					closestDist = dist;
					closestLocation = location;
				}
			}
		}
				
		return closestLocation;
	}
	
    public Quaternion GetBaseCoords()
	{
		return m_baseCoords;
	}
	
	public Vector3 GetBasePosition()
	{
		return m_basePosition;
	}

    public float GetGlobalPopulation()
    {
        float pop = 0.0f;
        for( int i = 0; i < m_locations.Count; i++ )
        {
			// Only cities count; other location types are skipped in all of these totals.
			if( m_locations[i].GetLocationType() == GlobeLocationData.eLocationType.CITY ) 
			{
	            pop += m_locations[i].GetCurrentPopulation();
			}
        }
        return pop;
    }

	public float GetGlobalStartPopulation()
	{
		float pop = 0.0f;
		for( int i = 0; i < m_locations.Count; i++ )
		{
			if( m_locations[i].GetLocationType() == GlobeLocationData.eLocationType.CITY ) 
			{
				pop += m_locations[i].GetStartPopulation();
			}
		}
		return pop;
	}

	public float GetGlobalInfection()
    {
        float infection = 0.0f;
        for( int i = 0; i < m_locations.Count; i++ )
        {
			if( m_locations[i].GetLocationType() == GlobeLocationData.eLocationType.CITY ) 
			{
				infection += m_locations[i].GetInfectionLevel();
			}
        }
        return infection;
    }
	
	public int GetNumInfections()
	{
		int infected = 0;
		for( int i = 0; i < m_locations.Count; i++ )
		{
			// A city counts only when both conditions hold.
			if( m_locations[i].GetLocationType() == GlobeLocationData.eLocationType.CITY && m_locations[i].IsInfected() )
			{
				infected++;
			}
		}
		return infected;
	}
	
	public int GetNumAttachedInfections()
	{
		int attachedInfections = 0;
		for( int i = 0; i < m_locations.Count; i++ )
		{
			if( m_locations[i].GetLocationType() == GlobeLocationData.eLocationType.CITY && m_locations[i].IsAttachedToZomPod() )
			{
				attachedInfections++;
			}
		}
		return attachedInfections;
	}

    void OnResetScenario()
    {
        Debug.Log( "Resetting GlobeLocationData" );
        for( int i = 0; i < m_locations.Count; i++ ) 
        {
			// Locations are reset first, then every filled link slot.
			m_locations[i].Reset();
        }
		for( int i = 0; i < m_links.Length; i++ )
		{
			if( m_links[i] != null )
			{
				m_links[i].Reset();
			}
		}
    }
	
	void OnSaveProfile( SaveProfileUtil profile )
	{
		// The orientation is stored under this key, and load must use the same key.
		profile.SerialiseValue( "m_basePosition", ref m_baseCoords );
		
		// Only filled slots are written, each under "Link" plus its slot index.
		for( int i = 0; i < m_links.Length; i++ )
		{
			if( m_links[i] != null )
			{
				profile.PushPath( "Link" + i );
				m_links[i].SaveToProfile( profile );
				profile.PopPath();
			}	
		}
		// Every index gets a path, even for a null entry, so each path name keeps matching its
		// index.
		for( int i = 0; i < m_locations.Count; i++ )
		{
			profile.PushPath( "Location" + i );
			if( m_locations[i] != null )
			{
				m_locations[i].SaveToProfile( profile );
			}
			profile.PopPath();
		}
	}
	
	void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_basePosition", ref m_baseCoords );
		
		for( int i = 0; i < m_links.Length; i++ )
		{
			// Loading only refills links that already exist; it creates none.
			if( m_links[i] != null )
			{
				profile.PushPath( "Link" + i );
				m_links[i].LoadFromProfile( profile );
				profile.PopPath();
			}	
		}
		for( int i = 0; i < m_locations.Count; i++ )
		{
			profile.PushPath( "Location" + i );
			if( m_locations[i] != null )
			{
				m_locations[i].LoadFromProfile( profile );
			}
			profile.PopPath();
		}
	}
	
	/// <summary>
	/// Stores IDs rather than objects: the capacity, the count, then each ID under "Location" plus
	/// its position.
	/// </summary>
	public void SaveLocationListToProfile( SaveProfileUtil profile, string listName, ref List<GlobeLocationData> locationList )
	{
		profile.PushPath( listName );
		
		profile.AddInt( "Capacity", locationList.Capacity );
		profile.AddInt( "Count", locationList.Count );
		for( int i = 0; i < locationList.Count; i++ )
		{
			profile.AddInt( "Location" + i, locationList[i].GetID() );
		}
		
		profile.PopPath();
	}
	
	/// <summary>
	/// Each ID is resolved through GetLocationData, so the locations must exist before loading; a
	/// missing entry reads as -1.
	/// </summary>
	public void LoadLocationListFromProfile( LoadProfileUtil profile, string listName, out List<GlobeLocationData> locationList )
	{
		profile.PushPath( listName );
		
		int capacity = profile.GetInt( "Capacity", 0 );
		locationList = new List<GlobeLocationData>( capacity );
		int count = profile.GetInt( "Count", 0 );
		for( int i = 0; i < count; i++ )
		{
			int id = profile.GetInt( "Location" + i, -1 );
			locationList.Add( GetLocationData( id ) );
		}
		
		profile.PopPath();
	}

	public GlobeLocationData FindOrCreateGlobeLocationData( int id, string locationName, eLocale locale, Quaternion coords, Vector3 position )
	{
		// With 3 locations, ID 2 returns the existing entry and ID 3 creates one at index 3.
		if( id < m_locations.Count )
		{
			return m_locations[id];
		}

		// Create a new data pack for this location
		GameObject go = new GameObject( locationName );
		go.transform.parent = this.transform;
		GlobeLocationData newLocationPack = go.AddComponent<GlobeLocationData>();
		newLocationPack.Init( id, locationName, locale, coords, position );

		m_locations.Add( newLocationPack );

		return newLocationPack;
	}

	public GlobeLocationData GetLocationData( int id )
	{
		return m_locations[id];
	}

	public List<GlobeLocationData> GetLocations()
	{
		return m_locations;
	}

	public GlobeLocationLinkData[] GetLocationLinks()
	{
		return m_links;
	}

	public GlobeLocationLinkData FindOrCreateGlobeLocationLinkData( int id, string linkName, int locationIDA, int locationIDB )
	{
		// An existing slot is returned without checking that its name or endpoints match.
		if( m_links[id] != null )
		{
			return m_links[id];
		}

		// Create a new data pack for this link
		GameObject go = new GameObject( linkName );
		go.transform.parent = this.transform;
		GlobeLocationLinkData newLocationLinkPack = go.AddComponent<GlobeLocationLinkData>();
		// Endpoint IDs are used as list indices, so both locations must exist before the link is
		// made.
		newLocationLinkPack.Init( id, m_locations[locationIDA], m_locations[locationIDB] );
		
		m_locations[locationIDA].AddLinkA( newLocationLinkPack );
		m_locations[locationIDB].AddLinkB( newLocationLinkPack );
		
		m_links[id] = newLocationLinkPack;
		
		return newLocationLinkPack;
	}
	
	void OnHelicopterReturningToBase( int helicopterIndex, int locationID )
	{
		// -1 means the helicopter has no location.
		if( locationID != -1 )
		{
			m_locations[locationID].OnHelicopterCancelled( helicopterIndex );
		}
	}
	
	void OnHelicopterRemoved( HelicopterData helicopter )
	{
		if( helicopter.GetLocationID() != -1 )
		{
			m_locations[helicopter.GetLocationID()].OnHelicopterCancelled( helicopter.GetID() );
		}
	}
}
