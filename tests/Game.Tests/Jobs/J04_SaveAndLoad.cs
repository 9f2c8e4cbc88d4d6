/*
 * Checks that profile data written by ProfileManager survives an Engine.Reset and comes back
 * through Load, and how damaged saves are read. CreateDataScene rebuilds the same scene after
 * every reset, so anything that reappears must come from PlayerPrefs or from files under
 * m_dataPath. The first test covers both a clean round trip and a damaged PlayerPrefs entry. The
 * second covers a version 0 profile file, which can fall back to its .bak copy or be reset. The
 * reflection helpers at the end reach a private save method and a private counter.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J04_SaveAndLoad : GameTest
{
	// The data scene's save-related objects: ExtractionData and ProfileManager on the root, the data classes on persistent children.
	private static ProfileManager CreateDataScene()
	{
		// Pinning the private static file names makes the first profile's file Profile1.sav, which
		// the version 0 test then looks for under m_dataPath.
		typeof(ProfileManager).GetField("m_profileFilenames", BindingFlags.NonPublic | BindingFlags.Static)
			.SetValue(null, new[] { "Profile1.sav", "Profile2.sav", "Profile3.sav" });
		Create<R2Settings>("R2Settings");
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker");
		GameObject root = new GameObject("ExtractionData");
		// The root stays inactive until every component and data child is attached, so activating
		// it starts them all together.
		root.active = false;
		root.AddComponent<ExtractionData>();
		ProfileManager manager = root.AddComponent<ProfileManager>();
		root.AddComponent<LeaderboardData>();
		root.AddComponent<EquipmentDatabase>();
		root.AddComponent<HelicopterDataController>();
		foreach (Type type in new[] { typeof(PlayerData15), typeof(PettyData), typeof(StatsData), typeof(GameStateDataController), typeof(TimeData) })
		{
			GameObject data = Child(root, type.Name);
			data.AddComponent<PersistantGameObject>();
			data.AddComponent(type);
		}
		root.active = true;
		// Lets the components' startup run before the manager is handed back.
		Run(0.1f);
		return manager;
	}

	[Fact]
	public void SavedValuesComeBackInAFreshRun()
	{
		ProfileManager manager = CreateDataScene();
		manager.CreateProfile(0, "Hunter");
		// Reset after CreateProfile gives a known zero baseline, so the awarded values below are
		// the only ones saved.
		manager.Reset();
		PlayerData15.Instance().AwardCredits(250);
		PlayerData15.Instance().AwardZomberries(7, "test");
		PettyData.Instance().m_tipNumber = 3;
		PettyData.Instance().m_shownMeleeHint = true;
		StatsData.Instance().OnEnemyKilled();
		manager.Save(false);

		// The reset drops the whole scene, so only what Save(false) wrote can bring the values
		// back.
		Engine.Reset();
		manager = CreateDataScene();
		manager.Reset();
		// Credits are 0 before Load, which proves the 250 seen afterwards comes from the save.
		Assert.Equal(0, PlayerData15.Instance().GetNumCredits());
		Assert.True(manager.ProfileExists(0));
		Assert.True(manager.Load(0));

		Assert.Equal("Hunter", manager.GetPlayerName());
		Assert.Equal(250, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(7, PlayerData15.Instance().GetNumZomberries());
		Assert.Equal(3, PettyData.Instance().m_tipNumber);
		Assert.True(PettyData.Instance().m_shownMeleeHint);
		Assert.Equal(1, StatsDataEnemiesKilled());
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));

		// A damaged entry stops the reading there: what came before it is kept, the rest stays as reset.
		PlayerPrefs.SetString("PettyData", "not a save");
		PlayerPrefs.Save();
		Engine.Reset();
		manager = CreateDataScene();
		manager.Reset();
		// Load still reports success even though one entry can't be read.
		Assert.True(manager.Load(0));
		Assert.Equal(250, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(0, PettyData.Instance().m_tipNumber);
		Assert.Equal(0, StatsDataEnemiesKilled());
	}

	// An old (version 0) profile file: a damaged file falls back to its backup, and without one the profile is reset.
	[Fact]
	public void DamagedVersion0ProfileFallsBackToItsBackupOrIsReset()
	{
		ProfileManager manager = CreateDataScene();
		manager.CreateProfile(0, "Hunter");
		manager.Reset();
		PlayerData15.Instance().AwardCredits(100);
		// Saving twice leaves a .bak copy: the first save holds 100 credits and the second 150, so
		// loading from the backup after the main file is damaged gives 100.
		SaveVersion0(manager);
		PlayerData15.Instance().AwardCredits(50);
		SaveVersion0(manager);
		string file = Path.Combine(m_dataPath, "Profile1.sav");
		Assert.True(File.Exists(file.Replace(".sav", ".bak")));
		File.WriteAllText(file, "damaged");

		Engine.Reset();
		manager = CreateDataScene();
		manager.Reset();
		Assert.True(manager.Load(0));
		Assert.Equal(100, PlayerData15.Instance().GetNumCredits());
		// Loading the version 0 file leaves SaveGameVersion set to 1 in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("SaveGameVersion"));

		// PlayerPrefs and the backup are wiped, so only the damaged main file is left to read.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		File.Delete(file.Replace(".sav", ".bak"));
		Engine.Reset();
		manager = CreateDataScene();
		// These 30 credits are gone after Load (0 credits, 5 research points), which shows the
		// profile was reset rather than left as it was.
		PlayerData15.Instance().AwardCredits(30);
		Assert.True(manager.Load(0));
		Assert.Equal(0, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(5, PlayerData15.Instance().GetNumResearchPoints());
	}

	private static void SaveVersion0(ProfileManager manager)
	{
		typeof(ProfileManager).GetMethod("SaveVersion0", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
	}

	private static int StatsDataEnemiesKilled()
	{
		return (int)typeof(StatsData).GetField("m_enemiesKilled", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StatsData.Instance());
	}
}
