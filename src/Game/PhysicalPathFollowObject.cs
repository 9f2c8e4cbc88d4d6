using UnityEngine;

public class PhysicalPathFollowObject : MonoBehaviour
{
	PhysicalPathFollower	m_path;
	public float			m_desiredDistance = 4.0f;
	public GameObject		m_objectToFollow;
	float					m_targetSpeed;	// if the pathfinder ramps the speed down the speed we want to grab the m_speed value with isn't equal to our target speed

	void Awake()
	{
		m_path = gameObject.GetComponent<PhysicalPathFollower>();
		m_targetSpeed = m_path.m_speed;
	}

	public void ClearPath()
	{
		m_path.Clear();
	}
	
	void Update()
	{
		if(m_objectToFollow != null)
		{
			Vector3	point = Vector3.zero;

			// Only add a point if we have moved sufficiently from the last point
			if(m_path.GetNumPathNodes() != 0)
				point = m_path.GetLastPathPoint();
			else
				point = transform.position;			

			Vector3 targetPosition = m_objectToFollow.transform.position;
			Vector3 delta = targetPosition - point;
			
			float distance = delta.sqrMagnitude;
			if( distance > 0.25f )
				m_path.AddPathNode( targetPosition );
			else if( m_objectToFollow.rigidbody == null || m_objectToFollow.rigidbody.velocity.sqrMagnitude < 5f ) // can't fully trust it's not stuck if it's not moving anywhere.
			{
				if ((targetPosition - transform.position).sqrMagnitude < 1f)
					m_path.Clear();
			}
			
			float distToTargetSqr = (targetPosition - transform.position).magnitude;
			if( distToTargetSqr > m_desiredDistance ) 
			{
				m_path.m_speed = m_targetSpeed * ( 1 + Mathf.InverseLerp( m_desiredDistance, m_desiredDistance * 1.25f, distToTargetSqr ) * 0.2f );
			}
			else
			{
				m_path.m_speed = m_targetSpeed * Mathf.InverseLerp( m_desiredDistance * 0.5f, m_desiredDistance, distToTargetSqr );
			}
		}
	}

	public void RemovePointIfInLineOfSight( LayerMask mask )
	{
		m_path.RemovePointIfInLineOfSight( mask );
	}	

	public void SetSpeed( float speed )
	{
		m_targetSpeed = speed;
		m_path.m_speed = speed;
	}
}
