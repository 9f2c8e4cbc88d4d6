/*
 * Makes a CharacterSteering chase a Transform. It appends the Transform's position as a waypoint
 * whenever it has moved far enough from the path's end. It also scales speed with distance, so the
 * character eases to a stop near the target. Following ends when the target is deactivated or a
 * fixed position is set.
 */
using UnityEngine;

[RequireComponent( typeof( CharacterSteering ) )]
public class CharacterFollowObject : MonoBehaviour
{

    CharacterSteering m_steering;
	public Transform m_objectToFollow;
	public float m_followObjectDistance;
	public float m_distanceToAddNewPoint = 1.0f;


	void Awake()
    {
         m_steering = gameObject.GetComponent<CharacterSteering>();
    }
	
	void Update ()
	{
		if( m_objectToFollow  != null )
		{
			if( m_objectToFollow.gameObject.active == false )
			{
				StopFollowing();
			}
			else
			{
				Vector3 pointToFollow = m_objectToFollow.position;
				Vector3 target = m_steering.GetTargetPosition();

				Vector3 distanceToFollowpoint = pointToFollow-target;
				float distance2 = distanceToFollowpoint.sqrMagnitude;

				// This is a squared comparison. With the default 1.0, a new point is added once
				// the followed object is more than 1 unit from the last waypoint, or from this
				// character when the path is empty.
				if( distance2 > m_distanceToAddNewPoint*m_distanceToAddNewPoint )
				{	
					m_steering.AddWayPoint( pointToFollow );
				}


				float distanceSetStop = m_followObjectDistance*0.8f;
				float distanceSetFull = m_followObjectDistance;

				Vector3 directSpeedToPoint = pointToFollow-transform.position;
				float distanceToPointSquared = directSpeedToPoint.sqrMagnitude;

				// InverseLerp clamps to 0..1 over squared distances. With a follow distance of 5,
				// speed is zero inside 4 units and full beyond 5. At 4.5 units (20.25 squared) it
				// is about 0.47 of run speed.
				float fraction = Mathf.InverseLerp( distanceSetStop*distanceSetStop , distanceSetFull*distanceSetFull , distanceToPointSquared );
				float speed = fraction*m_steering.m_runSpeed;
				m_steering.SetSpeed( speed );
			}
		}
	}

	public void FollowObject( Transform objectToFollow )
	{
		m_steering.SetTargetPosition( objectToFollow.position );
		m_objectToFollow = objectToFollow;
	}

    public void SetTargetPosition(Vector3 position)
    {
        m_steering.SetTargetPosition(position);
        m_steering.Run();
        m_objectToFollow = null; 
    }

	public void StopFollowing()
	{
		m_objectToFollow = null;
	}

	public bool IsFollowing()
	{
		return m_objectToFollow != null;	
	}

    public CharacterSteering GetSteering()
    {
        return m_steering;
    }

    public void OptimisePath(LayerMask mask)
    {
        m_steering.OptimisePath(mask);
    }
}
