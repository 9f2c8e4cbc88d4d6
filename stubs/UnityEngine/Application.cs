// Stand-in for the Unity engine: Application (levels, quit, paths, platform; the anti-piracy check answers not genuine).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public static class Application
	{
		static string s_loadedLevelName = "";
		static int s_loadedLevel;

		public static int targetFrameRate = -1;

		public static RuntimePlatform platform
		{
			// Fixed at Android here, unlike Unity, which reports the platform actually running.
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			// Always false here; Unity answers true inside the editor.
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool genuineCheckAvailable
		{
			get { return true; }
		}

		// The stand-in is not a genuine build: the game's anti-piracy check stays in force.
		public static bool genuine
		{
			get { return false; }
		}

		public static string unityVersion
		{
			get { return "4.1.2f1"; }
		}

		public static string dataPath
		{
			// Built on the persistent path here; in Unity it is the player's own data folder.
			get { return Path.Combine(Engine.PersistentDataPath, "Data"); }
		}

		public static string persistentDataPath
		{
			get { return Engine.PersistentDataPath; }
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		public static int loadedLevel
		{
			get { return s_loadedLevel; }
		}

		public static bool isLoadingLevel
		{
			get { return Engine.IsLoadingLevel; }
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestLevel(name, false);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.RequestLevel(levelName, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.RequestLevel(name, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.RequestLevel(levelName, true);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Engine.OpenedURLs.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		internal static void SetLoadedLevel(string name, int index)
		{
			s_loadedLevelName = name;
			s_loadedLevel = index;
		}

		internal static void Reset()
		{
			s_loadedLevelName = "";
			s_loadedLevel = 0;
			targetFrameRate = -1;
		}
	}
}
