/*
 * Saves and loads a hierarchy of region components as comma-separated lines of eight fields:
 * region name, parent name, latitude, longitude and four bounds. WriteRegionData writes this
 * object's line and then recurses into child components depth-first. ReadRegionData takes one line
 * at a time and routes it to the object it belongs to: this object, a child found or created under
 * the named parent, or an ancestor whose name matches the parent field.
 */
using UnityEngine;
using System;
using System.IO;

public class RegionDataFake : MonoBehaviour
{
	private enum eCsvToken
	{
		REGION,
		PARENT,
		LATITUDE,
		LONGITUDE,
		MIN_LAT,
		MAX_LAT,
		MIN_LONG,
		MAX_LONG,
	}
	
	public float	m_long;
	public float	m_lat;

	public float	m_minLatBounds;
	public float	m_maxLatBounds;
	public float	m_minLongBounds;
	public float	m_maxLongBounds;

	private int		m_id = -1;


	public void SetID(int id)
	{
		m_id = id;
	}

	public int GetID()
	{
		return m_id;
	}

	public void WriteRegionData( CSVLogger logger, Transform parent = null )
	{
		string parentName = parent == null ? string.Empty : parent.name;
		logger.WriteLine(
			name + "," + parentName + "," +
			m_lat + "," + m_long + "," +
			m_minLatBounds + "," + m_maxLatBounds + "," +
			m_minLongBounds + "," + m_maxLongBounds 
		);
		for(int i = 0; i < transform.GetChildCount(); ++i)
		{
			RegionDataFake child = transform.GetChild(i).GetComponent<RegionDataFake>();
			if(child != null)
			{
				child.WriteRegionData(logger, transform);
			}
		}
	}
	
	public void ReadRegionData(StreamReader reader, string currentLine = null)
	{
		if(currentLine == null)
		{
			// A null argument means a fresh line is read; a non-null one is a line already read
			// and handed over by another object.
			currentLine = reader.ReadLine();
		}

		if(currentLine == null)
		{
			return;
		}
		
		string[] split = currentLine.Split(',');
		// For a line A,B,..., the object named A stores the values and reads on; the object named
		// B finds or creates child A and passes the line on; any other object searches its
		// ancestors for B.
		if(name == split[(int)eCsvToken.REGION])
		{
			m_lat = float.Parse(split[(int)eCsvToken.LATITUDE]);
			m_long = float.Parse(split[(int)eCsvToken.LONGITUDE]);
			m_minLatBounds = float.Parse(split[(int)eCsvToken.MIN_LAT]);
			m_maxLatBounds = float.Parse(split[(int)eCsvToken.MAX_LAT]);
			m_minLongBounds = float.Parse(split[(int)eCsvToken.MIN_LONG]);
			m_maxLongBounds = float.Parse(split[(int)eCsvToken.MAX_LONG]);

			// Read again from this object if it is a child object
			ReadRegionData(reader);
		} 
		else if(name == split[(int)eCsvToken.PARENT])
		{
			Transform regionTransform = transform.FindChild(split[(int)eCsvToken.REGION]);
			if(regionTransform == null)
			{
				GameObject region = new GameObject(split[(int)eCsvToken.REGION]);
				regionTransform = region.transform;
				regionTransform.parent = transform;
			}
			RegionDataFake regionData = regionTransform.GetComponent<RegionDataFake>();
			if(regionData == null)
			{
				regionData = regionTransform.gameObject.AddComponent<RegionDataFake>();
			}
			regionData.ReadRegionData(reader, currentLine);
		}
		else
		{
			Transform parent = transform.parent;
			for(;parent != null; parent = parent.parent)
			{
				if(parent.name == split[(int)eCsvToken.PARENT])
				{
					break;
				}
			}
			// If no ancestor matches, or the match has no region component, reading stops here.
			if(parent != null)
			{
				RegionDataFake parentData = parent.GetComponent<RegionDataFake>();
				if(parentData != null)
				{
					parentData.ReadRegionData(reader, currentLine);
				}
			}
		}
	}
}
