// Where a soldier enemy is on the way point graph: a link (start to end way point) and how far along it, moved by
// patrolling (random turns at way points) or by following a route towards a destination.
using UnityEngine;
using System.Collections.Generic;

public class AIWayPointTracker : MonoBehaviour
{
	private const int MAX_STEPS_PER_MOVE = 64;

	private AIWayPoint			m_start;
	private AIWayPoint			m_end;
	private float				m_t;

	// Way points still to reach after m_end on the way to m_destination.
	private List<AIWayPoint>	m_path = new List<AIWayPoint>(16);
	private bool				m_hasDestination = false;
	private Vector3				m_destination = Vector3.zero;

	// Puts the tracker on a link (AIController.SnapToClosestLink).
	public void SetLink( AIWayPoint start, AIWayPoint end, float t )
	{
		m_start = start;
		m_end = end;
		m_t = Mathf.Clamp01( t );
		m_path.Clear();
		m_hasDestination = false;
	}

	private bool HasLink()
	{
		if ( ( m_start == null || m_end == null ) && AIController.Instance() != null )
		{
			AIController.Instance().SnapToClosestLink( this );
		}
		return m_start != null && m_end != null;
	}

	private float GetLinkLength()
	{
		return ( m_end.transform.position - m_start.transform.position ).magnitude;
	}

	public Vector3 GetLinkStartPosition()
	{
		return HasLink() ? m_start.transform.position : transform.position;
	}

	public Vector3 GetLinkEndPosition()
	{
		return HasLink() ? m_end.transform.position : transform.position;
	}

	public Vector3 GetPositionOnLink()
	{
		if ( !HasLink() )
		{
			return transform.position;
		}
		return Vector3.Lerp( m_start.transform.position, m_end.transform.position, m_t );
	}

	// The unit direction of travel along the link.
	public Vector3 GetDirection()
	{
		if ( !HasLink() )
		{
			return Vector3.zero;
		}
		return ( m_end.transform.position - m_start.transform.position ).normalized;
	}

	public void SwapDirection()
	{
		if ( !HasLink() )
		{
			return;
		}
		AIWayPoint temp = m_start;
		m_start = m_end;
		m_end = temp;
		m_t = 1.0f - m_t;
		m_path.Clear();
		m_hasDestination = false;
	}

	// Moves to the point of the link closest to the position and returns it.
	public Vector3 SetToClosestPoint( Vector3 position )
	{
		if ( !HasLink() )
		{
			return transform.position;
		}
		m_t = AIController.GetClosestT( m_start.transform.position, m_end.transform.position, position );
		return GetPositionOnLink();
	}

	// Patrols: moves along the link and at its end carries on down a random other link (back only at a dead end).
	public void MoveAlongLinkChangeRandom( float distance )
	{
		if ( !HasLink() )
		{
			return;
		}
		m_path.Clear();
		m_hasDestination = false;

		for ( int step = 0; step < MAX_STEPS_PER_MOVE && distance > 0.0f; ++step )
		{
			float length = GetLinkLength();
			float remaining = ( 1.0f - m_t ) * length;
			if ( distance < remaining )
			{
				m_t += distance / length;
				return;
			}
			distance -= remaining;
			m_t = 1.0f;
			if ( !TurnOntoRandomLink() )
			{
				return;
			}
		}
	}

	private bool TurnOntoRandomLink()
	{
		List<AIWayPoint> links = m_end.m_links;
		if ( links.Count == 0 )
		{
			return false;
		}

		AIWayPoint next = m_start;
		if ( links.Count > 1 || links[0] != m_start )
		{
			do
			{
				next = links[Random.Range( 0, links.Count )];
			}
			while ( next == m_start );
		}

		m_start = m_end;
		m_end = next;
		m_t = 0.0f;
		return true;
	}

	// Plans the shortest route over the graph to the way point closest to the destination.
	public void StartPathToDestination( Vector3 destination )
	{
		m_destination = destination;
		m_hasDestination = true;
		m_path.Clear();

		if ( !HasLink() || AIController.Instance() == null )
		{
			return;
		}

		float length = GetLinkLength();
		List<AIWayPoint> route = AIController.Instance().FindPath( m_start, m_t * length, m_end, ( 1.0f - m_t ) * length, destination );
		if ( route.Count == 0 )
		{
			return;
		}

		if ( route[0] == m_start && m_start != m_end )
		{
			// Head back towards the start way point.
			m_start = m_end;
			m_end = route[0];
			m_t = 1.0f - m_t;
		}
		for ( int i = 1; i < route.Count; ++i )
		{
			m_path.Add( route[i] );
		}
	}

	// Re-plans only when the destination has moved further than the threshold since the route was planned.
	public void UpdatePathToDestination( Vector3 destination, float threshold )
	{
		if ( !m_hasDestination || ( destination - m_destination ).sqrMagnitude > threshold * threshold )
		{
			StartPathToDestination( destination );
		}
	}

	// Follows the route to the point; on its last link stops at the point of the link closest to it.
	public void MoveTowardsPoint( Vector3 point, float distance )
	{
		UpdatePathToDestination( point, 1.0f );
		if ( !HasLink() )
		{
			return;
		}

		for ( int step = 0; step < MAX_STEPS_PER_MOVE && distance > 0.0f; ++step )
		{
			float length = GetLinkLength();
			float targetT = m_path.Count > 0 ? 1.0f : AIController.GetClosestT( m_start.transform.position, m_end.transform.position, point );
			float remaining = ( targetT - m_t ) * length;
			if ( Mathf.Abs( remaining ) > distance )
			{
				m_t += Mathf.Sign( remaining ) * distance / length;
				return;
			}
			m_t = targetT;
			distance -= Mathf.Abs( remaining );
			if ( m_path.Count == 0 )
			{
				return;
			}
			m_start = m_end;
			m_end = m_path[0];
			m_path.RemoveAt( 0 );
			m_t = 0.0f;
		}
	}
}
