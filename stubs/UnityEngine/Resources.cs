// Stand-in for the Unity engine: Resources (prefabs the host registered; text files under the Resources folders) and TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}
	}

	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".xml", ".json", ".csv", ".htm", ".html", ".yaml", ".fnt" };

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object prefab = Engine.FindPrefab(path);
			if (prefab != null)
			{
				if (type.IsInstanceOfType(prefab))
				{
					return prefab;
				}
				GameObject go = prefab as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type))
				{
					return go.GetComponent(type);
				}
				return null;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			foreach (string root in Engine.ResourceRoots)
			{
				foreach (string ext in s_textExtensions)
				{
					string file = Path.Combine(root, path + ext);
					if (File.Exists(file))
					{
						return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Frees nothing in this stub and only hands back a new operation, unlike Unity, which
		/// unloads the assets that nothing references any longer.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}
	}
}
