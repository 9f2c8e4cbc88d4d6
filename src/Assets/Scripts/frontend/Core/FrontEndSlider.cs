/*
 * Turns a quad mesh into a fill bar. Awake copies the quad's vertices and UVs, finds its corners
 * relative to their centroid, and marks one side's two corners as movable. SetValue slides those
 * corners' x and UVs between the left and right edges, then writes both arrays back to the mesh.
 * SetValueFromTouch maps a screen touch inside the full bar to a 0..1 value. Awake must run before
 * either setter.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndSlider : MonoBehaviour
{
	public GameObject 	m_sliderMesh;
	public bool			m_reverseSlider;
	
	struct MovingVert
	{
		public int		m_index;
		public Vector2	m_posXLimits;
		
		public Vector2	m_lowerUV;
		public Vector2	m_upperUV;
	}
	
	MeshFilter			m_meshFilter;
	
	List<MovingVert> 	m_movingVerts = new List<MovingVert>(2);
	Vector3[] 			m_vertices;
	Vector2[] 			m_uvs;
	
	float				m_value = 1.0f;
	
	public void Awake()
    {
		m_meshFilter = m_sliderMesh.GetComponent<MeshFilter>();
		if(m_meshFilter.mesh.vertexCount != 4)
		{
			Debug.LogError("Sliders only work with quads");
			enabled = false;
			return;
		}
		
		Mesh mesh = m_meshFilter.mesh;
		m_vertices = new Vector3[mesh.vertexCount];
		m_uvs = new Vector2[mesh.vertexCount];
		for(int i=0; i<mesh.vertexCount; ++i)
		{
			m_vertices[i] = mesh.vertices[i];
			m_uvs[i] = mesh.uv[i];
		}
		
		// find the center of the poly
		Vector3 origin = Vector3.zero;
		for(int i=0; i<m_vertices.Length; ++i)
		{
			origin += m_vertices[i];
		}
		origin /= m_vertices.Length;
		
		// again, could just compare xz for y-up but I'm lazy
		Vector3 extents = mesh.bounds.extents;
		int downLeft = 0;
		int downRight = 0;
		int upLeft = 0;
		int upRight = 0;
		for(int i=0; i<m_vertices.Length; ++i)
		{
			// The flattest axis picks the plane: y smallest compares x and z, z smallest compares
			// x and y. If x is smallest, no branch matches and every corner index stays 0.
			if(extents.y < extents.x && extents.y < extents.z)
			{
				if(m_vertices[i].x < origin.x && m_vertices[i].z < origin.z)
				{
					downLeft = i;
				}
				else if(m_vertices[i].x > origin.x && m_vertices[i].z < origin.z)
				{
					downRight = i;
				}
				else if(m_vertices[i].x > origin.x && m_vertices[i].z > origin.z)
				{
					upRight = i;
				}
				else if(m_vertices[i].x < origin.x && m_vertices[i].z > origin.z)
				{
					upLeft = i;
				}
			}
			else if(extents.z < extents.x && extents.z < extents.y)
			{
				if(m_vertices[i].x < origin.x && m_vertices[i].y < origin.y)
				{
					downLeft = i;
				}
				else if(m_vertices[i].x > origin.x && m_vertices[i].y < origin.y)
				{
					downRight = i;
				}
				else if(m_vertices[i].x > origin.x && m_vertices[i].y > origin.y)
				{
					upRight = i;
				}
				else if(m_vertices[i].x < origin.x && m_vertices[i].y > origin.y)
				{
					upLeft = i;
				}
			}
		}
		
		MovingVert mv;

		// account for left or right sliding here
		mv = new MovingVert();
		// The right corner moves, or the left one when reversed, but the limits always run from
		// the left edge x to the right edge x. With edges at -1 and 1, a delta of 0.25 puts the
		// moving corner at -0.5.
		mv.m_index = m_reverseSlider ? downLeft : downRight;
		mv.m_posXLimits.x = m_vertices[downLeft].x; mv.m_posXLimits.y = m_vertices[downRight].x;
		mv.m_lowerUV = m_uvs[downLeft];
		mv.m_upperUV = m_uvs[downRight];
		m_movingVerts.Add(mv);

		mv = new MovingVert();
		mv.m_index = m_reverseSlider ? upLeft : upRight;
		mv.m_posXLimits.x = m_vertices[upLeft].x; mv.m_posXLimits.y = m_vertices[upRight].x;
		mv.m_lowerUV = m_meshFilter.mesh.uv[upLeft];
		mv.m_upperUV = m_meshFilter.mesh.uv[upRight];
		m_movingVerts.Add(mv);
	}
	
	public void SetValue(float delta)
	{
		m_value = delta;
		if(m_reverseSlider)
		{
			// Reversed, the left corner moves: 0.25 becomes 0.75, placing it at 0.5 against a
			// fixed right edge at 1, so a quarter of the bar fills from the right.
			delta = 1.0f - delta;
		}
		foreach(MovingVert mv in m_movingVerts)
		{
			m_vertices[mv.m_index].x = Mathf.Lerp(mv.m_posXLimits.x,mv.m_posXLimits.y,delta);
			m_uvs[mv.m_index].x = Mathf.Lerp(mv.m_lowerUV.x,mv.m_upperUV.x,delta);
			m_uvs[mv.m_index].y = Mathf.Lerp(mv.m_lowerUV.y,mv.m_upperUV.y,delta);
		}
		
		// The arrays are local copies, so they must be assigned back for the change to show.
		m_meshFilter.mesh.vertices = m_vertices;
		m_meshFilter.mesh.uv = m_uvs;
	}
	
	public bool SetValueFromTouch(Vector2 pos, Camera frontendCamera)
	{
		Bounds localBounds = m_meshFilter.mesh.bounds;
		Vector3 localMin = localBounds.min;
		Vector3 localMax = localBounds.max;
		// Current bounds shrink with the fill, so x is widened to the stored full range.
		localMin.x = m_movingVerts[0].m_posXLimits.x;
		localMax.x = m_movingVerts[0].m_posXLimits.y;
		Vector3 cornerA = m_meshFilter.transform.TransformPoint(localMin);
		Vector3 cornerB = m_meshFilter.transform.TransformPoint(localMax);
		// Min and Max keep the corners ordered even if the transform flips an axis.
		Vector3 min = Vector3.Min(cornerA, cornerB);
		Vector3 max = Vector3.Max(cornerA, cornerB);

		Vector3 wMin = frontendCamera.WorldToScreenPoint(min);
		Vector3 wMax = frontendCamera.WorldToScreenPoint(max);

		if(pos.x >= wMin.x && pos.y >= wMin.y && pos.x <= wMax.x && pos.y <= wMax.y)
		{
			// With screen x from 100 to 300, a touch at 150 gives 0.25. SetValue still applies any
			// reversal.
			float val = (pos.x - wMin.x) / (wMax.x - wMin.x);
			SetValue(val);
			return true;
		}
		return false;
	}
	
	public float GetValue()
	{
		return m_value;
	}
	
	public float GetWorldWidth()
	{
		return m_meshFilter.renderer.bounds.size.x * m_value;
	}
	
	public void OnEnable()
    {
		// The renderer is shown and hidden together with this component.
		if(m_sliderMesh)
			m_sliderMesh.GetComponent<MeshRenderer>().enabled=true;
    }
    
    void OnDisable()
    {
		if(m_sliderMesh)
			m_sliderMesh.GetComponent<MeshRenderer>().enabled=false;
    }
}
