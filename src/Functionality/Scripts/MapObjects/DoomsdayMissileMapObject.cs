/*
 * Flies a missile from a start point on the globe to a target location along a great-circle arc,
 * then detonates it. Init must run before Update, because it fixes the start and target
 * directions, the flight time and the arc height. Each frame Update advances a progress value from
 * 0 to 1 and places the missile on the arc. On arrival it nukes the location, shows the m_nuke
 * effect on the globe and records m_hitTime. After m_effectTime more seconds the object
 * deactivates itself, the same point at which IsFinished turns true.
 */
using UnityEngine;

public class DoomsdayMissileMapObject : MonoBehaviour 
{
	public GameObject m_nuke;

	// Motion
	public float m_radialSpeed = 60.0f;
	public float m_accendSpeed = 10.0f;
	public float m_decendSpeed = 10.0f;

	// Timings
	public float m_effectTime = 3.0f;

	// System for working out the missiles height
	public float m_heightFactor = 100.0f;
	public float m_minHeight = 250.0f;
	public float m_maxHeight = 1000.0f;

	Vector3 m_startPosition = Vector3.zero;

	// Current position state
	Vector3 m_radialDirection = Vector3.one;

	GlobeLocationData m_location;
	Vector3 m_startRadialDirection = Vector3.one;
	Vector3 m_targetRadialDirection = Vector3.one;
	float m_groundHeight = 0.0f;
	float m_targetHeight = 0.0f;
	bool m_hit = false;

	float m_timeToReachTarget = 0.0f;
	float m_timeToReachTargetRecip = 0.0f;
	float m_t = 0.0f;

	float m_hitTime = -1000.0f;

	void Awake()
	{
		// The effect stays hidden until Update turns it on at the target.
		m_nuke.SetActiveRecursively( false );
	}

	public void Init( Vector3 startPosition, GlobeLocationData location )
	{
		m_location = location;
		
		m_startPosition = startPosition;
		transform.position = m_startPosition;

		m_radialDirection = startPosition.normalized;

		m_startRadialDirection = m_radialDirection;
		m_targetRadialDirection = Globe.Instance().GetPosition( m_location.GetCoords() ).normalized;

		// The dot product of the unit direction with the start point gives the start point's
		// distance from the origin, which becomes the base radius of the flight.
		m_groundHeight = Vector3.Dot( m_radialDirection, startPosition );

		float radialDistance = Vector3.Angle( m_radialDirection, m_targetRadialDirection );

		// Maths
		// d = v * t
		// t = d / v
		float mintimeToReachTarget = 3.0f;
		// Vector3.Angle returns degrees, so m_radialSpeed is in degrees per second. For example,
		// 90 degrees at 60 gives 1.5 s, which is raised to the 3 s floor.
		float timeToReachTarget = Mathf.Max( radialDistance / Mathf.Max( m_radialSpeed, 0.1f ), mintimeToReachTarget );
		m_timeToReachTargetRecip = 1.0f / timeToReachTarget;

		// With that 3 s flight, 3 * 100 = 300, which already lies inside the 250 to 1000 range.
		m_targetHeight = Mathf.Clamp( timeToReachTarget * m_heightFactor, m_minHeight, m_maxHeight );
	}

	public bool IsFinished()
	{
		if( m_hitTime > 0.0f && Time.time > (m_hitTime + m_effectTime) )
		{
			return true;
		}

		return false;
	}

	void Update()
	{
		if( m_hitTime > 0.0f )
		{
			// Wait until the effect has played then die
			if( IsFinished() )
			{
				gameObject.SetActiveRecursively( false );
			}

			return;
		}

		float t = m_t;
		t = Mathf.MoveTowards( t, 1.0f, m_timeToReachTargetRecip * Time.deltaTime );
		m_radialDirection = Vector3.Slerp( m_startRadialDirection, m_targetRadialDirection, t );
		m_radialDirection.Normalize();

		// Peak height at half way between locations
		float riseHeight = m_targetHeight * t;
		float fallHeight = m_targetHeight * ( 1.0f - t );
		// Lerp(Ht, H(1-t), t) works out to 2Ht(1-t), which is zero at both ends and H/2 at t =
		// 0.5, so H = 300 peaks at 150.
		float height = Mathf.Lerp( riseHeight, fallHeight, t );

		transform.position = m_radialDirection * ( m_groundHeight + height );
		
		m_t = t;

		if( m_t >= 1.0f )
		{
			// Explosion
			m_location.Nuke();

			Globe.Instance().SetOnGlobe(m_location.GetCoords(), m_nuke.transform);

			m_nuke.SetActiveRecursively(true);

			m_hitTime = Time.time;
		}
	}
}
