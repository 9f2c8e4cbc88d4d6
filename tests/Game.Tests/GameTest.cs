// Test helpers: a fresh engine and save folder for each test, and scene objects built as a scene load builds them.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests;

// xunit's asserts under the name the tests use (the game has an Assert class of its own).
public class Assert : Xunit.Assert
{
}

/// <summary>
/// Engine and the statics set here are shared by every test, so the assembly attribute above runs
/// tests one at a time.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each test gets its own folder under the temp path, named by a new Guid. Prefs and saves
	/// written by one test are never read by another.
	/// </summary>
	protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	static GameTest()
	{
		// A static constructor runs once, before the first test of any subclass is made.
		Program.AddResourceRoots();
	}

	protected GameTest()
	{
		Engine.Reset();
		Engine.LogToConsole = false;
		Engine.PersistentDataPath = m_dataPath;
		UnityEngine.Random.seed = 1;	// the same sequence for each test, whatever ran before it
		// a fresh game has made no zombie spot yet: the static time an earlier test left would hold sight back
		typeof(EnemySight).GetField("g_newSpottedTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1000.0f);
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		// A test that saved nothing has no folder. DirectoryNotFoundException is an IOException,
		// so that case is ignored too.
		try { Directory.Delete(m_dataPath, true); } catch (IOException) { }
	}

	// A component whose inspector fields are set before it wakes, as in a loaded scene.
	public static T Create<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		// Kept inactive so the component does not wake before setup has set its fields. Activating
		// below wakes it.
		go.active = false;
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		T component = go.AddComponent<T>();
		if (setup != null)
		{
			setup(component);
		}
		go.active = true;
		return component;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	// Steps the engine for the given game time.
	public static void Run(float seconds, float frame = 1.0f / 30.0f)
	{
		// Steps while the summed time is below seconds, so the last step may go past it.
		// Run(0.05f) takes two steps of 1/30 s, and Run(0) takes none.
		for (float t = 0.0f; t < seconds; t += frame)
		{
			Engine.Step(frame);
		}
	}

	// Steps the engine with real time passing too (answers from the server stand-in), until done or the seconds are up.
	public static void RunUntil(Func<bool> done, float seconds = 10.0f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		// Gives up quietly when the time is out, so the caller must check done itself. The sleep
		// lets background work, such as a Request, finish in real time.
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Step(1.0f / 30.0f);
			System.Threading.Thread.Sleep(5);
		}
	}
}
