/*
 * Steers a rigidbody through a queue of world-space waypoints, taking them from the front. Update
 * pulls velocity toward the first node and drops that node once it is within reach. When following
 * is off or the queue is empty, velocity decays to a tenth each frame. Callers append nodes, prune
 * them with sphere-cast sight tests, or flatten nodes near a gap.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhysicalPathFollower : MonoBehaviour
{
	/// <summary>
	/// Shared scratch ray, overwritten before each sphere cast.
	/// </summary>
	static Ray ray = new Ray();


	bool				m_followPath	= true;
	public float		m_speed			= 5f;	// Speed to move the gameobject along the path in m/s

	List<Vector3>		m_pathNodes = new List<Vector3>(256);

	public void FollowPath(bool toggle)
	{
		m_followPath = toggle;
	}

	public void AddPathNode(Vector3 point)
	{
		m_pathNodes.Add(point);
	}

	/// <summary>
	/// Throws when the list is empty; the callers shown check GetNumPathNodes first.
	/// </summary>
	public Vector3 GetLastPathPoint()
	{
		return m_pathNodes[m_pathNodes.Count-1];
	}

	public Vector3 GetPathPoint( int i )
	{
		return m_pathNodes[i];
	}

	/// <summary>
	/// Returns the live list rather than a copy, so a caller's edits change the path directly.
	/// </summary>
	public List<Vector3> GetNodesList()
	{
		return m_pathNodes;
	}
	
	public void SetNodesList( List<Vector3> newNodes )
	{
		m_pathNodes.Clear();

		for( int i = 0; i < newNodes.Count; ++i )
		{
			m_pathNodes.Add( newNodes[i] );
		}
	}
	
	public int GetNumPathNodes()
	{
		return m_pathNodes.Count;
	}

	public void Clear()
	{
		m_pathNodes.Clear();
	}
	
	void Update () 
	{
		if(m_followPath && m_pathNodes.Count > 0)
		{
			Vector3 targetDistance = m_pathNodes[0] - transform.position;
			// The arrival radius is four frames of travel; at 5 m/s and 60 fps that is about 0.33
			// m.
			float moveSpeed = m_speed * Time.deltaTime * 4;
			if(targetDistance.sqrMagnitude > (moveSpeed * moveSpeed))
			{
				// Blends a quarter of the way toward full speed along the direction each frame
				// rather than setting the velocity outright.
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, targetDistance.normalized * m_speed, 0.25f);
			}
			else
			{
				m_pathNodes.RemoveAt(0);
			}
		}
		else
		{
			rigidbody.velocity *= 0.1f;
		}

		for(int i = 1; i < m_pathNodes.Count; i++)
		{
			Debug.DrawLine(m_pathNodes[i-1], m_pathNodes[i]);
		}
	}

	int m_lastTestedNode;

	public void RemovePointIfInLineOfSight( LayerMask mask )
	{
		if( m_pathNodes.Count > 1 )
		{
			// Only test one node per frame.
			++m_lastTestedNode;
			// The index steps through the nodes across calls and wraps to 0. Because it is
			// incremented before use, the first call tests node 1.
			if( m_lastTestedNode >= m_pathNodes.Count )
				m_lastTestedNode = 0;

			Vector3 vecToPoint = m_pathNodes[m_lastTestedNode] - transform.position;

			ray.origin = transform.position;
			ray.direction = vecToPoint;

			RaycastHit hit;
		
            // The path counts as blocked if anything in mask lies within 0.24 of the straight line
            // to the node.
            if (!Physics.SphereCast(ray, 0.24f, out hit, vecToPoint.magnitude, mask))
			{
        		// A clear line to node k removes nodes 0 through k, so the follower heads for the
        		// node after it.
        		m_pathNodes.RemoveRange(0,m_lastTestedNode+1);
			}
		}
	}
	
	public void SkipNextNodeIfVisible( LayerMask mask ) 
	{
		if( m_pathNodes.Count > 1 )
		{
			Vector3 vecToPoint = m_pathNodes[1] - transform.position;

			ray.origin = transform.position;
			ray.direction = vecToPoint;
			
			RaycastHit hit;
            if (!Physics.SphereCast(ray, 0.24f, out hit, vecToPoint.magnitude, mask))
        		m_pathNodes.RemoveAt(0);
		}
	}

	/// <summary>
	/// Removes the tangent component from every node within distance of origin, flattening those
	/// nodes onto the plane through origin across the tangent. The flattening is exact only when
	/// tangent is unit length.
	/// </summary>
	public void BiasPointsThroughGap( Vector3 origin, Vector3 tangent, float distance )
	{
		float distanceSq = distance * distance;
		for( int i = 0; i < m_pathNodes.Count; ++i )
		{
			Vector3 contraryVec = m_pathNodes[i] - origin;
			if( contraryVec.sqrMagnitude < distanceSq ) // close enough to the branch we're against
				m_pathNodes[i] = m_pathNodes[i] - tangent * Vector3.Dot( tangent, contraryVec );
		}
	}
}
