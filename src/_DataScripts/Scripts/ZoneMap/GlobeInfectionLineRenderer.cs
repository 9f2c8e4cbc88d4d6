/*
 * Draws links between globe locations as camera-facing ribbon quads, split across three meshes:
 * uninfected, infected and dying. Callers register links with AddDirtyLine or RemoveLine, which
 * only update the list and mark it dirty. The next Update resets the vertex counts, rebuilds every
 * registered link through AddInfectionLine, and uploads the buffers. AddInfectionLine lays the
 * full line into the uninfected mesh, then overlays a portion from each end whose length follows
 * that end's infection level. AddLineSegment subdivides each span and writes quads into fixed-size
 * buffers that are reused on every rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeInfectionLineRenderer : MonoBehaviour
{
    /// <summary>
    /// Per-mesh vertex caps; each index array holds 6 entries per 4 vertices (two triangles per
    /// quad), so 4096 vertices give 6144 indices.
    /// </summary>
    const int MAX_UNINFECTED_VERTS = 4096;
    const int MAX_INFECTED_VERTS = 8192;
    const int MAX_PROTECTED_VERTS = 2048;

    /// <summary>
    /// Set by AddDirtyLine and RemoveLine, cleared only after Update finishes a rebuild.
    /// </summary>
    bool m_dirty = false;

    MeshRenderer m_uninfectedMeshRenderer;
    MeshFilter m_uninfectedMeshFilter;
    /// <summary>
    /// Vertices written into m_uninfectedVerts during the current rebuild, which is also the next
    /// free slot.
    /// </summary>
    int m_uninfectedCount = 0;

    MeshRenderer m_infectedMeshRenderer;
    MeshFilter m_infectedMeshFilter;
    int m_infectedCount = 0;

    MeshRenderer m_dyingMeshRenderer;
    MeshFilter m_dyingMeshFilter;
    int m_dyingCount = 0;

    List<GlobeLocationLink> m_links = new List<GlobeLocationLink>(256);

    public float m_lineWidth = 45f;
    Vector3 m_cameraPos = Vector3.zero;

    Vector3[] m_uninfectedVerts = new Vector3[MAX_UNINFECTED_VERTS];
    Vector2[] m_uninfectedUVs = new Vector2[MAX_UNINFECTED_VERTS];
    int[] m_uninfectedIndices = new int[(MAX_UNINFECTED_VERTS/4)*6];

    Vector3[] m_infectedVerts = new Vector3[MAX_INFECTED_VERTS];
    Vector2[] m_infectedUVs = new Vector2[MAX_INFECTED_VERTS];
    int[] m_infectedIndices = new int[(MAX_INFECTED_VERTS/4)*6];

    Vector3[] m_dyingVerts = new Vector3[MAX_PROTECTED_VERTS];
    Vector2[] m_dyingUVs = new Vector2[MAX_PROTECTED_VERTS];
    int[] m_dyingIndices = new int[(MAX_PROTECTED_VERTS/4)*6];

    /// <summary>
    /// Longest span a single quad may cover before AddLineSegment splits the line further.
    /// </summary>
    float MAX_SEG_LENGTH = 200f;

    /// <summary>
    /// Assigned in Awake, so the most recently woken instance is the one Instance returns.
    /// </summary>
    static GlobeInfectionLineRenderer g_instance = null;
    void Awake()
    {
        g_instance = this;

        // Requires child objects named Infected, Uninfected and Dying, each with a MeshRenderer
        // and MeshFilter; each filter gets its own fresh Mesh.
        GameObject infectedMeshGO = GameObjectUtils.FindChildGameObject(transform, "Infected");
        m_infectedMeshRenderer = infectedMeshGO.GetComponent<MeshRenderer>();
        m_infectedMeshFilter = infectedMeshGO.GetComponent<MeshFilter>();
        m_infectedMeshFilter.mesh = new Mesh();

        GameObject uninfectedMeshGO = GameObjectUtils.FindChildGameObject(transform, "Uninfected");
        m_uninfectedMeshRenderer = uninfectedMeshGO.GetComponent<MeshRenderer>();
        m_uninfectedMeshFilter = uninfectedMeshGO.GetComponent<MeshFilter>();
        m_uninfectedMeshFilter.mesh = new Mesh();

        GameObject dyingMeshGO = GameObjectUtils.FindChildGameObject(transform, "Dying");
        m_dyingMeshRenderer = dyingMeshGO.GetComponent<MeshRenderer>();
        m_dyingMeshFilter = dyingMeshGO.GetComponent<MeshFilter>();
        m_dyingMeshFilter.mesh = new Mesh();
}

    public void AddDirtyLine(GlobeLocationLink link)
    {
        // The Contains check keeps each link listed once, while the dirty flag is set anyway so an
        // already listed link with changed levels is redrawn.
        if (!m_links.Contains(link))
        {
            m_links.Add(link);
        }
        m_dirty = true;
    }

    public void RemoveLine(GlobeLocationLink link)
    {
        if (m_links.Contains(link))
        {
            m_links.Remove(link);
        }
        m_dirty = true;
    }

    void AddLineSegment(Vector3 p1, Vector3 p2, Vector3 pOff, Vector2 uv0, Vector2 uv1, ref Vector3[] verts, ref Vector2[] uvs, ref int[] indices, ref int vertCount)
    {
        // Finds the smallest level count that keeps each piece at or under MAX_SEG_LENGTH, e.g.
        // length 450 gives levels 3 (450 and 225 exceed 200, 150 does not).
        int levels = 1;
        float length = (p2-p1).magnitude;
        while (length/levels>MAX_SEG_LENGTH)
        {
            levels++;
        }

        // Checks against a worst case of levels+1 quads and drops the whole segment rather than
        // writing part of it.
        if (vertCount + (levels+1) * 4 > verts.Length)
        {
            Debug.LogWarning("GlobeInfectionLineRenderer - run out of verts in buffer");
            return;
        }

        float perc = 1f/levels;
        List<Vector3> points = new List<Vector3>(levels+1);
        // Endpoints are scaled to a fixed radius of 2160, and interior points are scaled 1.001
        // times further out, so the ribbon curves over the sphere instead of cutting through it.
        points.Add(p1.normalized * 2160f);
        for (float s = perc; s < 1f; s += perc)
        {
            points.Add(Vector3.Lerp(p1, p2, s).normalized * 2160f * 1.001f);
        }
        points.Add(p2.normalized * 2160f);

        // Builds u coordinates in step with points, interpolated from uv0.x to uv1.x, while v
        // stays uv0.y on one edge and uv1.y on the other.
        List<float> us = new List<float>(levels+1);
        us.Add(uv0.x);
        for (float s = perc; s < 1f; s += perc)
        {
            us.Add(Mathf.Lerp(uv0.x, uv1.x, s));
        }
        us.Add(uv1.x);

        for (int i=0; i<points.Count-1; i++)
        {
            verts[vertCount] = points[i] - pOff;
            verts[vertCount+1] = points[i] + pOff;
            verts[vertCount+2] = points[i+1] + pOff;
            verts[vertCount+3] = points[i+1] - pOff;

            uvs[vertCount] = new Vector2(us[i], uv0.y);
            uvs[vertCount+1] = new Vector2(us[i], uv1.y);
            uvs[vertCount+2] = new Vector2(us[i+1], uv1.y);
            uvs[vertCount+3] = new Vector2(us[i+1], uv0.y);

            // Six indices per quad at offset (vertCount/4)*6; quad vertices 0..3 become triangles
            // (0,3,1) and (3,2,1).
            int start = (vertCount/4)*6;
            indices[start] = vertCount;
            indices[start+1] = vertCount+3;
            indices[start+2] = vertCount+1;
            indices[start+3] = vertCount+3;
            indices[start+4] = vertCount+2;
            indices[start+5] = vertCount+1;

            vertCount += 4;
        }
    }

    private void AddInfectionLine(Vector3 start, Vector3 end, float infectionLevelA, float infectionLevelB, bool isDyingA, bool isDyingB)
    {
        Vector3 dir = end - start;
        // Crossing the line direction with the direction to the camera gives a sideways offset, so
        // each ribbon faces roughly toward the camera; pOff places half the width on each side.
        Vector3 cameraDir = (m_cameraPos - start);
        Vector3 perp = Vector3.Cross(dir, cameraDir);
        perp.Normalize();

        Vector3 pOff = perp * m_lineWidth * 0.5f;

        // anim grows from start as level A rises, and dieAnim grows back from end as level B
        // rises.
        Vector3 anim = Vector3.Lerp(start, end, infectionLevelA);
        Vector3 dieAnim = Vector3.Lerp(start, end, 1-infectionLevelB);

        AddLineSegment(start, end, pOff, Vector2.zero, Vector2.one, ref m_uninfectedVerts, ref m_uninfectedUVs, ref m_uninfectedIndices, ref m_uninfectedCount);

        if (infectionLevelA>0)
        {
            // For level 0.25 the overlay spans u from 0.75 to 1, showing the tail end of the
            // texture.
            float v = 1-infectionLevelA;
            if (isDyingA)
            {
                AddLineSegment(start, anim, pOff, new Vector2(v, 0), Vector2.one, ref m_dyingVerts, ref m_dyingUVs, ref m_dyingIndices, ref m_dyingCount);
            }
            else
            {
                AddLineSegment(start, anim, pOff, new Vector2(v, 0), Vector2.one, ref m_infectedVerts, ref m_infectedUVs, ref m_infectedIndices, ref m_infectedCount);
            }
        }

        if (infectionLevelB>0)
        {
            if (isDyingB)
            {
                // The B-side overlay spans u from 0 up to level B.
                AddLineSegment(dieAnim, end, pOff, Vector2.zero, new Vector2(infectionLevelB, 1), ref m_dyingVerts, ref m_dyingUVs, ref m_dyingIndices, ref m_dyingCount);
            }
            else
            {
                AddLineSegment(dieAnim, end, pOff, Vector2.zero, new Vector2(infectionLevelB, 1), ref m_infectedVerts, ref m_infectedUVs, ref m_infectedIndices, ref m_infectedCount);
            }
        }
    }

    void Update()
    {
        if (m_dirty)
        {
            m_infectedCount = 0;
            m_uninfectedCount = 0;
            m_dyingCount = 0;
            // Fresh zeroed index arrays mean unused slots form degenerate triangles (0,0,0)
            // instead of keeping quads from an earlier rebuild.
            m_uninfectedIndices = new int[(MAX_UNINFECTED_VERTS/4)*6];
            m_infectedIndices = new int[(MAX_INFECTED_VERTS/4)*6];
            m_dyingIndices = new int[(MAX_PROTECTED_VERTS/4)*6];

            if (Camera.main!=null)
            {
                // The camera position is sampled once per rebuild, so ribbon orientation updates
                // only when the set is dirty.
                m_cameraPos = Camera.main.transform.position;
            }

            foreach (GlobeLocationLink link in m_links)
            {
                // Uses only the first and last line points; an end counts as dying when its
                // location is not attached to a ZomPod.
                AddInfectionLine(link.m_linePoints[0], link.m_linePoints[link.m_linePoints.Length-1], link.m_infectionLevelA, link.m_infectionLevelB, !link.m_locationA.GetData().IsAttachedToZomPod(), !link.m_locationB.GetData().IsAttachedToZomPod());
            }

            if (m_infectedCount>0)
            {
                // The full fixed-length arrays are assigned, not trimmed to the count.
                m_infectedMeshFilter.mesh.vertices = m_infectedVerts;
                m_infectedMeshFilter.mesh.uv = m_infectedUVs;
                m_infectedMeshFilter.mesh.triangles = m_infectedIndices;
            }
            m_infectedMeshRenderer.enabled = m_infectedCount>0;

            if (m_uninfectedCount>0)
            {
                m_uninfectedMeshFilter.mesh.vertices = m_uninfectedVerts;
                m_uninfectedMeshFilter.mesh.uv = m_uninfectedUVs;
                m_uninfectedMeshFilter.mesh.triangles = m_uninfectedIndices;
            }
            m_uninfectedMeshRenderer.enabled = m_uninfectedCount>0;

            if (m_dyingCount>0)
            {
                m_dyingMeshFilter.mesh.vertices = m_dyingVerts;
                m_dyingMeshFilter.mesh.uv = m_dyingUVs;
                m_dyingMeshFilter.mesh.triangles = m_dyingIndices;
            }
            m_dyingMeshRenderer.enabled = m_dyingCount>0;

            m_dirty = false;
        }
    }

    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static GlobeInfectionLineRenderer Instance()
    {
        return g_instance;
    }
}
