/*
 * Forms an in-memory tree of regions, each with an id, name and coordinates, built and searched by
 * recursive depth-first walks. AddRegion inserts a node under every node whose id matches
 * parentId. FindRegion returns the first node with a given id, and GetParentRegion returns the
 * node that directly holds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegionData
{
	public int		m_id = -1;
	public string	m_name = string.Empty;
	public float	m_long;
	public float	m_lat;

	private List<RegionData> m_children = new List<RegionData>();

	public void AddRegion( int id, string name, float lat, float lon, int parentId = -1 )
	{
		if( parentId == m_id )
		{
			RegionData data = new RegionData();
			data.m_id = id;
			data.m_name = name;
			data.m_lat = lat;
			data.m_long = lon;

			m_children.Add( data );
		}
		else
		{
			// If no node in this subtree has that parentId, nothing is added.
			foreach( RegionData child in m_children )
			{
				child.AddRegion( id, name, lat, lon, parentId );
			}
		}
	}

	public RegionData FindRegion( int id )
	{
		if( id == m_id )
		{
			return this;
		}
		else
		{
			foreach( RegionData child in m_children )
			{
				RegionData data = child.FindRegion( id );
				if( data != null )
				{
					return data;
				}
			}
		}
		return null;
	}
	
	public RegionData GetParentRegion( int id )
	{
		// The node's own id is never checked here, so asking the root for the root's parent
		// returns null.
		foreach( RegionData child in m_children )
		{
			if( child.m_id == id )
				return this;
		}
		foreach( RegionData child in m_children )
		{
			RegionData parent = child.GetParentRegion( id );
			if( parent != null )
				return parent;
		}
		return null;
	}

	public int GetChildCount()
	{
		return m_children.Count;
	}

	public RegionData GetChild( int index )
	{
		return m_children[index];
	}
}
