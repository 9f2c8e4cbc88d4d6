/*
 * Wraps a single RegionData tree behind a static instance published in Awake. The first region
 * added becomes the root whatever parentId it is given. Later regions go under the node with that
 * parentId, and an id already present is ignored.
 */
using UnityEngine;

public class WorldLocationData : MonoBehaviour
{
	private static WorldLocationData g_instance = null;

    private RegionData m_rootRegion;

	private void Awake()
	{
		g_instance = this;
	}

	public void AddRegion( int id, string name, float lat = 50.0f, float lon = 0.0f, int parentId = -1 )
	{
		RegionData data = GetRegion( id );
		if( data == null )
		{
			if( m_rootRegion == null )
			{
				m_rootRegion = new RegionData();
				m_rootRegion.m_id = id;
				m_rootRegion.m_name = name;
				m_rootRegion.m_lat = lat;
				m_rootRegion.m_long = lon;
			}
			else
			{
				m_rootRegion.AddRegion( id, name, lat, lon, parentId );
			}
		}
	}

	public RegionData GetRegion( int id )
	{
		if( m_rootRegion == null )
			return null;

		return m_rootRegion.FindRegion( id );
	}

	public RegionData GetRootRegion()
	{
		return m_rootRegion;
	}

	public RegionData GetParentRegion( int id )
	{
		// The root has no parent, so its id returns null without searching.
		if( m_rootRegion == null || m_rootRegion.m_id == id )
			return null;

		return m_rootRegion.GetParentRegion( id );
	}

	public static WorldLocationData Instance()
	{
		return g_instance;
	}
}
