using UnityEngine;
using Xunit;

namespace GameTests;

public class J10_Doomsday : GameTest
{
	[Fact]
	public void DoomsdayTimeRunsOutAndMissilesNukeInfectedCities()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		FrontEndStateController frontEnd = Create<FrontEndStateController>("FrontEnd");
		foreach (string screen in new[] { "LocationSearchScreen", "MissionScreen", "DoomsdayScreen" })
		{
			Create<FrontEndScreen>(screen, null, frontEnd.transform);
		}
		GlobeScene.Sync();
		Assert.True(frontEnd.IsAtScreen("LocationSearchScreen"));
		UnityEngine.Random.seed = 3;
		data.LoadNewStage(1);
		GlobeLocationData city = GlobeDataController.Instance().GetLocations()[2];
		city.Infect(0.5f);

		// time runs out: not yet a second before, then the doomsday signal takes the front end to its screen
		TimeData.Instance().SetDoomsdayTime(2.0f / 3600.0f);
		Run(1.0f);
		Assert.False(frontEnd.IsAtScreen("DoomsdayScreen"));
		Run(1.5f);
		Assert.True(frontEnd.IsAtScreen("DoomsdayScreen"));
		Assert.True(TimeData.Instance().GetTimeRemaining() < 0.0f);

		// a missile from a launch site flies to the infected city and nukes it
		GameObject nuke = new GameObject("Nuke");
		DoomsdayMissileMapObject missile = Create<DoomsdayMissileMapObject>("Missile", m => { m.m_nuke = nuke; nuke.transform.parent = m.transform; });
		missile.Init(Globe.Instance().GetPosition(GlobeDataController.Instance().GetLocations()[0].GetCoords()), city);
		Run(2.0f);
		Assert.False(missile.IsFinished());
		Run(5.0f);
		Assert.True(missile.IsFinished());
		Assert.False(city.IsSaved());
		Assert.Equal(0.0f, city.GetCurrentPopulation());
		Assert.Equal(0.0f, city.GetInfectionLevel());
	}

	// DoomsdayScreen's own transition: the globe view with its launch sites fires at every infected city, then the stage results follow.
	[Fact]
	public void DoomsdayScreenNukesInfectedCitiesThenShowsTheStageResults()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		Create<PlayerPreferences>("PlayerPreferences");
		AudioClip doomsday = new AudioClip { name = "Doomsday", length = 60.0f };
		MusicManager music = Create<MusicManager>("MusicManager", m => m.m_inGameIntensity3 = doomsday);
		Create<GlobeController>("GlobeController", c =>
		{
			c.gameObject.AddComponent<SphereCollider>();
			GameObject camera = Child(c.gameObject, "GlobeCamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<GlobeCamera>();
			GameObject locations = Child(c.gameObject, "Locations");
			locations.AddComponent<GlobeLocationRenderer>();
			foreach (int i in new[] { 0, 4 })
			{
				Globe.Instance().SetOnGlobe(GlobeDataController.Instance().GetLocations()[i].GetCoords(), Child(locations, "Launch" + i).AddComponent<GlobeDoomsdayMissileLocation>().transform);
			}
		});
		GameObject missile = new GameObject("DoomsdayMissile");
		missile.AddComponent<DoomsdayMissileMapObject>().m_nuke = Child(missile, "Nuke");
		Engine.RegisterPrefab("DoomsdayMissile", missile);
		FrontEndStateController frontEnd = Create<FrontEndStateController>("FrontEnd");
		foreach (string screen in new[] { "LocationSearchScreen", "DoomsdayScreen", "StageResultsScreen", "StageSelectScreen" })
		{
			Create<FrontEndScreen>(screen, null, frontEnd.transform);
		}
		DoomsdayScreen doomsdayScreen = GameObject.Find("DoomsdayScreen").AddComponent<DoomsdayScreen>();
		doomsdayScreen.m_missilePrefab = missile;
		GlobeScene.Sync();
		UnityEngine.Random.seed = 3;
		data.LoadNewStage(1);
		GlobeLocationData berlin = GlobeDataController.Instance().GetLocations()[2];
		GlobeLocationData rome = GlobeDataController.Instance().GetLocations()[4];
		berlin.Infect(0.5f);
		rome.Infect(0.5f);
		int infected = GlobeDataController.Instance().GetLocations().FindAll(l => l.IsInfected()).Count;

		// time runs out: the screen plays the doomsday music and sends one missile per infected city
		TimeData.Instance().SetDoomsdayTime(1.0f / 3600.0f);
		Run(2.0f);
		Assert.True(frontEnd.IsAtScreen("DoomsdayScreen"));
		Assert.Contains(music.GetComponents<AudioSource>(), a => a.clip == doomsday && a.isPlaying);
		Assert.Equal(infected, Object.FindObjectsOfType(typeof(DoomsdayMissileMapObject)).Length - 1);
		Assert.False(frontEnd.IsAtScreen("StageResultsScreen"));

		// when the missiles have landed the cities are gone and, with no time left, the stage results follow
		Run(12.0f);
		Assert.Equal(0.0f, berlin.GetCurrentPopulation());
		Assert.Equal(0.0f, rome.GetCurrentPopulation());
		Assert.True(frontEnd.IsAtScreen("StageResultsScreen"));
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));
	}
}
