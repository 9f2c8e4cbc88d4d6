/*
 * Orbits a camera around the origin at a fixed distance, easing its longitude, latitude and field
 * of view toward targets. AddDelta, SetTarget and SetTargetZoomScale only change targets, and Zoom
 * changes the current FOV directly. Each frame, Update moves each current value toward its target.
 * It first takes a fractional lerp step and then a MoveTowards step of up to one unit per second,
 * which also covers the last small distance. It then rebuilds the camera position from the angles.
 * A zoom scale of 0 is the widest FOV and 1 is the narrowest.
 */
using UnityEngine;

public class GlobeCamera : MonoBehaviour
{
	public float		m_minFOV = 35.0f;
	public float		m_maxFOV = 85.0f;

	private float		m_long;
	private float		m_lat;
	private float 		m_targetLong;
	private float		m_targetLat;
	private float		m_intepSpeed = 1.0f;

	private float 		m_targetFOV;
	private float 		m_FOV;

	private float		m_distanceFromGlobe;	

	private Transform	m_transform;
	private Camera		m_camera;

	private void Awake()
	{
		m_transform = transform;
		m_camera = camera;

		m_camera.fov = m_FOV = m_targetFOV = m_maxFOV;
		m_distanceFromGlobe = 3641.0f;
	}

	public void SetCullingMask( LayerMask mask )
	{
		m_camera.cullingMask = mask;
	}

	public void SetTargetZoomScale( float zoomScale )
	{
		// With the default limits, 0 gives 85, 1 gives 35 and 0.5 gives 60.
		m_targetFOV = Mathf.Lerp( m_maxFOV, m_minFOV, zoomScale );
	}

	public float GetTargetZoomScale()
	{
		return Mathf.InverseLerp( m_maxFOV, m_minFOV, m_targetFOV );
	}

	public float GetZoomScale()
	{
		return Mathf.InverseLerp( m_maxFOV, m_minFOV, m_FOV );
	}

	public float GetLong()
	{
		return m_long;
	}

	public float GetLat()
	{
		return m_lat;
	}

	public bool IsAtTarget()
	{
		// DeltaAngle makes the longitude check wrap-aware, so 359.95 against 0 differs by 0.05 and
		// counts as arrived.
		return ( Mathf.Abs( Mathf.DeltaAngle( m_targetLong, m_long ) ) < 0.1f ) && 
				( Mathf.Abs( m_targetLat - m_lat ) < 0.1f );
	}

	public void AddDelta( float longDelta, float latDelta, float interpSpeed )
	{
		m_targetLong = m_long + longDelta;
		m_targetLat = m_lat + latDelta;
		m_intepSpeed = interpSpeed;
	}

	public void SetTarget( float longT, float latT, float interpSpeed )
	{
		m_targetLong = longT;
		m_targetLat = latT;

		//Pitch limit
		m_targetLat = Mathf.DeltaAngle( 0.0f, latT );

		m_intepSpeed = interpSpeed;
	}

	public void Zoom( float fovDelta )
	{
		m_FOV += fovDelta;
		m_FOV = Mathf.Clamp( m_FOV, m_minFOV, m_maxFOV );
		// Matching the target keeps Update's easing from pulling the FOV back.
		m_targetFOV = m_FOV;
	}

	private void Update()
	{
		if ( Time.deltaTime < float.Epsilon )
		{
			return;
		}

		if( float.IsNaN(m_long) || float.IsNaN(m_targetLong) || float.IsNaN(m_lat) || float.IsNaN(m_targetLat) || float.IsNaN(m_targetFOV) || float.IsNaN(m_FOV) )
		{
			AnalyticsTracker.Instance().LogEvent( "Bad camera data" );

			m_long = m_targetLong = m_lat = m_targetLat = 0.0f;
			m_FOV = m_minFOV;
			// The current FOV snaps to the narrowest setting and the target is set to the widest,
			// so the view eases back out.
			SetTargetZoomScale(0.0f);
		}

		const float EPSILON = 0.00001f;
		if( Mathf.Abs( Mathf.DeltaAngle( m_long, m_targetLong ) ) > EPSILON || 
			Mathf.Abs( m_lat - m_targetLat ) > EPSILON )
		{
			const float LAT_LIMIT = 65;
			const float LAT_LIMIT_LOWER = 50;
			// The latitude target is kept between -50 and 65, and only while the camera is moving.
			m_targetLat = Mathf.Clamp(m_targetLat, -LAT_LIMIT_LOWER, LAT_LIMIT);

			m_long = Mathf.LerpAngle( m_long, m_targetLong, m_intepSpeed );
			m_long = Mathf.MoveTowardsAngle( m_long, m_targetLong, Time.deltaTime );

			m_lat = Mathf.Lerp( m_lat, m_targetLat, m_intepSpeed );
			m_lat = Mathf.MoveTowards( m_lat, m_targetLat, Time.deltaTime );

			// Pitch by latitude and yaw by negative longitude rotate a point 3641 units behind the
			// origin; 0,0 gives (0,0,-3641).
			Vector3 position = Quaternion.Euler( m_lat, -m_long, 0.0f ) * ( Vector3.back * m_distanceFromGlobe ); 
			m_transform.localPosition = position;
			m_transform.LookAt( Vector3.zero );
		}

		//Do camera zoom
		m_FOV = Mathf.Lerp( m_FOV, m_targetFOV, 0.01f ); //Roughly .5s lerp time
		m_FOV = Mathf.MoveTowards( m_FOV, m_targetFOV, Time.deltaTime );
		m_camera.fov = m_FOV;
	}
}
