/*
 * Moves a rigidbody character along a queue of waypoints and turns it toward its travel direction
 * or a chosen point. Callers fill the list through the path methods. UpdateCharacter is called
 * with a delta time; it consumes points from the front as they are reached, blends velocity toward
 * the next point and slerps the rotation. PauseMovement halts waypoint stepping for a time.
 * OptimisePath and CanSeeNextWayPoint use physics casts to shortcut or test the path.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSteering : MonoBehaviour
{
    public float m_runSpeed = 5.0f;
    public float m_walkSpeed = 1.0f;
	public float m_runningTurnSpeed = 40.0f;
	public float m_walkingTurnSpeed = 40.0f;

    private float m_desiredSpeed;

    private List<Vector3> m_wayPoints = new List<Vector3>(8);

	private bool m_lookInVelocityDirection = true;
	private Vector3 m_targetLookAtPoint = Vector3.zero;

	/// <summary>
	/// A negative value means not paused. UpdateCharacter counts it down while waypoint following
	/// is suspended.
	/// </summary>
	private float m_timeToPauseMovement = -1.0f;

	/// <summary>
	/// Unit direction toward the current waypoint, used to detect overshoot and as the look
	/// direction. Zero means no direction yet.
	/// </summary>
	private Vector3 m_lastTargetDirection = Vector3.zero;
	private Rigidbody m_rigidBody;

	void Awake()
    {
        m_rigidBody = rigidbody;
        m_desiredSpeed = m_walkSpeed;
    }
	
	public void UpdateCharacter( float dt )
	{
		if( m_wayPoints.Count > 0 && m_timeToPauseMovement < 0.0f )
        {
            Vector3 next = m_wayPoints[0] - transform.position;

            // when we are closer than the given distance to the point then step to the next one
            float distanceSquaredHere = next.sqrMagnitude;
            // A point counts as reached within about 0.32 units. It also counts within about 0.71
            // units if the character has already passed it, which shows as its direction flipping
            // against the last heading.
            if (distanceSquaredHere < 0.1f || (distanceSquaredHere < 0.5f && Vector3.Dot(m_lastTargetDirection, next) < 0.0f))
            {
                m_wayPoints.RemoveAt(0);

                if (m_wayPoints.Count == 0)
                {
					m_lastTargetDirection = Vector3.zero;
                    // Returning here also skips the rotation update for this call.
                    return;
                }

                next = m_wayPoints[0] - transform.position;
            }

			if( next.sqrMagnitude >= 0.1f )
			{
            	Vector3 nextDirection = next.normalized;

				float forwardDotFactor = Mathf.Max( 0.0f , Vector3.Dot( transform.forward , nextDirection ) );

                // Speed shrinks when the character faces away from the point. Facing it gives full
                // desired speed, and facing 90 degrees or more away gives 20 percent.
                Vector3 nextVelocity = nextDirection * ( m_desiredSpeed*(0.2f + 0.8f*forwardDotFactor) );
				// Moving halfway from the current velocity on each call smooths sudden direction
				// changes.
				m_rigidBody.velocity = Vector3.Lerp( rigidbody.velocity , nextVelocity, 0.5f );
				m_lastTargetDirection = nextDirection;
			}
        }
        else
        {
            // Runs when there is no path or movement is paused. Velocity decays 5 percent per
            // call, and the pause timer counts down by the frame delta, not by dt.
            m_rigidBody.velocity = rigidbody.velocity*0.95f;

			m_timeToPauseMovement = m_timeToPauseMovement-Time.deltaTime;
        }

		// update the best direction to look in
		Vector3 directionToLook;
		if( m_lookInVelocityDirection )
		{
			directionToLook = m_lastTargetDirection;
		}
		else
		{
			directionToLook = (m_targetLookAtPoint-transform.position);
		}



		// Skips tiny directions so LookRotation never receives a near-zero vector and the
		// character does not jitter when it stands on its look point.
		if( directionToLook.sqrMagnitude > 0.05f )
		{
            Quaternion lookat = Quaternion.LookRotation(directionToLook);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookat, Time.deltaTime * 2.0f);
		}
	}

	void OnDrawGizmosSelected()
	{
		// tell unity to use ur color
		Gizmos.color = Color.red;
		
		if( m_wayPoints.Count > 0 )
		{
			// draw a line to the first point
			Gizmos.DrawLine( transform.position , m_wayPoints[0] );
			
			for( int i=0; i<m_wayPoints.Count-1; i++ )
			{
				// draw a line to the next point
				Gizmos.DrawLine( m_wayPoints[i] , m_wayPoints[i+1] );
			}
		}
	}

	public void OptimisePath( LayerMask mask )
	{
		// First tries to skip straight to the final point. If nothing blocks the way, the whole
		// path collapses to that single point.
		if( m_wayPoints.Count > 1 ) 
		{
			Vector3 lastPoint = m_wayPoints[m_wayPoints.Count-1];

			Vector3 directionToLast = lastPoint-transform.position;
			ray.origin = transform.position;
			ray.direction = directionToLast;

			// Ray normalises its direction, so this dot product is the distance to the point.
			float distanceToLast = Vector3.Dot( directionToLast , ray.direction );

            if (!Physics.SphereCast(ray, 0.24f, distanceToLast, (int)mask) && !Physics.Raycast(ray, distanceToLast, (int)mask))
            {
                SetTargetPosition(lastPoint);
                m_lastTargetDirection = Vector3.zero;
            }
		}


		// If the path was not collapsed, drops the current point when the one after it can be
		// reached in a straight line.
		if( m_wayPoints.Count > 1 )
		{
			Vector3 directionToNext = m_wayPoints[1]-transform.position;
			ray.origin = transform.position;
			ray.direction = directionToNext;

			float distanceToNext = Vector3.Dot( directionToNext , ray.direction );

			if( !Physics.SphereCast( ray , 0.24f , distanceToNext , (int)mask ) && !Physics.Raycast( ray , distanceToNext , (int)mask ) )
            {
                m_wayPoints.RemoveAt(0);
				m_lastTargetDirection = Vector3.zero;
            }
		}
	}


    /// <summary>
    /// Static scratch ray shared by all instances for the casts.
    /// </summary>
    static private Ray ray = new Ray();
	/// <summary>
	/// Needs at least one waypoint, since GetNextWayPointPosition reads element 0. Check HasTarget
	/// first.
	/// </summary>
	public bool CanSeeNextWayPoint()
	{
		Vector3 startPoint = transform.position;
		Vector3 endPoint = GetNextWayPointPosition();

		Vector3 direction = endPoint-startPoint;
		ray.origin = startPoint;
		ray.direction = direction;

		float distance = Vector3.Dot( direction , ray.direction );

		// also check the ray cast as the sphere cast can break down when right next to a wall
		if(! Physics.SphereCast( ray , 0.24f , distance , (int)LayerManager.m_solidWorldLayers ) &&
			! Physics.Raycast( ray , distance , (int)LayerManager.m_solidWorldLayers ) )
		{
			return true;
		}

		return false;
	}

	private System.Collections.IEnumerator RenderLastLineTest( Vector3 start , Vector3 end )
	{
		while(true)
		{
			Debug.DrawLine( start , end , Color.red );
			yield return 0;
		}
	}
	
	public void LookAtPoint( Vector3 point )
	{
		m_targetLookAtPoint = point;
		m_lookInVelocityDirection = false;
	}
	
	public void LookInVelocityDirection()
	{
		m_lookInVelocityDirection = true;
	}
	
	public bool HasTarget()
	{
		return m_wayPoints.Count > 0;	
	}
	
    public void Run()
    {
        m_desiredSpeed = m_runSpeed;
    }

    public void Walk()
    {
        m_desiredSpeed = m_walkSpeed;
    }

    public void SetSpeed(float speed)
    {
        m_desiredSpeed = speed;
    }

    public void SetTargetPosition( Vector3 position )
    {
        m_wayPoints.Clear();
        m_wayPoints.Add( position );
		m_lastTargetDirection = Vector3.zero;
    }

    /// <summary>
    /// Replaces only the final destination and keeps the intermediate points, whereas
    /// SetTargetPosition discards the path.
    /// </summary>
    public void ChangeTargetPosition( Vector3 position )
    {
        int point = m_wayPoints.Count;
        if( point == 0 )
        {
            m_wayPoints.Add( position );
        }
        else
        {
            m_wayPoints[point-1] = position;
        }
    }

    public Vector3 GetTargetPosition()
    {
        int numPoints = m_wayPoints.Count;
        if (numPoints == 0)
        {
            return transform.position;
        }

        return m_wayPoints[numPoints - 1];
    }

    public void AddWayPoint( Vector3 position )
    {
        m_wayPoints.Add( position );
    }

    public void AddWayPoints(List<Vector3> points)
    {
        foreach (Vector3 pos in points)
        {
            m_wayPoints.Add(pos);
        }
    }

    /// <summary>
    /// Inserting in reverse keeps the given order: adding points a and b to path x gives a, b, x.
    /// </summary>
    public void AddWayPointsToStart( Vector3[] points )
    {
        for( int i=points.Length-1; i>=0; i-- )
        {
            m_wayPoints.Insert( 0 , points[i] );
        }
    }
    

    public Vector3 GetNextWayPointPosition()
    {
        return m_wayPoints[0];
    }

    /// <summary>
    /// Returns the live list, so a caller's edits change the path being followed.
    /// </summary>
    public List<Vector3> GetWayPointList()
    {
        return m_wayPoints;
    }

    public void InsertWayPoint(int index , Vector3 position)
    {
        m_wayPoints.Insert(index, position);
    }

    public void ClearPath()
    {
        m_wayPoints.Clear();
    }

    void OnSpawn(List<Vector3> path)
    {
        ClearPath();

        foreach (Vector3 point in path)
        {
            AddWayPoint(point);
        }
    }

	/// <summary>
	/// While the timer is non-negative, UpdateCharacter does not follow waypoints. Zeroing the
	/// velocity is skipped for kinematic bodies.
	/// </summary>
	public void PauseMovement( float time )
	{
		m_timeToPauseMovement = time;
		if( m_rigidBody.isKinematic == false )
		{
			m_rigidBody.velocity = Vector3.zero;
		}
	}
}
