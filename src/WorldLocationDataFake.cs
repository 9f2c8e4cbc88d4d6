/*
 * Indexes the RegionDataFake components under this object by a hashed name key and looks them up
 * by name, by id or by nearest coordinates. It also writes and reads the region hierarchy as CSV
 * through the root region component. Because it runs in edit mode, Awake fills the index in the
 * editor too, and the static methods depend on Awake having set the instance.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WorldLocationDataFake : MonoBehaviour
{
	private static WorldLocationDataFake	g_instance = null;

	/// <summary>
	/// Keys are string GetHashCode values of "parent.name" or of "name", built the same way here
	/// and in GetRegion.
	/// </summary>
	private Dictionary<int, RegionDataFake> m_regions = new Dictionary<int, RegionDataFake>(256);

	public static WorldLocationDataFake Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;

		RegionDataFake[] regions = gameObject.GetComponentsInChildren<RegionDataFake>();
		foreach( RegionDataFake region in regions )
		{
			int hash;
			// Only the direct parent counts, and only when it is itself a region, so a top-level
			// region is keyed by its name alone. Two regions producing the same key make Add
			// throw.
			if( region.transform.parent != null && region.transform.parent.GetComponent<RegionDataFake>() != null)
			{
				hash = ( region.transform.parent.name + "." + region.name ).GetHashCode();
			}
			else
			{
				hash = region.name.GetHashCode();
			}
			region.SetID( hash );
			m_regions.Add( hash, region );
		}
	}

	public RegionDataFake GetRegion( string parentName, string regionName )
	{	
		int hash;	
		// An empty parentName matches top-level keys. An unregistered pair makes the indexer throw
		// KeyNotFoundException.
		if( parentName.Length > 0 )
			hash = ( parentName + "." + regionName ).GetHashCode();
		else
			hash = regionName.GetHashCode();
		
		RegionDataFake data = m_regions[hash];
		return data;
	}

	public RegionDataFake GetRegion( int id )
	{
		// Linear scan comparing keys; returns null when no key matches.
		foreach(KeyValuePair<int, RegionDataFake> item in m_regions)
		{
			if( item.Key == id )
				return item.Value;
		}
		return null;
	}

	public RegionDataFake GetRegion( float longitude, float latitude )
	{
		// Both vectors are built as (lat, long) and compared by squared distance in raw degrees.
		// Ties keep the first region found, and an empty index returns null.
		Vector2 itemVector = new Vector2(latitude, longitude);
		RegionDataFake minRegion = null;
		float minDistance = float.MaxValue;
		foreach(RegionDataFake region in m_regions.Values)
		{
			Vector2 regionVector = new Vector2(region.m_lat, region.m_long);
			float currentDistance = (regionVector - itemVector).SqrMagnitude();
			if(currentDistance < minDistance)
			{
				minDistance = currentDistance;
				minRegion = region;
			}
		}
		return minRegion;
	}

	private static Transform GetTransform()
	{
		return g_instance.transform;
	}

	public static void WriteRegions(CSVLogger logger)
	{
		// Names in csv
		RegionDataFake root = GetTransform() != null ? GetTransform().GetComponent<RegionDataFake>() : null;
		if(root != null)
		{
			logger.WriteLine( "REGION,PARENT,LATITUDE,LONGITUDE,MIN LAT,MAX LAT,MIN LONG,MAX LONG" );
			root.WriteRegionData(logger);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot write region file");
		}
	}
	
	public static void ReadRegions(StreamReader reader)
	{
		Transform trans = GetTransform();
		if( trans != null )
		{
			// Skips the header line that WriteRegions emits.
			reader.ReadLine();
			RegionDataFake data = trans.GetComponent<RegionDataFake>();
			if(data == null)
			{
				// A freshly added root has no regions to clear.
				data = trans.gameObject.AddComponent<RegionDataFake>();
			}
			else
			{
				// Remove all regions
				for(int childIterator = trans.childCount - 1; childIterator >= 0; --childIterator)
				{
					// Children are destroyed from the last index down so the remaining indices
					// stay valid, and destroyed immediately so they are gone before ReadRegionData
					// rebuilds the hierarchy.
					DestroyImmediate(trans.GetChild(childIterator).gameObject);
				}
			}

			data.ReadRegionData(reader);
		}
		else
		{
			Debug.LogWarning("Editor hasn't called update yet - cannot read region file");
		}
	}
}
