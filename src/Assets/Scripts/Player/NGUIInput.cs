using System.Collections.Generic;
using UnityEngine;

// Touches gathered from NGUI's press, drag and release events, read like Input.touches.
// Call EndFrame once the frame's touches have been read: ended touches go, the others become stationary.
public class NGUIInput
{
	public class Touch
	{
		public int			fingerId;
		public Vector2		position;
		public TouchPhase	phase;
	}

	static List<Touch> g_touches = new List<Touch>( 8 );

	public static int touchCount
	{
		get { return g_touches.Count; }
	}

	public static Touch GetTouch( int index )
	{
		return g_touches[ index ];
	}

	public static void OnPress( int id, Vector2 position )
	{
		Touch touch = FindTouch( id );
		if ( touch == null )
		{
			touch = new Touch();
			touch.fingerId = FingerFromId( id );
			g_touches.Add( touch );
		}
		touch.position = position;
		touch.phase = TouchPhase.Began;
	}

	public static void OnDrag( int id, Vector2 position )
	{
		Touch touch = FindTouch( id );
		if ( touch == null )
		{
			return;
		}
		touch.position = position;
		if ( touch.phase != TouchPhase.Began )
		{
			touch.phase = TouchPhase.Moved;
		}
	}

	public static void OnUnpress( int id, Vector2 position )
	{
		Touch touch = FindTouch( id );
		if ( touch == null )
		{
			return;
		}
		touch.position = position;
		touch.phase = TouchPhase.Ended;
	}

	public static void EndFrame()
	{
		for ( int i = g_touches.Count - 1; i >= 0; --i )
		{
			Touch touch = g_touches[ i ];
			if ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
			{
				g_touches.RemoveAt( i );
			}
			else
			{
				touch.phase = TouchPhase.Stationary;
			}
		}
	}

	static Touch FindTouch( int id )
	{
		int fingerId = FingerFromId( id );
		foreach ( Touch touch in g_touches )
		{
			if ( touch.fingerId == fingerId )
			{
				return touch;
			}
		}
		return null;
	}

	// NGUI numbers touches from 0 and mouse buttons -1, -2, -3: mouse buttons become fingers 0, 1, 2
	static int FingerFromId( int id )
	{
		return id >= 0 ? id : -id - 1;
	}
}
