// Stand-in for Vectrosity (Starscene Software line drawing): VectorLine keeps its points and a line object whose mesh DrawLine fills with them; nothing is drawn.
using UnityEngine;

public enum LineType
{
	Continuous,
	Discrete,
}

public class VectorLine
{
	public Vector3[] points3;
	public Vector2[] points2;
	public float capLength;
	public GameObject vectorObject;
	internal Color color;
	internal float lineWidth;
	internal LineType lineType;
	internal Mesh m_mesh;

	public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
	{
		points3 = points;
		Setup(name, color, material, width, lineType);
	}

	public VectorLine(string name, Vector2[] points, Material material, float width)
	{
		points2 = points;
		Setup(name, Color.white, material, width, LineType.Discrete);
	}

	void Setup(string name, Color lineColor, Material material, float width, LineType type)
	{
		color = lineColor;
		lineWidth = width;
		lineType = type;
		vectorObject = new GameObject("Vector " + name);
		m_mesh = new Mesh();
		vectorObject.AddComponent<MeshFilter>().mesh = m_mesh;
		vectorObject.AddComponent<MeshRenderer>().material = material;
	}

	internal int Count
	{
		get { return (points3 != null) ? points3.Length : points2.Length; }
	}

	internal Vector3 GetPoint(int i)
	{
		return (points3 != null) ? points3[i] : (Vector3)points2[i];
	}

	internal void SetPoint(int i, Vector3 p)
	{
		if (points3 != null)
		{
			points3[i] = p;
		}
		else
		{
			points2[i] = p;
		}
	}
}

public static class Vector
{
	// Puts the line's current points (a continuous line's points in order, a discrete line's in pairs) into its object's mesh.
	public static void DrawLine(VectorLine line)
	{
		int count = line.Count;
		Vector3[] vertices = new Vector3[count];
		Color[] colors = new Color[count];
		for (int i = 0; i < count; ++i)
		{
			vertices[i] = line.GetPoint(i);
			colors[i] = line.color;
		}
		line.m_mesh.vertices = vertices;
		line.m_mesh.colors = colors;
	}

	// Sets the texture coordinate along the line so the texture repeats every (width * scale) units of length, shifted by offset.
	public static void SetTextureScale(VectorLine line, float textureScale, float offset)
	{
		int count = line.Count;
		Vector2[] uv = new Vector2[count];
		float repeat = Mathf.Max(line.lineWidth * textureScale, 0.0001f);
		float u = offset;
		for (int i = 0; i < count; ++i)
		{
			bool segmentStart = (line.lineType == LineType.Discrete) ? (i % 2 == 0) : (i == 0);
			if (segmentStart)
			{
				u = offset;
			}
			else
			{
				u += (line.GetPoint(i) - line.GetPoint(i - 1)).magnitude / repeat;
			}
			uv[i] = new Vector2(u, 0f);
		}
		line.m_mesh.uv = uv;
	}

	public static void ZeroPointsInLine(VectorLine line)
	{
		for (int i = 0; i < line.Count; ++i)
		{
			line.SetPoint(i, Vector3.zero);
		}
	}

	// Writes a circle of the given segments around origin (in the x-y plane) into the line from index on,
	// as segment pairs for a discrete line (2 * segments points) or a closed run for a continuous one (segments + 1 points).
	public static void MakeCircleInLine(VectorLine line, Vector3 origin, float radius, int segments, float pointRotation, int index)
	{
		bool discrete = line.lineType == LineType.Discrete;
		int needed = discrete ? segments * 2 : segments + 1;
		if (segments < 3 || index < 0 || index + needed > line.Count)
		{
			Debug.LogError("VectorLine: circle of " + segments + " segments does not fit at index " + index);
			return;
		}
		float step = 360f / segments;
		for (int s = 0; s <= segments; ++s)
		{
			float angle = (pointRotation + s * step) * Mathf.Deg2Rad;
			Vector3 p = origin + new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
			if (!discrete)
			{
				line.SetPoint(index + s, p);
				continue;
			}
			if (s < segments)
			{
				line.SetPoint(index + s * 2, p);
			}
			if (s > 0)
			{
				line.SetPoint(index + s * 2 - 1, p);
			}
		}
	}
}
