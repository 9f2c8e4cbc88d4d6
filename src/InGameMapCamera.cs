/*
 * Controls the overhead map camera while the map is shown. OnEnable takes the MainCamera tag from
 * the in-game camera and finds the world's XZ bounds from each grid block's mesh. It also hides
 * blocks the player has not visited unless the whole map is viewable, then places the camera above
 * the player. Update zooms the orthographic size with a two-finger pinch and pans with a mouse or
 * single-finger drag, keeping the position inside the inset bounds. OnDisable gives the tag back
 * and reactivates every block.
 */
using UnityEngine;

public class InGameMapCamera : MonoBehaviour
{
	/// <summary>
	/// Added to the player's position to place the camera; the default lifts it 100 units.
	/// </summary>
	public Vector3	m_positionOffset = new Vector3( 0.0f, 100.0f, 0.0f );
	public float	m_displacementScale = 1.0f;
	/// <summary>
	/// Inset from each world edge on X and Z, so panning stops before the border.
	/// </summary>
	public float	m_extentsEdgeX = 50.0f;
	public float	m_extentsEdgeZ = 50.0f;

	private InGameCamera 	m_inGameCamera;
	/// <summary>
	/// m_minZoom and m_maxZoom bound the orthographic size during pinch zoom.
	/// </summary>
	private float			m_minZoom = 25.0f;
	private float			m_maxZoom = 150.0f;
	private float			m_lastPinchDistance;
	private bool			m_zooming;
	private bool			m_viewAllMap = true;
	/// <summary>
	/// Real time of the previous Update. Real time is used because the map sets timeScale to zero,
	/// which makes the scaled frame time zero.
	/// </summary>
	private float 			m_lastUpdateTime = 0.0f;

	private Vector3 m_minExtents = Vector3.zero;
	private Vector3 m_maxExtents = Vector3.zero;

	private InGameMapCamera()
	{
		// Instance is assigned when the component is constructed, not in Awake.
		g_instance = this;
	}

	private static InGameMapCamera g_instance = null;
	
	public static InGameMapCamera Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		m_inGameCamera = InGameCamera.Instance();
	}

	void OnEnable()
	{
		m_inGameCamera = InGameCamera.Instance();
		if( m_inGameCamera != null )
		{
			m_inGameCamera.camera.tag = "Untagged";
			m_inGameCamera.camera.enabled = false;
		}

		camera.tag = "MainCamera";

		// Starts at the infinities so the first block's bounds replace them through Min and Max.
		m_minExtents = Vector3.one * float.PositiveInfinity;
		m_maxExtents = Vector3.one * float.NegativeInfinity;

		if( LocalPlayer.Instance() == null )
		{
			// Without a local player, the extents stay infinite and the camera is not
			// repositioned.
			return;
		}

		LocalPlayerMovement lpm = LocalPlayer.Instance().gameObject.GetComponent<LocalPlayerMovement>();

		WorldGrid wg = FindObjectOfType( typeof( WorldGrid ) ) as WorldGrid;
		for( int i = 0; i < wg.m_blocks.Count; ++i )
		{
			WorldGridBlock block = wg.m_blocks[ i ];

			Bounds bounds = GameObjectUtils.GetMeshBounds( block.gameObject );
			m_minExtents = Vector3.Min( bounds.min, m_minExtents );
			m_maxExtents = Vector3.Max( bounds.max, m_maxExtents );

			// Block index i is the room number passed to HasVisitedRoom. Shown blocks have their
			// water renderers switched off, and all other blocks are deactivated entirely.
			if( m_viewAllMap || lpm.HasVisitedRoom( i ) == true )
			{
				MeshRenderer[] renderers = block.transform.GetComponentsInChildren<MeshRenderer>();
				foreach( MeshRenderer renderer in renderers )
				{
					if( renderer.material.name.Contains( "Water" ) )
					{
						renderer.gameObject.active = false;
					}
				}
			}
			else
			{
				block.gameObject.SetActiveRecursively( false );
			}
		}

		// Shrinks the box by the insets. For example, blocks spanning X 0 to 400 with a 50 inset
		// allow the camera X 50 to 350.
		m_minExtents.x += m_extentsEdgeX;
		m_minExtents.z += m_extentsEdgeZ;
		m_maxExtents.x -= m_extentsEdgeX;
		m_maxExtents.z -= m_extentsEdgeZ;

		// A world narrower than twice the inset makes min pass max, so both collapse to the
		// midpoint. For example, 0 to 80 becomes 50 to 30 and then 40 to 40, which fixes the
		// camera on that axis.
		if( m_minExtents.x > m_maxExtents.x )
		{
			float x = ( m_minExtents.x + m_maxExtents.x ) * 0.5f;
			m_minExtents.x = x;
			m_maxExtents.x = x;
		}

		if( m_minExtents.z > m_maxExtents.z )
		{
			float z = ( m_minExtents.z + m_maxExtents.z ) * 0.5f;
			m_minExtents.z = z;
			m_maxExtents.z = z;
		}

		LocalPlayer player = FindObjectOfType( typeof( LocalPlayer ) ) as LocalPlayer;
		Vector3 pos = player.transform.position + m_positionOffset;
		pos.x = Mathf.Clamp( pos.x, m_minExtents.x, m_maxExtents.x );
		pos.z = Mathf.Clamp( pos.z, m_minExtents.z, m_maxExtents.z );
		transform.position = pos;

		// Resets the drag origin so the first drag does not jump from an old pointer position.
		m_lastMousePosition = Input.mousePosition;
	}

	void OnDisable()
	{
		if( m_inGameCamera != null )
		{
			m_inGameCamera.camera.tag = "MainCamera";
			m_inGameCamera.camera.enabled = true;
		}

		// Reverses OnEnable: the in-game camera gets its tag back and every block is reactivated,
		// including blocks hidden as unvisited.
		camera.tag = "Untagged";

		WorldGrid world = FindObjectOfType( typeof( WorldGrid ) ) as WorldGrid;
		if( world != null )
		{
			foreach( WorldGridBlock block in world.m_blocks )
			{
				if( block != null )
				{
					block.gameObject.SetActiveRecursively( true );
				}
			}
		}
	}

	public void SetMapAllViewable( bool toggle )
	{
		m_viewAllMap = toggle;
	}

	void Update()
	{
		int touchCount = Input.touchCount;
		// Spreading the fingers makes diff negative, which lowers the size and zooms in. For
		// example, fingers moving 50 pixels apart reduce the size by 5.
		if( touchCount == 2 )
		{
			Touch touch1 = Input.GetTouch( 0 );
			Touch touch2 = Input.GetTouch( 1 );
			float currentDistance = ( touch1.position - touch2.position ).magnitude;
			if( m_zooming == false )
			{
				// The first pinch frame records the distance, so zooming starts from zero change.
				m_lastPinchDistance = currentDistance;
				m_zooming = true;
			}

			float diff = m_lastPinchDistance - currentDistance;
			m_lastPinchDistance = currentDistance;
			
			float orthographicSize = camera.orthographicSize;
			orthographicSize += diff * 0.1f;
			orthographicSize = Mathf.Clamp( orthographicSize, m_minZoom, m_maxZoom );
			camera.orthographicSize = orthographicSize;
		}
		else
		{
			float dt = Time.realtimeSinceStartup - m_lastUpdateTime;
			m_lastUpdateTime = Time.realtimeSinceStartup;

			// A new press, or the frame right after a pinch, resets the drag origin so panning
			// starts from the current pointer position.
			if( Input.GetMouseButtonDown( 0 ) ||
				m_zooming == true )
			{
				m_lastMousePosition = Input.mousePosition;
			}
			m_zooming = false;
			if( Input.GetMouseButton( 0 ) )
			{
				Vector3 pos = transform.position;
				// The ground-plane distance the pointer moved is scaled by speed and real frame
				// time, then subtracted so the map moves with the drag.
				Vector3 displacement = InputUtils.GetScreenPositionOnXZPlane( Input.mousePosition ) -
										InputUtils.GetScreenPositionOnXZPlane( m_lastMousePosition );
				displacement.x = displacement.x * m_displacementScale * dt;
				displacement.z = displacement.z * m_displacementScale * dt;
				pos -= displacement;
				pos.x = Mathf.Clamp( pos.x, m_minExtents.x, m_maxExtents.x );
				pos.z = Mathf.Clamp( pos.z, m_minExtents.z, m_maxExtents.z );
				transform.position = pos;

				m_lastMousePosition = Input.mousePosition;
			}
		}
	}

	Vector3 m_lastMousePosition = Vector3.zero;
}
