// Stand-in for the Unity engine: renderers, materials, shaders, meshes and textures (they keep the values set and draw nothing).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Materials this renderer copied for itself through .material(s); a copy of the renderer copies them again.
		private static readonly ConditionalWeakTable<Renderer, Material[]> g_ownMaterials = new ConditionalWeakTable<Renderer, Material[]>();

		private bool m_enabled = true;
		private Material[] m_sharedMaterials = new Material[0];

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapTilingOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);

		public Material sharedMaterial
		{
			get { return m_sharedMaterials.Length > 0 ? m_sharedMaterials[0] : null; }
			set { m_sharedMaterials = ReplaceFirst(m_sharedMaterials, value); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_sharedMaterials.Clone(); }
			set { m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get
			{
				Material[] own = OwnMaterials();
				return own.Length > 0 ? own[0] : null;
			}
			set
			{
				m_sharedMaterials = ReplaceFirst(m_sharedMaterials, value);
				g_ownMaterials.AddOrUpdate(this, m_sharedMaterials);
			}
		}

		public Material[] materials
		{
			get { return (Material[])OwnMaterials().Clone(); }
			set
			{
				sharedMaterials = value;
				g_ownMaterials.AddOrUpdate(this, m_sharedMaterials);
			}
		}

		// The world-space box around what this renderer shows: its mesh's box carried through the transform.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				Mesh mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = mesh.bounds;
				Vector3 min = local.min;
				Vector3 max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; ++i)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}

		private Material[] OwnMaterials()
		{
			Material[] own;
			if (g_ownMaterials.TryGetValue(this, out own) && own == m_sharedMaterials)
			{
				return own;
			}
			own = new Material[m_sharedMaterials.Length];
			for (int i = 0; i < own.Length; ++i)
			{
				if (m_sharedMaterials[i] != null)
				{
					own[i] = new Material(m_sharedMaterials[i]);
					own[i].name = m_sharedMaterials[i].name + " (Instance)";
				}
			}
			m_sharedMaterials = own;
			g_ownMaterials.AddOrUpdate(this, own);
			return own;
		}

		private static Material[] ReplaceFirst(Material[] materials, Material first)
		{
			Material[] result = materials.Length > 0 ? (Material[])materials.Clone() : new Material[1];
			result[0] = first;
			return result;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		// A new line renderer has two points, as in Unity.
		private Vector3[] m_positions = { Vector3.zero, Vector3.forward };

		public bool useWorldSpace { get; set; } = true;

		public void SetVertexCount(int count)
		{
			System.Array.Resize(ref m_positions, Mathf.Max(0, count));
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_positions[index] = position;
		}

		// Width and colours only matter to drawing, and nothing is drawn.
		public void SetWidth(float start, float end)
		{
		}

		public void SetColors(Color start, Color end)
		{
		}
	}

	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> g_shaders = new Dictionary<string, Shader>();

		// Every shader name is known: the stand-in keeps one Shader object per name.
		public static Shader Find(string name)
		{
			Shader shader;
			// Unity's Shader.Find returns null for a name that matches no shader, but this stub
			// makes and keeps a shader for any name, so a null check on the result never fires
			// here.
			if (!g_shaders.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				g_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		// The shader's own properties are unknown here: a material has its main colour and texture and what was set on it.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_colors.ContainsKey(propertyName)
				|| m_floats.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color value)
		{
			m_colors[propertyName] = value;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			return m_colors.TryGetValue(propertyName, out value) ? value : Color.white;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_floats[propertyName] = value;
		}

		// Readies the material for GL drawing; nothing is drawn, so there is always a pass to set.
		public bool SetPass(int pass)
		{
			return pass >= 0;
		}
	}

	public class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Vector2[] m_uv = new Vector2[0];
		private Color[] m_colors = new Color[0];
		private int[] m_triangles = new int[0];

		public Bounds bounds { get; set; }

		public int vertexCount { get { return m_vertices.Length; } }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set
			{
				m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				ComputeBounds();
			}
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set
			{
				// The indices are stored as given and not checked against the vertex count,
				// whereas Unity refuses triangles that refer to vertices out of range and reports
				// an error.
				m_triangles = value == null ? new int[0] : (int[])value.Clone();
				ComputeBounds();
			}
		}

		public void Clear()
		{
			m_vertices = new Vector3[0];
			m_uv = new Vector2[0];
			m_colors = new Color[0];
			m_triangles = new int[0];
			bounds = new Bounds();
		}

		private void ComputeBounds()
		{
			if (m_vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds box = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; ++i)
			{
				box.Encapsulate(m_vertices[i]);
			}
			bounds = box;
		}
	}

	public class MeshFilter : Component
	{
		// The mesh this filter copied for itself through .mesh; a copy of the filter copies it again.
		private static readonly ConditionalWeakTable<MeshFilter, Mesh> g_ownMeshes = new ConditionalWeakTable<MeshFilter, Mesh>();

		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get
			{
				Mesh own;
				if (sharedMesh == null || (g_ownMeshes.TryGetValue(this, out own) && own == sharedMesh))
				{
					return sharedMesh;
				}
				Mesh source = sharedMesh;
				own = new Mesh();
				own.name = source.name + " Instance";
				own.vertices = source.vertices;
				own.uv = source.uv;
				own.colors = source.colors;
				own.triangles = source.triangles;
				own.bounds = source.bounds;
				sharedMesh = own;
				g_ownMeshes.AddOrUpdate(this, own);
				return own;
			}
			set
			{
				sharedMesh = value;
				if (value != null)
				{
					g_ownMeshes.AddOrUpdate(this, value);
				}
			}
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}
}
