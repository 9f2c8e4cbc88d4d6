/*
 * Draws two textured strips over a globe of radius 2160: one from the helicopter's current
 * position to its destination and one to its outpost's location. Show stores the helicopter and
 * outpost, tints the destination material red or yellow by infection, and forces an immediate
 * rebuild. Every two seconds Update clears the buffers, records the main camera's position and
 * calls RebuildLines. RebuildLines fills the vertex, UV and index arrays through AddLineSegment,
 * and Update copies them into the child meshes. Each frame both textures scroll, so the lines
 * appear to flow. Awake must run before Show, because Show writes to materials that Awake creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HelicopterLineRenderer : MonoBehaviour 
{
	/// <summary>
	/// Full strip width in world units; GetQuadOffset pushes each edge half of this away from the
	/// centre line.
	/// </summary>
	public float m_lineWidth = 20.0f;	
	
	const int MAX_DESTINATION_VERTS = 128;
	const int MAX_OUTPOST_VERTS = 128;
		
	public Material m_outpostMaterialPrefab;
	public Material m_destinationMaterialPrefab;
	private Material m_outpostMaterial;
	private Material m_destinationMaterial;
	
	private HelicopterData m_helicopter;
	private GlobeOutPostTowerData m_outpost;
	private GlobeLocationData m_destination;

	private Vector3 m_cameraPos = Vector3.zero;
	private Vector3[] m_destinationVerts = new Vector3[MAX_DESTINATION_VERTS];
	private Vector2[] m_destinationUVs = new Vector2[MAX_DESTINATION_VERTS];
	/// <summary>
	/// Sized for 128 vertices as quads: 128 / 4 = 32 quads, times 6 indices = 192.
	/// </summary>
	private int[] m_destinationIndices = new int[192];
	
	private Vector3[] m_outpostVerts = new Vector3[MAX_OUTPOST_VERTS];
	private Vector2[] m_outpostUVs = new Vector2[MAX_OUTPOST_VERTS];
	private int[] m_outpostIndices = new int[192];	
	
	/// <summary>
	/// Countdown in seconds until the next mesh rebuild; Show sets it to zero so the rebuild
	/// happens at once.
	/// </summary>
	private float m_timeToRedraw = 0.0f;
	
	private MeshRenderer m_destinationMeshRenderer;
	private MeshFilter m_destinationMeshFilter;
	private int m_destinationCount = 0;
	
	private MeshRenderer m_outpostMeshRenderer;
	private MeshFilter m_outpostMeshFilter;
	private int m_outpostCount = 0;	
	
	// Max distance between line vertices
	private float MAX_SEG_LENGTH = 25;

	private static HelicopterLineRenderer g_instance = null;
	
	void Awake()
	{
		g_instance = this;

		int scenarioObjectsLayer = LayerMask.NameToLayer("ScenarioObjects");

		// Copies of the prefab materials, so the colour, tiling and scrolling set later do not
		// change the shared prefab assets.
		m_outpostMaterial = new Material(m_outpostMaterialPrefab);
		m_destinationMaterial = new Material(m_destinationMaterialPrefab);  
		
		// Each line gets its own child object with its own mesh, so either line can be hidden
		// alone by disabling its renderer.
		GameObject destObj = new GameObject("Destination");
        destObj.layer = scenarioObjectsLayer;
		destObj.transform.parent = transform;
        m_destinationMeshRenderer = destObj.AddComponent<MeshRenderer>();
		m_destinationMeshRenderer.material = m_destinationMaterial;		
		m_destinationMeshFilter = destObj.AddComponent<MeshFilter>();
		m_destinationMeshFilter.mesh = new Mesh();

		GameObject outpostObj = new GameObject("Outpost");	
        outpostObj.layer = scenarioObjectsLayer;
		outpostObj.transform.parent = transform;		
        m_outpostMeshRenderer = outpostObj.AddComponent<MeshRenderer>();
		m_outpostMeshRenderer.material = m_outpostMaterial;		
		m_outpostMeshFilter = outpostObj.AddComponent<MeshFilter>();
		m_outpostMeshFilter.mesh = new Mesh();
		
	}

	public void Show(HelicopterData helicopter, GlobeOutPostTowerData outpost)
	{		
		m_helicopter = helicopter;
		m_outpost = outpost;
		// A negative location ID is treated as having no destination, so no destination line is
		// built.
		if (m_helicopter.GetLocationID() >= 0)
		{
			m_destination = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());
			if (m_destination.IsInfected())
			{
				m_destinationMaterial.color = Color.red;
			}
			else
			{
				m_destinationMaterial.color = Color.yellow;
			}
		}
		else
		{
			m_destination = null;
		}
		m_timeToRedraw = 0.0f;
		
		Update();
		enabled = true;
	}
	
    
	/// <summary>
	/// Disabling the component stops Update, so the meshes are not rebuilt and the textures stop
	/// scrolling.
	/// </summary>
	public void Hide()
	{
		enabled = false;
		m_destinationMeshRenderer.enabled = false;
		m_outpostMeshRenderer.enabled = false;
	}
	
	/// <summary>
	/// Subdivides the chord p1–p2, pushes each point onto the sphere, and appends one quad of four
	/// vertices and six indices per piece, advancing vertCount by 4 per quad.
	/// </summary>
	private void AddLineSegment(Vector3 p1, Vector3 p2, Vector3 pOff, Vector2 uv0, Vector2 uv1, 
		ref Vector3[] verts, ref Vector2[] uvs, ref int[] indices, ref int vertCount)
	{
		// Figure out how many segments we need
		int numSegs = 1;	
		// Adds one piece each time the halved length still exceeds MAX_SEG_LENGTH: a length of 100
		// gives 100 and 50 over 25, so numSegs = 3.
		for (float segLen = (p2-p1).magnitude; segLen > MAX_SEG_LENGTH; segLen = segLen * 0.5f)
		{
			numSegs++;
		}
		
		// With 128 vertices and vertCount at 0, this allows at most numSegs = 31; beyond that the
		// whole line is skipped.
		if (vertCount + (numSegs+1)*4 > verts.Length)
        {
			Debug.LogWarning("HelicopterLineRenderer - run out of verts in buffer");
			return;
		}
		
		float step = 1.0f / numSegs;
		List<Vector3> poss = new List<Vector3>(numSegs+1);
		
		poss.Add(p1.normalized * 2160.0f);
		for (float p = step; p < 1.0f; p += step)
		{
			// Normalising the lerped point bends the chord into an arc over the surface; the 1.001
			// factor lifts inner points slightly above radius 2160.
			poss.Add(Vector3.Lerp(p1, p2, p).normalized * 2160f * 1.001f);			
		}
		poss.Add(p2.normalized * 2160.0f);
		
		List<float> us = new List<float>(numSegs+1);
		us.Add(uv0.x);
		for (float p = step; p < 1.0f; p += step)
		{
			us.Add(Mathf.Lerp(uv0.x, uv1.x, p));
		}	
		us.Add(uv1.x);
		
		for (int i = 0; i < poss.Count-1; i++)
		{		
			verts[vertCount] = poss[i] - pOff;
			verts[vertCount+1] = poss[i] + pOff;
			verts[vertCount+2] = poss[i+1] + pOff;
			verts[vertCount+3] = poss[i+1] - pOff;
				
			uvs[vertCount] = new Vector2(us[i],uv0.y);
			uvs[vertCount+1] = new Vector2(us[i],uv1.y);
			uvs[vertCount+2] = new Vector2(us[i+1],uv1.y);
			uvs[vertCount+3] = new Vector2(us[i+1],uv0.y);
			
			// Quad number times six gives the first index slot; vertices 0-3-1 and 3-2-1 form the
			// quad's two triangles.
			int q = (vertCount/4)*6;
			indices[q] = vertCount;
			indices[q+1] = vertCount+3;
			indices[q+2] = vertCount+1;
			indices[q+3] = vertCount+3;
			indices[q+4] = vertCount+2;
			indices[q+5] = vertCount+1;
			
			vertCount += 4;
		}
	}
	
	private Vector3 GetQuadOffset(Vector3 start, Vector3 end)
	{
		Vector3 vecLine = end - start;
		Vector3 vecPoint = m_cameraPos - start;
		// The cross product is perpendicular to both the line and the camera direction, so the
		// strip lies flat toward the camera; Unity's Normalize yields zero if the camera lies on
		// the line.
		Vector3 vecOffset = Vector3.Cross(vecLine, vecPoint);
		vecOffset.Normalize();
		return vecOffset * m_lineWidth * 0.5f;
	}

	private void RebuildLines() 
	{
		if (Globe.Instance() == null)
		{
			return;
		}
	
		// Destination
		Vector3 posDest = Vector3.zero;
		Vector3 posTransit = Globe.Instance().GetPosition(m_helicopter.GetCurrentCoords());
				
		// The destination line is skipped once the helicopter is at its location; its renderer is
		// then disabled because the count stays 0.
		if (m_destination != null && !m_helicopter.IsAtLocation())
		{
			posDest = Globe.Instance().GetPosition(m_destination.GetCoords());	
			Vector3 destOff = GetQuadOffset(posTransit, posDest);
			
            AddLineSegment(posDest, posTransit, destOff, new Vector2(0,0), new Vector2(1,1), ref m_destinationVerts, ref m_destinationUVs, ref m_destinationIndices, ref m_destinationCount);
		
			Vector2 uvScale = m_destinationMaterial.mainTextureScale;
			// Tiles the texture once per 50 units: a 200-unit line repeats it 4 times.
			uvScale.x = (posDest - posTransit).magnitude/50.0f;
			m_destinationMaterial.mainTextureScale = uvScale;
		}
		
		// Outpost
		if (!m_helicopter.IsAtBase())
		{
			// The outpost's position comes from its own location ID, looked up each rebuild, and
			// the line is built only while the helicopter is away from base.
			GlobeLocationData outpostLoc = GlobeDataController.Instance().GetLocationData(m_outpost.GetLocationID());
			Vector3 posOutpost = Globe.Instance().GetPosition(outpostLoc.GetCoords());	
			Vector3 outpostOff = GetQuadOffset(posTransit, posOutpost);
						
            AddLineSegment(posTransit, posOutpost, outpostOff, new Vector2(0,0), new Vector2(1,1), ref m_outpostVerts, ref m_outpostUVs, ref m_outpostIndices, ref m_outpostCount);

			Vector2 uvScale = m_outpostMaterial.mainTextureScale;
			uvScale.x = (posOutpost - posTransit).magnitude/50.0f;
			m_outpostMaterial.mainTextureScale = uvScale;
		}
	}
    
	void Update () 
	{
		m_timeToRedraw -= Time.deltaTime;
		
		if (m_timeToRedraw < 0.0f && m_helicopter != null)
		{			
			m_outpostCount = 0;
			m_destinationCount = 0;
			
			// Fresh zeroed index arrays turn any quads left from a longer previous line into
			// degenerate (0,0,0) triangles.
			m_destinationIndices = new int[192];
			m_outpostIndices = new int[192];
			
            if (Camera.main != null)
            {
                m_cameraPos = Camera.main.transform.position;
            }
			            
			RebuildLines();
            
			if (m_outpostCount > 0)
			{
				// Vertices are assigned before triangles so the indices refer to the new vertex
				// array.
				m_outpostMeshFilter.mesh.vertices = m_outpostVerts;
				m_outpostMeshFilter.mesh.uv = m_outpostUVs;	
				m_outpostMeshFilter.mesh.triangles = m_outpostIndices;
			}
			m_outpostMeshRenderer.enabled = m_outpostCount > 0;
			
			if (m_destinationCount > 0)
			{
				m_destinationMeshFilter.mesh.vertices = m_destinationVerts;
				m_destinationMeshFilter.mesh.uv = m_destinationUVs;
				m_destinationMeshFilter.mesh.triangles = m_destinationIndices;
			}			
			m_destinationMeshRenderer.enabled = m_destinationCount > 0;

			m_timeToRedraw = 2.0f;
		}
		
		Vector2 destUVOffset = m_destinationMaterial.mainTextureOffset;
		// Scrolls one full texture width per second, wrapped into [0,1).
		destUVOffset.x = Mathf.Repeat(destUVOffset.x + Time.deltaTime, 1.0f);
		m_destinationMaterial.mainTextureOffset = destUVOffset;

		
		Vector2 outpostUVOffset = m_outpostMaterial.mainTextureOffset;
		// Reversing the scroll while returning makes the outpost line flow the other way.
		if (m_helicopter != null && m_helicopter.IsReturningToBase())
		{
			outpostUVOffset.x = Mathf.Repeat(outpostUVOffset.x - Time.deltaTime, 1.0f);
		}
		else
		{
			outpostUVOffset.x = Mathf.Repeat(outpostUVOffset.x + Time.deltaTime, 1.0f);
		}		
		m_outpostMaterial.mainTextureOffset = outpostUVOffset;
		
		
    }
	
	public static HelicopterLineRenderer Instance()
	{
		return g_instance;
	}
}
