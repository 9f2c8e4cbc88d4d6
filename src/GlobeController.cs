/*
 * Steers the globe's camera in one of three spin modes and turns screen input into camera motion.
 * Awake registers the single instance, keeps it alive across scene loads, finds the child
 * GlobeCamera and sets the sphere collider's radius. Each frame, Update either auto-rotates the
 * camera or, in spin-to-location mode, hands control to the player once the camera reports it has
 * reached its target. Every SetTarget and AutoSpinTo method puts the controller into
 * spin-to-location mode. Drag and Zoom only act in player-spin mode. Screen-point raycasts hit the
 * sphere collider and are mapped to surface points or to globe coordinates.
 */
using UnityEngine;

class GlobeController : MonoBehaviour
{
	public enum eSpinState
	{
		AUTO_SPIN,
		PLAYER_SPIN,
		SPIN_TO_LOCATION,
	}
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance() returns null before Awake or after
	/// destruction.
	/// </summary>
	private static GlobeController g_instance = null;

	private GlobeCamera		m_camera;
	private SphereCollider	m_collider;

	private eSpinState		m_state;

	public float			m_autoRotateSpeed = 2.0f;
	public float			m_rotateSensitivity = 2.0f;
	public float			m_zoomSensitivity = 2.0f;
	/// <summary>
	/// The globe-only mask is applied in Awake and by HideGrid; ShowGrid swaps in the
	/// globe-and-grid mask.
	/// </summary>
	public LayerMask		m_globeOnlyMask = 0;
	public LayerMask		m_globeAndGridMask = 0;	
			
	public static GlobeController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		DontDestroyOnLoad( gameObject );
		g_instance = this;

		// Awake needs a GlobeCamera on a child object and a SphereCollider on this object, and it
		// forces the radius to the same 2160 that RayCastScreenPoint scales hit points to.
		m_camera = gameObject.GetComponentInChildren<GlobeCamera>();
		m_camera.SetCullingMask( m_globeOnlyMask );
		m_collider = collider as SphereCollider;
		m_collider.radius = 2160.0f;
	}
	
	private void OnDestroy()
	{
		g_instance = null;
	}

	public void EnableRenderering ( bool toggle )
	{
 		// The light is looked up by child name on every call and skipped if absent, while the
 		// camera component and its Camera are always toggled.
 		Light m_light = GameObjectUtils.GetChildComponent<Light>( this.transform, "LenseFlareLight" );
		if (m_light != null)
		{
			m_light.enabled = toggle;
		}

		m_camera.enabled = toggle;
		m_camera.camera.enabled = toggle;
	}

	public void SetPlayerControlled()
	{
		m_state = eSpinState.PLAYER_SPIN;
	}

	public bool IsPlayerControlled()
	{
		return m_state == eSpinState.PLAYER_SPIN;
	}

	public bool IsAtTarget()
	{
		return m_camera.IsAtTarget();
	}

	public void ShowGrid()
	{
		m_camera.SetCullingMask( m_globeAndGridMask );
	}

	public void HideGrid()
	{
		m_camera.SetCullingMask( m_globeOnlyMask );
	}

	public void AutoSpin()
	{
		m_state = eSpinState.AUTO_SPIN;
		SetTargetZoomScale( 0 );
	}

	public void PlayerSpin( float zoomScale )
	{
		m_state = eSpinState.PLAYER_SPIN;
		SetTargetZoomScale( zoomScale );
	}

	public void AutoSpinToRegion( string parentName, string regionName )
	{
		RegionDataFake regionData = WorldLocationDataFake.Instance().GetRegion( parentName, regionName );
		m_state = eSpinState.SPIN_TO_LOCATION;
		m_camera.SetTarget( regionData.m_long, regionData.m_lat, 0.1f );
	}

	public void AutoSpinToRegion( RegionData region)
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		m_camera.SetTarget( region.m_long, region.m_lat, 0.1f );
	}

	public void SetTarget( Quaternion rotation, float interpSpeed )
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		Vector3 euler = rotation.eulerAngles;
		// Longitude is the negated yaw and latitude the pitch. Unity reports euler angles in
		// 0..360, so a pitch of -10 arrives as 350.
		m_camera.SetTarget( -euler.y, euler.x, interpSpeed );
	}

	public void SetTarget( Quaternion rotation, float zoomScale, float interpSpeed )
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		Vector3 euler = rotation.eulerAngles;
		m_camera.SetTarget( -euler.y, euler.x, interpSpeed );
		SetTargetZoomScale( zoomScale );
	}

	public void SetTarget( float longC, float latC, float interpSpeed )
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		m_camera.SetTarget( longC, latC, interpSpeed );
	}

	public void AutoSpinToLocation( float longC, float latC, float zoomScale )
	{
		m_state = eSpinState.SPIN_TO_LOCATION;
		// The SetTarget overload sets the same state again and uses a slower interpolation speed
		// of 0.05.
		SetTarget( longC, latC, 0.05f );
		SetTargetZoomScale( zoomScale );
	}

	public void AutoSpinToLocation( Quaternion rotation, float zoomScale )
	{
		Vector3 euler = rotation.eulerAngles;
		AutoSpinToLocation( -euler.y, euler.x, zoomScale );
	}

	public void SetTargetZoomScale( float zoomScale )
	{
		m_camera.SetTargetZoomScale( zoomScale );
	}

	public float GetTargetZoomScale()
	{
		return m_camera.GetTargetZoomScale();
	}

	private void Update()
	{
		UpdateGlobeMovement();
	}

	private void UpdateGlobeMovement()
	{
		if( m_state == eSpinState.AUTO_SPIN )
		{
			// Longitude advances at a fixed rate while latitude is pulled toward the equator in
			// proportion to its size: at speed 2, deltaTime 0.5 and latitude 30, longitude moves
			// +1 and latitude -0.15.
			m_camera.AddDelta( m_autoRotateSpeed * Time.deltaTime, -m_camera.GetLat() * 0.01f * Time.deltaTime, 1.0f );
		}
		else if( m_state == eSpinState.SPIN_TO_LOCATION )
		{
			//Check if we hit our target
			if( m_camera.IsAtTarget() )
			{
				// Once the target is reached, control passes to the player; nothing here switches
				// back to auto spin.
				m_state = eSpinState.PLAYER_SPIN;
			}
		}
	}

	public bool RayCastScreenPoint( Vector3 screenPosition, out Vector3 hitPoint )
	{
		Ray scene = m_camera.camera.ScreenPointToRay( screenPosition );

		RaycastHit hit;
		if( m_collider.Raycast( scene, out hit, 10000.0f ) )
		{
			// The hit is renormalised onto the 2160 radius so it lies exactly on the sphere
			// surface; a miss yields the zero vector and false.
			hitPoint = hit.point.normalized * 2160.0f;
			return true;
		}
		else
		{
			hitPoint = Vector3.zero;
			return false;
		}
	}

	public bool RayCastScreenPoint( Vector3 screenPosition, out Quaternion hitCoords )
	{
		Ray scene = m_camera.camera.ScreenPointToRay( screenPosition );
		
		RaycastHit hit;
		if( m_collider.Raycast( scene, out hit, 10000.0f ) )
		{
			hitCoords = Globe.Instance().GetPointCoords( hit.point.normalized );
			return true;
		}
		else
		{
			hitCoords = Quaternion.identity;
			return false;
		}
	}

	public void Drag( Vector3 delta )
	{
		if( m_state == eSpinState.PLAYER_SPIN )
		{
			Vector3 mousePos = Input.mousePosition;
			// delta is the screen movement since the last event, so subtracting it rebuilds the
			// previous pointer position. Both rays must hit the globe or the drag is ignored.
			Vector3 lastPos = mousePos - delta;

			Ray sceneLast = m_camera.camera.ScreenPointToRay( lastPos );
			RaycastHit lastHit;
			if( m_collider.Raycast( sceneLast, out lastHit, 10000.0f ) )
			{
				Ray scene = m_camera.camera.ScreenPointToRay( mousePos );
				RaycastHit hit;
				if( m_collider.Raycast( scene, out hit, 10000.0f ) )
				{
					Quaternion oldRot = Globe.Instance().GetLongLatFromLocal( lastHit.point );
					Quaternion newRot = Globe.Instance().GetLongLatFromLocal( hit.point );
					
					Vector3 oldCoords = oldRot.eulerAngles;
					Vector3 newCoords = newRot.eulerAngles;
	
					float longN = -oldCoords.y;
					float latN = oldCoords.x;
					
					float longC = -newCoords.y;
					float latC = newCoords.x;
	
					// DeltaAngle(a, b) gives the shortest b minus a within ±180, here old minus
					// new, so the camera moves against the drag. For old 10 and new 350 it gives
					// 20.
					float deltaLong = Mathf.DeltaAngle( longC, longN );
					float deltaLat = Mathf.DeltaAngle( latC, latN );
	
					// Each call is capped at 20 degrees per axis, which bounds jumps near the
					// globe's edge.
					deltaLong = Mathf.Clamp( deltaLong, -20.0f, 20.0f );
					deltaLat = Mathf.Clamp( deltaLat, -20.0f, 20.0f );
	
					m_camera.AddDelta( deltaLong, deltaLat, 1.0f );
				}
			}
		}
	}

	public void Zoom( float delta )
	{
		if( m_state == eSpinState.PLAYER_SPIN )
		{
			// Ignored outside player spin, and scaled by the zoom sensitivity.
			m_camera.Zoom( delta*m_zoomSensitivity );
		}
	}

	public float GetLong()
	{
		return m_camera.GetLong();
	}

	public float GetLat()
	{
		return m_camera.GetLat();
	}

	public float GetZoomScale()
	{
		return m_camera.GetZoomScale();
	}

	public Vector3 GetCameraPosition()
	{
		return m_camera.transform.position;
	}

	public Camera GetCamera()
	{
		return m_camera.camera;
	}
}
