/*
 * Draws the attached PhysicalPathFollower's path as one continuous VectorLine from the object's
 * position through each path point, redrawn every frame, and blanks it when the path empties, the
 * component is disabled or OnKilled arrives.
 */
using UnityEngine;

public class PhysicalPathRenderer : MonoBehaviour
{
	PhysicalPathFollower	m_path;
	VectorLine				m_line;

	public float			m_lineWidth = 12.0f;
	public float			m_textureScale = 1.5f;
	public Vector3[] 		m_linePoints = new Vector3[256];
	public Material			m_lineMaterial;
	int						m_lastPathNodes;

	void Start()
	{
		m_path = gameObject.GetComponent<PhysicalPathFollower>();
		m_line = new VectorLine("Path", m_linePoints, Color.white, m_lineMaterial, m_lineWidth, LineType.Continuous);
	}

	void OnDisable()
	{
		if(m_line != null)
		{
            Vector.ZeroPointsInLine(m_line);
            Vector.DrawLine(m_line);			
		}
	}

	void OnKilled(bool causedByPlayer)
	{
		if(m_line != null)
		{
            Vector.ZeroPointsInLine(m_line);
            Vector.DrawLine(m_line);
		}
	}
	
	void Update() 
	{
		// Blank the line once when the path has just emptied, since the drawing below only runs
		// while nodes exist.
		if(m_path.GetNumPathNodes() == 0 && m_lastPathNodes > 0)
		{
			Vector.ZeroPointsInLine(m_line);
            Vector.DrawLine(m_line);
		}
		
		m_lastPathNodes = m_path.GetNumPathNodes();
		
		int totalPoints = 0;
		
		m_linePoints[totalPoints++] = transform.position;
		
		int i;
		// Slot 0 holds the object's position, so at most 255 nodes fit in the default 256-entry
		// buffer.
		for(i = 0;  i < m_path.GetNumPathNodes() && i < m_linePoints.Length - 1; i++)
		{
			m_linePoints[i+1] = m_path.GetPathPoint(i);
		}
		
		if(i > 0)
		{
			// Fill the remaining slots with the last point so the trailing segments have zero
			// length.
			for(i++; i < m_linePoints.Length; i++)
			{
				m_linePoints[i] = m_linePoints[i-1];
			}
			
			Vector.DrawLine(m_line);

			// Scrolling the texture should be easily set to be a constant speed, regardless of how far the line extends
			Vector.SetTextureScale(m_line, m_textureScale, -Time.time * 2 % 1);			
		}
	}
}
