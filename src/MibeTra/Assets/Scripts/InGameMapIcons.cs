/*
 * Draws screen-space sprite icons over a camera's view after it renders: the extraction area, the
 * local player, civilians not yet following, unrepaired objects from the world grid and the
 * controller's pods, plus door icons between visited blocks when the door flag is set. OnEnable
 * caches the player, its movement component and the extraction area, and OnPostRender then emits
 * every icon as quads in one Begin/End batch using the material's first pass. Awake clears the
 * door flag and disables the component, so nothing is drawn until something enables it again. UV
 * pairs pick a region of the material's texture for each icon kind.
 */
using UnityEngine;

public class InGameMapIcons : MonoBehaviour
{
	public Material					m_material;
	
	private LocalPlayer				m_player;
	private LocalPlayerMovement		m_playerMovement;
	private ExtractionArea			m_extractionArea;
	public Vector2					m_playerBottomLeftUV = Vector2.zero;
	public Vector2					m_playerTopRightUV = Vector2.one;
	/// <summary>
	/// Sizes are fractions of Screen.width on both axes, so 0.05 on a 1920-wide screen gives a 96
	/// by 96 pixel icon whatever the screen height.
	/// </summary>
	public Vector2					m_playerSize = new Vector2( 0.05f, 0.05f );
	public Vector2					m_objectiveBottomLeftUV = Vector2.zero;
	public Vector2					m_objectiveTopRightUV = Vector2.one;
	public Vector2					m_objectiveSize = new Vector2( 0.05f, 0.05f );
	public Vector2					m_helipadBottomLeftUV = Vector2.zero;
	public Vector2					m_helipadTopRightUV = Vector2.one;
	public Vector2					m_helipadSize = new Vector2( 0.05f, 0.05f );
	public Vector2					m_doorBottomLeftUV = Vector2.zero;
	public Vector2					m_doorTopRightUV = Vector2.one;
	public Vector2					m_doorSize = new Vector2( 0.05f, 0.05f );

	private bool					m_enableDoorIcons = true;
	/// <summary>
	/// Holds the current camera's viewport in pixels; it is overwritten at the start of every
	/// OnPostRender before it is used.
	/// </summary>
	private static Rect g_screenRect = new Rect( 0.0f, 0.0f, 1.0f, 1.0f );

	// Use this for initialization
	void Awake()
	{
		m_enableDoorIcons = false;
 		// Also we can't disable doors until enemies are spawned so we disable all of this rendering as door icons are the only thing remaining here.
		enabled = false;
	}
	
	void OnEnable()
	{
		// The player is looked up on every enable, while the extraction area is searched for only
		// until one has been found.
		m_player = LocalPlayer.Instance();
		if( m_player != null )
		{
			m_playerMovement = m_player.GetComponent<LocalPlayerMovement>();
		}

		if( !m_extractionArea )
		{
			m_extractionArea = FindObjectOfType( typeof( ExtractionArea ) ) as ExtractionArea;
		}
	}
	
	void 	OnPostRender()
    {
		// Camera.rect is normalised, so it is scaled to pixels: a rect of (0.5, 0, 0.5, 1) on
		// 1920x1080 becomes x 960, y 0, width 960, height 1080.
		g_screenRect = Camera.current.rect;
		g_screenRect.width *= Screen.width;
		g_screenRect.x *= Screen.width;
		g_screenRect.height *= Screen.height;
		g_screenRect.y *= Screen.height;
      
		GL.PushMatrix();
  		// Pixel coordinates match WorldToScreenPoint output, and the Push/Pop pair restores the
  		// previous matrices for later rendering.
  		GL.LoadPixelMatrix();
		GL.Viewport( g_screenRect );
		
     	m_material.SetPass( 0 );
		// Every RenderBatchedSprite call below sits inside this Begin/End pair, so the End must
		// stay after the last icon.
		GL.Begin(GL.QUADS);
	
		WorldGrid grid = WorldGrid.Instance();
		
		if( m_enableDoorIcons )
		{
			float doorW = m_doorSize.x * Screen.width;
			float doorH = m_doorSize.y * Screen.width;
			foreach( BlockJoin join in grid.m_blockJoins )
			{
				int blockIndexA = grid.GetBlockIndex( join.m_blockA );
				int blockIndexB = grid.GetBlockIndex( join.m_blockB );
				
				// A door is drawn when either side's block has been visited and neither side is an
				// enemy spawn block.
				if( m_playerMovement.HasVisitedRoom( blockIndexA ) ||
					m_playerMovement.HasVisitedRoom( blockIndexB ) )
				{
					if( !grid.IsEnemySpawnBlock( join.m_blockA ) &&
						!grid.IsEnemySpawnBlock( join.m_blockB ) )
					{	
						Vector3 doorPos = Camera.current.WorldToScreenPoint( join.GetCentrePosition() );
						// Subtracting half the size centres the icon on the projected point,
						// because the sprite is given its bottom-left corner.
						doorPos.x -= doorW * 0.5f;
						doorPos.y -= doorH * 0.5f;		
						
						SpriteUtils.RenderBatchedSprite( doorPos, doorW, doorH, m_doorBottomLeftUV, m_doorTopRightUV );
					}
				}
			}
		}
		
		if( m_extractionArea != null )
		{
			float helipadW = m_helipadSize.x * Screen.width;
			float helipadH = m_helipadSize.y * Screen.width;
			
			Vector3 helipadPos = Camera.current.WorldToScreenPoint( m_extractionArea.transform.position );
			helipadPos.x -= helipadW * 0.5f;
			helipadPos.y -= helipadH * 0.5f;
			
			SpriteUtils.RenderBatchedSprite( helipadPos, helipadW, helipadH, m_helipadBottomLeftUV, m_helipadTopRightUV );
		}
		
		float playerW = m_playerSize.x * Screen.width;
		float playerH = m_playerSize.y * Screen.width;

		// The player icon has no null check, so m_player must have been found in OnEnable.
		Vector3 playerPos = Camera.current.WorldToScreenPoint( m_player.transform.position );
		playerPos.x -= playerW * 0.5f;
		playerPos.y -= playerH * 0.5f;		

		SpriteUtils.RenderBatchedSprite( playerPos, playerW, playerH, m_playerBottomLeftUV, m_playerTopRightUV );

		float objectiveW = m_objectiveSize.x * Screen.width;
		float objectiveH = m_objectiveSize.y * Screen.width;
		
		// The civilian count is fetched again on each pass, and only civilians not yet following
		// get an objective icon.
		for( int i = 0; i < CivilianController.Instance().GetNumCivilians(); ++i )
		{
			Civilian civ = CivilianController.Instance().GetCivilian(i);
			if( civ.IsFollowing() == false )
			{			
				Vector3 objectivePos = Camera.current.WorldToScreenPoint( civ.transform.position );
				objectivePos.x -= objectiveW * 0.5f;
				objectivePos.y -= objectiveH * 0.5f;	

				SpriteUtils.RenderBatchedSprite( objectivePos, objectiveW, objectiveH, m_objectiveBottomLeftUV, m_objectiveTopRightUV );
			}
		}
		
		foreach( RepairableObject repairable in WorldGrid.Instance().m_objectsToRepair )
		{
			if( repairable.IsRepaired() == false )
			{			
				Vector3 objectivePos = Camera.current.WorldToScreenPoint( repairable.transform.position );
				objectivePos.x -= objectiveW * 0.5f;
				objectivePos.y -= objectiveH * 0.5f;	

				SpriteUtils.RenderBatchedSprite( objectivePos, objectiveW, objectiveH, m_objectiveBottomLeftUV, m_objectiveTopRightUV );
			}
		}
		
		// Every pod is drawn, with no filter, but only when a controller instance exists.
		if( ZomPodController.Instance() )
		{
			foreach( ZomPod zp in ZomPodController.Instance().m_zomPods )
			{	
				Vector3 objectivePos = Camera.current.WorldToScreenPoint( zp.transform.position );
				objectivePos.x -= objectiveW * 0.5f;
				objectivePos.y -= objectiveH * 0.5f;	

				SpriteUtils.RenderBatchedSprite( objectivePos, objectiveW, objectiveH, m_objectiveBottomLeftUV, m_objectiveTopRightUV );
			}
		}

        GL.End();
        GL.PopMatrix();
	}
}
