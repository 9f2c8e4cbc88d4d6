/*
 * Draws many line segments as one mesh of camera-facing quads. AddLine writes four vertices, four
 * UVs and six indices into fixed buffers and marks them dirty. Update uploads the buffers to the
 * mesh only when dirty, and Clear empties the batch.
 */
using UnityEngine;

public class BatchLineRenderer : MonoBehaviour
{
  const int MAX_VERTS = 256;

  public Camera m_camera;
  public float m_lineWidth = 5.0f;

  private MeshRenderer m_meshRenderer;
  private MeshFilter m_meshFilter;

  private Vector3[] m_verts   = new Vector3[MAX_VERTS];
  private Vector2[] m_UVs     = new Vector2[MAX_VERTS];
  /// <summary>
  /// Six indices (two triangles) per four vertices, so 256 vertices give room for 64 lines and 384
  /// index slots.
  /// </summary>
  private int[]     m_indices = new int[MAX_VERTS/4*6];

  private int m_vertCount = 0;
  private bool m_dirty = false;

  void Awake()
  {
    m_meshRenderer = gameObject.GetComponent<MeshRenderer>();
    m_meshFilter = gameObject.GetComponent<MeshFilter>();

    m_meshFilter.mesh = new Mesh();
  }

  public void AddLine( Vector3 start, Vector3 end )
  {
    if( m_vertCount + 4 > m_verts.Length )
    {
      Debug.LogWarning( "BatchLineRenderer - run out of verts in buffer" );
      return;
    }

    // Find perpendicular to the line
    Vector3 line = end - start;
    // Crossing the line with the camera's forward vector gives a direction at right angles to both
    // the line and the view, so the widened quad lies flat toward the camera.
    Vector3 perp = Vector3.Cross( line, m_camera.transform.forward );
    perp.Normalize();
    
    // Now expand out the line by the width
    Vector3 extra = perp * m_lineWidth * 0.5f;

    m_verts[ m_vertCount ]   = start - extra;
    m_verts[ m_vertCount+1 ] = start + extra;
    m_verts[ m_vertCount+2 ] = end + extra;
    m_verts[ m_vertCount+3 ] = end - extra;

    m_UVs[ m_vertCount ]   = Vector2.zero;
    m_UVs[ m_vertCount+1 ] = new Vector2( 0, 1 );
    m_UVs[ m_vertCount+2 ] = Vector2.one;
    m_UVs[ m_vertCount+3 ] = new Vector2( 1, 0 );

    // Each quad owns six index slots. With m_vertCount 8, this is quad 2, so it writes slots 12 to
    // 17 with vertices 8 to 11.
    int index = (m_vertCount / 4) * 6;
    m_indices[ index ]   = m_vertCount;
    m_indices[ index+1 ] = m_vertCount+3;
    m_indices[ index+2 ] = m_vertCount+1;
    m_indices[ index+3 ] = m_vertCount+3;
    m_indices[ index+4 ] = m_vertCount+2;
    m_indices[ index+5 ] = m_vertCount+1;

    m_vertCount += 4;

    m_dirty = true;
  }

  void Update()
  {
    if( m_dirty )
    {
      // The full arrays are uploaded, not just the used part. Index slots not yet written stay
      // zero and all point at vertex 0, so they add no visible area.
      m_meshFilter.mesh.vertices  = m_verts;
      m_meshFilter.mesh.uv        = m_UVs;
      m_meshFilter.mesh.triangles = m_indices;

      // Hides the renderer when the batch holds no quads.
      m_meshRenderer.enabled = ( m_vertCount > 0);
      
      m_dirty = false;
    }
  }

  public void Clear()
  {
    m_vertCount = 0;
    m_dirty = false;

    m_meshRenderer.enabled = false;
    // New zeroed indices stop the previous lines' triangles from being uploaded with the next
    // AddLine. Old vertices stay in the buffer but are overwritten as lines are added again.
    m_indices = new int[MAX_VERTS/4*6];
  }
}
