/*
 * Holds the globe singleton and converts between longitude/latitude, coordinate quaternions and
 * positions on a sphere of radius GLOBE_RADIUS. A coordinate quaternion is the rotation that
 * carries Vector3.back to the point's direction. Positions come from rotating back times the
 * radius, then applying the globe's rotation.
 */
using UnityEngine;

public class Globe : MonoBehaviour
{
	public const float GLOBE_RADIUS = 2160;
	
	public const float REAL_WORLD_GLOBE_RADIUS = 6370;
	public const float SCALE_RATIO = .33908948f;
	
	public const float RADIANS_PER_KM = .00005323226f;
	/// <summary>
	/// DEGREES_PER_KM is RADIANS_PER_KM converted to degrees.
	/// </summary>
	public const float DEGREES_PER_KM = .0030499839f;
	
	Quaternion UP_TO_LOOK_AT = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 180, 0);
	
	private static Globe g_instance = null;
	public static Globe Instance()
    {
	    return g_instance;
    }
	
	void Awake()
	{
		g_instance = this;
	}
	
	void OnDestroy()
	{
		g_instance = null;
	}

	/// <summary>
	/// FromToRotation gives the shortest-arc rotation, so its roll can differ from one built from
	/// Euler angles. Both still carry Vector3.back to the same point.
	/// </summary>
	public Quaternion GetLongLatFromLocal( Vector3 position )
	{						
		return Quaternion.FromToRotation(Vector3.back, position);	
	}
	
	public void SetOnGlobe( Quaternion coords, Transform trans )
	{	
		// TransformDirection applies only the globe's rotation, so the result is measured from the
		// world origin. The right-hand offset then leaves the object's local up axis pointing away
		// from the origin.
		trans.position = transform.TransformDirection( GetLocalPosition(coords) );
		trans.rotation = Quaternion.LookRotation( trans.position, transform.up ) * UP_TO_LOOK_AT;
	}
	
	public void SetOnGlobe( Vector3 position, Transform trans )
	{	
		trans.position = position;
		trans.rotation = Quaternion.LookRotation( trans.position, transform.up ) * UP_TO_LOOK_AT;
	}
	
	public void SetOnGlobe( float longC, float latC, Transform trans )
	{	
		trans.position = transform.TransformDirection( GetLocalPosition(longC, latC) );
		trans.rotation = Quaternion.LookRotation( trans.position, transform.up ) * UP_TO_LOOK_AT;
	}
	
	public Quaternion GetCoordsQuat( float longC, float latC )
	{		
		Vector3 position = GetLocalPosition(longC, latC);
		return Instance().GetLongLatFromLocal(position);
	}
	
	public void GetLongLat( Quaternion coords, out float longC, out float latC )
	{		
		Vector3 euler = coords.eulerAngles;
		
		longC = -euler.y;
		// eulerAngles returns values from 0 to 360, so a latitude of -10 comes back as 350.
		latC = euler.x;
	}
	
	public Vector3 GetLocalPosition( Quaternion coords )
	{		
		return coords * (Vector3.back * GLOBE_RADIUS);
	}
	
	public Vector3 GetLocalPosition( float longC, float latC )
	{	
		Quaternion coords = Quaternion.Euler(latC, -longC, 0);		
		return GetLocalPosition( coords );
	}

	public Vector3 GetPosition( Quaternion coords )
	{
		return transform.TransformDirection( coords * (Vector3.back * GLOBE_RADIUS) );
	}
	
	public Quaternion GetPointCoords( Vector3 pointOnGlobe )
	{	
		return Quaternion.FromToRotation( Vector3.back, pointOnGlobe );	
	}
	
	public float GetDistance( Quaternion a, Quaternion b )
	{		
		float angle = Quaternion.Angle( a, b );		
		// Degrees are converted to radians and multiplied by the radius, so points 90° apart are
		// about 3393 units apart.
		return angle * Mathf.Deg2Rad * GLOBE_RADIUS;
	}
	
	public bool MoveTowards( ref Quaternion current, Quaternion target, float kilometers, float targetAngle = .05f )
	{		
		// For example, 100 km turns current by about 0.305°. The method returns true once current
		// is within targetAngle degrees of the target.
		float angle = kilometers * DEGREES_PER_KM;
		
		current = Quaternion.RotateTowards(current, target, angle);
		
		return Quaternion.Angle(current, target) < targetAngle;
	}
}
