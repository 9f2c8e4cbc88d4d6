// Stand-in for the Unity engine: PlayerPrefs (kept in a file under persistentDataPath, written on Save and at quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath
		{
			get { return Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.txt"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = ReadFile();
				}
				return s_values;
			}
		}

		internal static void Reload()
		{
			s_values = null;
		}

		/// <summary>
		/// Prefs live in a text file with one tab-separated line per key: a type letter (i, f or
		/// s), the key as Base64 UTF-8, and the value. Unity keeps them in the platform's own
		/// store, such as the Windows registry.
		/// </summary>
		static Dictionary<string, object> ReadFile()
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(FilePath))
			{
				return values;
			}
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
				{
					continue;
				}
				string key = Decode(parts[1]);
				switch (parts[0])
				{
					case "i":
						values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
						break;
					case "f":
						values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
						break;
					case "s":
						values[key] = Decode(parts[2]);
						break;
				}
			}
			return values;
		}

		static string Encode(string s)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
		}

		static string Decode(string s)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(s));
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				if (kv.Value is int)
				{
					sb.Append("i\t").Append(Encode(kv.Key)).Append('\t').Append(((int)kv.Value).ToString(CultureInfo.InvariantCulture)).Append('\n');
				}
				else if (kv.Value is float)
				{
					sb.Append("f\t").Append(Encode(kv.Key)).Append('\t').Append(((float)kv.Value).ToString("R", CultureInfo.InvariantCulture)).Append('\n');
				}
				else
				{
					sb.Append("s\t").Append(Encode(kv.Key)).Append('\t').Append(Encode((string)kv.Value)).Append('\n');
				}
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0.0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}
	}
}
