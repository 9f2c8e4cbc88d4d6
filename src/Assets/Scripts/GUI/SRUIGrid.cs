using System.Collections.Generic;
using UnityEngine;

// A grid of list items: items are added as children and laid out in cells, in the order of the sort function
// (or by name when sorted without one). Set repositionNow to lay out on the next update.
public class SRUIGrid : MonoBehaviour
{
	public delegate int SortFunction( Transform a, Transform b );

	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement	arrangement = Arrangement.Vertical;
	public int			maxPerLine = 0;
	public float		cellWidth = 200.0f;
	public float		cellHeight = 200.0f;
	public bool			hideInactive = true;
	public bool			sorted = false;
	public bool			repositionNow = false;

	private SortFunction m_sortFunction = null;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if ( repositionNow )
		{
			Reposition();
		}
	}

	public void SetSortFunction( SortFunction sortFunction )
	{
		m_sortFunction = sortFunction;
	}

	public void AddItem( Transform item )
	{
		item.parent = transform;
		item.localPosition = Vector3.zero;
		item.localRotation = Quaternion.identity;
		item.localScale = Vector3.one;
		repositionNow = true;
	}

	public void DestroyItems()
	{
		List<Transform> items = new List<Transform>( transform.childCount );
		for ( int i = 0; i < transform.childCount; ++i )
		{
			items.Add( transform.GetChild( i ) );
		}

		foreach ( Transform item in items )
		{
			item.parent = null;
			item.gameObject.SetActiveRecursively( false );
			Destroy( item.gameObject );
		}
		repositionNow = true;
	}

	// Lays the items out now, or on the next update
	public void Refresh( bool immediately )
	{
		if ( immediately )
		{
			Reposition();
		}
		else
		{
			repositionNow = true;
		}
	}

	public void Reposition()
	{
		repositionNow = false;

		List<Transform> items = new List<Transform>( transform.childCount );
		for ( int i = 0; i < transform.childCount; ++i )
		{
			Transform child = transform.GetChild( i );
			if ( !hideInactive || child.gameObject.active )
			{
				items.Add( child );
			}
		}

		if ( m_sortFunction != null )
		{
			items.Sort( new System.Comparison<Transform>( m_sortFunction ) );
		}
		else if ( sorted )
		{
			items.Sort( GameObjectUtils.SortByName<Transform> );
		}

		int x = 0;
		int y = 0;
		foreach ( Transform item in items )
		{
			float depth = item.localPosition.z;
			if ( arrangement == Arrangement.Horizontal )
			{
				item.localPosition = new Vector3( cellWidth * x, -cellHeight * y, depth );
			}
			else
			{
				item.localPosition = new Vector3( cellWidth * y, -cellHeight * x, depth );
			}

			if ( ++x >= maxPerLine && maxPerLine > 0 )
			{
				x = 0;
				++y;
			}
		}
	}
}
