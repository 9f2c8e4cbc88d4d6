// The soldier enemies' way point graph: links every two AIWayPoints in range that can see each other, puts trackers on
// the link closest to them and finds the shortest route across the graph.
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{
	public float m_maxLinkDistance	= 30.0f;
	public float m_sightHeight		= 1.0f;

	private List<AIWayPoint>	m_wayPoints = new List<AIWayPoint>(64);
	private bool				m_built = false;

	private static AIController g_instance = null;

	public static AIController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if ( g_instance == this )
		{
			g_instance = null;
		}
	}

	// Links are made the first time they are needed, once the level's way points are all in place.
	private void EnsureBuilt()
	{
		if ( m_built )
		{
			return;
		}
		m_built = true;

		m_wayPoints.Clear();
		foreach ( Object found in FindObjectsOfType( typeof( AIWayPoint ) ) )
		{
			m_wayPoints.Add( (AIWayPoint)found );
		}
		foreach ( AIWayPoint wayPoint in m_wayPoints )
		{
			wayPoint.m_links.Clear();
		}

		Vector3 up = Vector3.up * m_sightHeight;
		float maxDistanceSq = m_maxLinkDistance * m_maxLinkDistance;
		for ( int i = 0; i < m_wayPoints.Count; ++i )
		{
			Vector3 a = m_wayPoints[i].transform.position;
			for ( int j = i + 1; j < m_wayPoints.Count; ++j )
			{
				Vector3 b = m_wayPoints[j].transform.position;
				if ( ( b - a ).sqrMagnitude <= maxDistanceSq && !Physics.Linecast( a + up, b + up, LayerManager.m_aiWayPointSightLayers ) )
				{
					m_wayPoints[i].m_links.Add( m_wayPoints[j] );
					m_wayPoints[j].m_links.Add( m_wayPoints[i] );
				}
			}
		}
	}

	public static float GetClosestT( Vector3 start, Vector3 end, Vector3 position )
	{
		Vector3 link = end - start;
		float lengthSq = link.sqrMagnitude;
		if ( lengthSq < 0.0001f )
		{
			return 0.0f;
		}
		return Mathf.Clamp01( Vector3.Dot( position - start, link ) / lengthSq );
	}

	public void SnapToClosestLink( AIWayPointTracker tracker )
	{
		EnsureBuilt();

		Vector3 position = tracker.transform.position;
		AIWayPoint bestStart = null;
		AIWayPoint bestEnd = null;
		float bestT = 0.0f;
		float bestDistanceSq = float.PositiveInfinity;
		foreach ( AIWayPoint start in m_wayPoints )
		{
			Vector3 a = start.transform.position;
			foreach ( AIWayPoint end in start.m_links )
			{
				Vector3 b = end.transform.position;
				float t = GetClosestT( a, b, position );
				float distanceSq = ( Vector3.Lerp( a, b, t ) - position ).sqrMagnitude;
				if ( distanceSq < bestDistanceSq )
				{
					bestDistanceSq = distanceSq;
					bestStart = start;
					bestEnd = end;
					bestT = t;
				}
			}
		}

		if ( bestStart == null )
		{
			// No links: stand on the closest lone way point, if any.
			foreach ( AIWayPoint wayPoint in m_wayPoints )
			{
				float distanceSq = ( wayPoint.transform.position - position ).sqrMagnitude;
				if ( distanceSq < bestDistanceSq )
				{
					bestDistanceSq = distanceSq;
					bestStart = wayPoint;
				}
			}
			bestEnd = bestStart;
		}

		tracker.SetLink( bestStart, bestEnd, bestT );
	}

	// Shortest route (Dijkstra) from either end of a link, reached at the given costs, to the way point closest to the
	// destination that can be reached. Returns the way points in order, starting with the end to head for.
	public List<AIWayPoint> FindPath( AIWayPoint startA, float costA, AIWayPoint startB, float costB, Vector3 destination )
	{
		List<AIWayPoint> path = new List<AIWayPoint>(16);
		if ( startA == null || startB == null )
		{
			return path;
		}

		Dictionary<AIWayPoint, float> cost = new Dictionary<AIWayPoint, float>();
		Dictionary<AIWayPoint, AIWayPoint> previous = new Dictionary<AIWayPoint, AIWayPoint>();
		List<AIWayPoint> open = new List<AIWayPoint>(32);
		List<AIWayPoint> closed = new List<AIWayPoint>(32);

		cost[startA] = costA;
		open.Add( startA );
		if ( startB != startA )
		{
			cost[startB] = costB;
			open.Add( startB );
		}
		else
		{
			cost[startA] = Mathf.Min( costA, costB );
		}

		AIWayPoint goal = null;
		float goalDistanceSq = float.PositiveInfinity;
		while ( open.Count > 0 )
		{
			int bestIndex = 0;
			for ( int i = 1; i < open.Count; ++i )
			{
				if ( cost[open[i]] < cost[open[bestIndex]] )
				{
					bestIndex = i;
				}
			}
			AIWayPoint current = open[bestIndex];
			open.RemoveAt( bestIndex );
			closed.Add( current );

			Vector3 currentPosition = current.transform.position;
			float distanceSq = ( currentPosition - destination ).sqrMagnitude;
			if ( distanceSq < goalDistanceSq )
			{
				goalDistanceSq = distanceSq;
				goal = current;
			}

			foreach ( AIWayPoint next in current.m_links )
			{
				if ( closed.Contains( next ) )
				{
					continue;
				}
				float nextCost = cost[current] + ( next.transform.position - currentPosition ).magnitude;
				float knownCost;
				if ( !cost.TryGetValue( next, out knownCost ) || nextCost < knownCost )
				{
					cost[next] = nextCost;
					previous[next] = current;
					if ( !open.Contains( next ) )
					{
						open.Add( next );
					}
				}
			}
		}

		AIWayPoint step = goal;
		while ( step != null )
		{
			path.Insert( 0, step );
			AIWayPoint before;
			step = previous.TryGetValue( step, out before ) ? before : null;
		}
		return path;
	}
}
