// Stand-in for EZ GUI (Above and Beyond Software) SpriteText: keeps its text, colour, font and layout and measures the text block (TopLeft, BottomRight) into a quad mesh; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	// row * 3 + column of the anchor point on the text block
	public enum Anchor_Pos
	{
		Upper_Left = 0,
		Middle_Center = 4,
	}

	public enum Alignment_Type
	{
		Left,
		Center,
	}

	public Color color = Color.white;

	string m_text = "";
	float m_characterSize = 1f;
	Anchor_Pos m_anchor = Anchor_Pos.Upper_Left;
	Alignment_Type m_alignment = Alignment_Type.Left;
	Camera m_renderCamera;
	// Advance of each glyph as a fraction of the line height, from the font's "char id=.. xadvance=.." lines (BMFont text).
	Dictionary<int, float> m_advances = new Dictionary<int, float>();
	Vector3 m_topLeft;
	Vector3 m_bottomRight;

	public string Text
	{
		get { return m_text; }
		set
		{
			m_text = (value != null) ? value : "";
			UpdateMesh();
		}
	}

	// Corners of the text block in the object's own space.
	public Vector3 TopLeft
	{
		get { return m_topLeft; }
	}

	public Vector3 BottomRight
	{
		get { return m_bottomRight; }
	}

	public void SetColor(Color c)
	{
		color = c;
		UpdateMesh();
	}

	public void SetAnchor(Anchor_Pos anchor)
	{
		m_anchor = anchor;
		UpdateMesh();
	}

	public void SetAlignment(Alignment_Type alignment)
	{
		m_alignment = alignment;
		UpdateMesh();
	}

	public void SetCharacterSize(float size)
	{
		m_characterSize = size;
		UpdateMesh();
	}

	public void SetCamera(Camera c)
	{
		m_renderCamera = c;
	}

	public void SetFont(TextAsset font, Material fontMaterial)
	{
		m_advances.Clear();
		if (font != null)
		{
			float lineHeight = 0f;
			foreach (string line in font.text.Split('\n'))
			{
				if (line.StartsWith("common "))
				{
					lineHeight = FontValue(line, "lineHeight");
				}
				else if (line.StartsWith("char ") && lineHeight > 0f)
				{
					m_advances[(int)FontValue(line, "id")] = FontValue(line, "xadvance") / lineHeight;
				}
			}
		}
		if (fontMaterial != null && renderer != null)
		{
			renderer.sharedMaterial = fontMaterial;
		}
		UpdateMesh();
	}

	static float FontValue(string line, string key)
	{
		foreach (string part in line.Split(' ', '\t'))
		{
			if (part.StartsWith(key + "="))
			{
				float v;
				float.TryParse(part.Substring(key.Length + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v);
				return v;
			}
		}
		return 0f;
	}

	// Lays the text out again: block size from the glyph advances (half the line height for a glyph the font lacks), placed by the anchor.
	public void UpdateMesh()
	{
		string[] lines = m_text.Split('\n');
		float width = 0f;
		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char ch in line)
			{
				float adv;
				w += (m_advances.TryGetValue(ch, out adv) ? adv : 0.5f) * m_characterSize;
			}
			width = Mathf.Max(width, w);
		}
		float height = lines.Length * m_characterSize;
		int col = (int)m_anchor % 3;
		int row = (int)m_anchor / 3;
		float left = -width * 0.5f * col;
		float top = height * 0.5f * row;
		m_topLeft = new Vector3(left, top, 0f);
		m_bottomRight = new Vector3(left + width, top - height, 0f);

		// This builds one quad for the whole block, unlike EZ GUI, which builds a quad per
		// character.
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter != null)
		{
			if (filter.sharedMesh == null)
			{
				filter.sharedMesh = new Mesh();
			}
			Mesh mesh = filter.sharedMesh;
			mesh.Clear();
			mesh.vertices = new Vector3[] { m_topLeft, new Vector3(m_bottomRight.x, m_topLeft.y, 0f), m_bottomRight, new Vector3(m_topLeft.x, m_bottomRight.y, 0f) };
			mesh.colors = new Color[] { color, color, color, color };
			mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		}
	}
}
