// Stand-in for NGUI (Tasharen UI kit): Localization holds the texts of the current language ("KEY = text" lines of the TextAsset named after it); Get gives the key back when it has no text for it.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	public string currentLanguage
	{
		get
		{
			if (mLanguage == null)
			{
				currentLanguage = PlayerPrefs.GetString("Language", "English");
			}
			return mLanguage;
		}
		set
		{
			if (mLanguage == value)
			{
				return;
			}
			mLanguage = value;
			mDictionary.Clear();
			if (!string.IsNullOrEmpty(value))
			{
				TextAsset asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
				if (asset != null)
				{
					Load(asset.text);
				}
				PlayerPrefs.SetString("Language", value);
			}
			foreach (Object o in Object.FindObjectsOfType(typeof(Transform)))
			{
				Transform t = (Transform)o;
				if (t.parent == null)
				{
					t.gameObject.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (mInstance != this)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	void Load(string text)
	{
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			int eq = line.IndexOf('=');
			if (line.Length == 0 || line.StartsWith("//") || eq <= 0)
			{
				continue;
			}
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	public string Get(string key)
	{
		string val;
		if (currentLanguage != null && key != null && mDictionary.TryGetValue(key, out val))
		{
			return val;
		}
		return key;
	}
}

public class UILocalize : MonoBehaviour
{
	// The text's key; when empty, the label's own text is taken as the key.
	public string key;

	void Start()
	{
		Localize();
	}

	void OnLocalize(Localization loc)
	{
		Localize();
	}

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		if (string.IsNullOrEmpty(key))
		{
			key = label.text;
		}
		if (!string.IsNullOrEmpty(key))
		{
			label.text = Localization.instance.Get(key);
		}
	}
}
