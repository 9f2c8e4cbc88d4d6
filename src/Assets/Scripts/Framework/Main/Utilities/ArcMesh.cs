/*
 * Builds a ribbon mesh along a list of points, with color and width blended from the first point
 * to the last. Callers size the point array with SetVertexCount, fill it with SetPosition, then
 * call RebuildMesh. RebuildMesh writes two vertices per point into the mesh of a child object that
 * Start creates. Start must run before SetEnabled or RebuildMesh, since both use that child.
 * RebuildMesh also reads Camera.main on every call, even when the ribbon does not face the camera.
 */
using UnityEngine;

    public class ArcMesh : MonoBehaviour
    {
        public bool m_faceCamera = true;

        public Material m_material;
        public Color[] m_colors;
        public float[] m_widths;
        public Vector2 m_UV0 = Vector2.zero;
        public Vector2 m_UV1 = Vector2.one;

        /// <summary>
        /// Number of points in use; once Start or SetVertexCount has run, m_points has exactly this
        /// many entries.
        /// </summary>
        private int m_numPoints = 4;
        private Vector3[] m_points;
        
        /// <summary>
        /// Direction of the edge offsets when m_faceCamera is off, so the ribbon then spreads along
        /// world up instead of across the view.
        /// </summary>
        private Vector3 m_pointUp = new Vector3(0,1,0);

        private GameObject m_arc;
        private Mesh m_mesh;
        private Material m_arcMaterial;
    
        /// <summary>
        /// The array is reallocated only when the count changes, and that discards every stored
        /// position; calling with the same count keeps them. Start replaces m_points with a new
        /// array of the current count, so positions set before Start are lost.
        /// </summary>
        public void SetVertexCount(int count)
        {        
            if(count != m_numPoints)
            {
                m_points = new Vector3[count];
                m_numPoints = count;
            }
        }
    
        /// <summary>
        /// Indices outside 0 to count-1 are ignored without throwing.
        /// </summary>
        public void SetPosition(int index, Vector3 pos)
        {
            if(index >= 0 && index < m_numPoints)
            {
                m_points[index] = pos;            
            }
        }
    
        public void SetEnabled(bool state)
        {
            m_arc.GetComponent<MeshRenderer>().enabled = state;
        }
    
        void Start()
        {
            m_points = new Vector3[m_numPoints];            
           
            m_arc = new GameObject("ArcMesh");
            // The child is parented here, and RebuildMesh resets its world position and rotation
            // before each upload. The point positions therefore act as world coordinates, as long
            // as the parent chain adds no scale.
            m_arc.transform.parent = transform;
            m_arc.transform.position = Vector3.zero;
            m_arc.transform.rotation = Quaternion.identity;
            m_arc.transform.localScale = Vector3.one;
        
            MeshFilter meshFilter = (MeshFilter)m_arc.AddComponent(typeof(MeshFilter));
            m_mesh = meshFilter.mesh;
            m_arc.AddComponent(typeof(MeshRenderer));        
            // Copying the assigned material gives this ribbon its own instance, so changes to
            // m_arcMaterial do not reach the shared asset.
            m_arcMaterial = new Material(m_material);
            m_arc.renderer.material = m_arcMaterial;
        }
    
        public void RebuildMesh()
        {
            // Point i gives vertex 2i on one side and 2i+1 on the other; each segment between
            // consecutive points needs two triangles, six indices.
            Vector3[] vertices = new Vector3[m_numPoints * 2];
            Vector2[] uvs = new Vector2[m_numPoints * 2];
            int[] triangles = new int[(m_numPoints - 1) * 6];
            Color[] q = new Color[m_numPoints * 2];
        
            // Maps the point index to a 0..1 position along the line; with 5 points scale is 0.25,
            // so point 2 gets n = 0.5.
            float scale = 1.0f / (m_numPoints - 1);
        
            Vector3 camPos = Camera.main.transform.position;
        
            for(int i = 0; i < m_numPoints; ++i)
            {
                Vector3 p = m_points[i];
                
                float n = i * scale;
            
                Color col;
            
                // Colors run from the last entry at the first point to entry 0 at the last point.
                // With no entries the ribbon fades from clear to white, with one from clear to
                // that color, and with two it blends entry 1 into entry 0.
                if(m_colors.Length == 0)
                {
                    col = Color.Lerp(Color.clear, Color.white, n);
                }
                else if (m_colors.Length == 1)
                {
                    col = Color.Lerp(Color.clear, m_colors[0], n);
                }
                else if (m_colors.Length == 2)
                {
                    col = Color.Lerp(m_colors[1], m_colors[0], n);
                }
                else //multiple color case
                {
                    // With three colors at n = 0.25, the floating index is 2 - 0.5 = 1.5, an even
                    // blend of entries 1 and 2. The exact last index is handled separately because
                    // leftIndex + 1 would run past the array.
                    float floatingIndex = ((m_colors.Length - 1) - (n * (m_colors.Length - 1)));
                    if (floatingIndex == m_colors.Length - 1)
                    {
                        col = m_colors[m_colors.Length - 1];
                    }
                    else
                    {
                        int leftIndex = (int)Mathf.Floor(floatingIndex);
                        float lerpValue = floatingIndex - leftIndex;
                        col = Color.Lerp(m_colors[leftIndex], m_colors[leftIndex + 1], lerpValue);
                    }
                }
            
                q[i * 2] = col;
                q[i * 2 + 1] = col;
            
                float width;

                // Widths use the same reversed scheme as colors and default to 1 when none are
                // given.
                if (m_widths.Length == 0)
                {
                    width = 1.0f;
                }
                else if (m_widths.Length == 1)
                {
                    width = m_widths[0];
                }
                else if (m_widths.Length == 2)
                {
                    width = Mathf.Lerp(m_widths[1], m_widths[0], n);
                }
                else //multiple width case
                {
                    float floatingIndex = ((m_widths.Length - 1) - (n * (m_widths.Length - 1)));
                    if (floatingIndex == m_widths.Length - 1)
                    {
                        width = m_widths[m_widths.Length - 1];
                    }
                    else
                    {
                        int leftIndex = (int)Mathf.Floor(floatingIndex);
                        float lerpValue = floatingIndex - leftIndex;
                        width = Mathf.Lerp(m_widths[leftIndex], m_widths[leftIndex + 1], lerpValue);
                    }
                }
            
                if(m_faceCamera)
                {
                    // The tangent is the difference to the next point, or to the previous point at
                    // the last one, which has no next.
                    Vector3 prev = (i == m_numPoints - 1) ? m_points[i-1] : p;
                    Vector3 next = (i == m_numPoints - 1) ? p : m_points[i+1];
                
                    Vector3 pointVec = next - prev;
                    Vector3 camVec = camPos - p;
                
                    // The cross product of the tangent and the direction to the camera is
                    // perpendicular to both, so the strip spreads across the view; half the width
                    // goes to each side.
                    Vector3 pointCamUp = Vector3.Cross(pointVec, camVec).normalized;
                
                    vertices[i * 2 + 0] = p + pointCamUp * width * 0.5f;
                    vertices[i * 2 + 1] = p - pointCamUp * width * 0.5f;
                }
                else
                {
                    vertices[i * 2 + 0] = p + m_pointUp * width * 0.5f;
                    vertices[i * 2 + 1] = p - m_pointUp * width * 0.5f;
                }
            
                // The first vertex of every pair keeps m_UV0, while the second moves from m_UV0
                // toward m_UV1 along the line.
                float u0x = m_UV0.x;
                float u0y = m_UV0.y;
                float u1x = Mathf.Lerp(m_UV0.x, m_UV1.x, n);
                float u1y = Mathf.Lerp(m_UV0.y, m_UV1.y, n);
            
                uvs[i * 2 + 0] = new Vector2(u0x,u0y);
                uvs[i * 2 + 1] = new Vector2(u1x,u1y);
            
                if(i > 0)
                {
                    // Joins pair i-1 (vert-2, vert-1) to pair i (vert, vert+1) with two triangles
                    // that share the edge from vert-1 to vert.
                    int tri = (i - 1) * 6;
                    int vert = i * 2;
                    triangles[tri++] = vert-2;
                    triangles[tri++] = vert-1;
                    triangles[tri++] = vert+0;
                    triangles[tri++] = vert+0;
                    triangles[tri++] = vert-1;
                    triangles[tri++] = vert+1;
                }
            }
            
            m_arc.transform.position = Vector3.zero;
            m_arc.transform.rotation = Quaternion.identity;        
        
            // Clearing first drops the old triangles, so vertex arrays of a different length can
            // be assigned before the new indices.
            m_mesh.Clear();
            m_mesh.vertices = vertices;
            m_mesh.colors = q;
            m_mesh.uv = uvs;
            m_mesh.triangles = triangles;
        }
    }
