// The start: does the host's part for the boot scene (BootFrontend with its logos, spinner and black panel,
// and FlowController), then steps the engine stand-in until the game quits or waits on a scene that only
// the real engine could load. Debug.Log goes to the console; each level the game asks for is printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		Engine.PersistentDataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "zombie-outbreak-boot");
		Console.WriteLine("persistentDataPath: " + Application.persistentDataPath);
		AddResourceRoots();
		BootFrontend boot = CreateBootScene();

		const float frame = 1.0f / 30.0f;
		int levelsSeen = 0;
		Stopwatch sinceLastLevel = Stopwatch.StartNew();
		Stopwatch total = Stopwatch.StartNew();
		while (!Engine.QuitRequested && total.Elapsed.TotalSeconds < 30.0)
		{
			Engine.Step(frame);
			for (; levelsSeen < Engine.LevelsRequested.Count; ++levelsSeen)
			{
				Console.WriteLine("level asked for: " + Engine.LevelsRequested[levelsSeen]);
				sinceLastLevel.Restart();
			}
			if (levelsSeen > 0 && sinceLastLevel.Elapsed.TotalSeconds > 4.0)
			{
				break;
			}
			System.Threading.Thread.Sleep((int)(frame * 1000));
		}
		Console.WriteLine(Engine.QuitRequested ? "the game quit" : "the game waits on a scene that only the real engine could load");
		foreach (GameObject logo in new[] { boot.m_prinetiaLogo, boot.m_sylaVoLogo, boot.m_LoadingScreenLogo, boot.m_LoadingScreenSpinner, boot.m_blackPanel })
		{
			Console.WriteLine("boot scene: " + logo.name + (logo.active ? " shown" : " hidden"));
		}
		return 0;
	}

	// The Resources folders of src/, where Resources.Load finds the game's text assets.
	public static void AddResourceRoots()
	{
		string src = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(ProgramFile())), "src");
		Engine.ResourceRoots.AddRange(Directory.GetDirectories(src, "Resources", SearchOption.AllDirectories));
	}

	static string ProgramFile([CallerFilePath] string path = "")
	{
		return path;
	}

	// The boot scene's objects, with their inspector fields set before they wake, as a scene load does.
	public static BootFrontend CreateBootScene()
	{
		Engine.LoadedLevelName = "Boot";
		new GameObject("FlowController").AddComponent<FlowController>();

		GameObject root = new GameObject("BootFrontend");
		root.active = false;
		BootFrontend boot = root.AddComponent<BootFrontend>();
		boot.m_prinetiaLogo = Child(root, "PrinetiaLogo");
		boot.m_sylaVoLogo = Child(root, "SylaVoLogo");
		boot.m_LoadingScreenLogo = Child(root, "LoadingScreenLogo");
		boot.m_LoadingScreenSpinner = Child(root, "LoadingScreenSpinner");
		Child(boot.m_LoadingScreenSpinner, "LoadingText").AddComponent<UILabel>();
		boot.m_blackPanel = Child(root, "BlackPanel");
		root.active = true;
		return boot;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
