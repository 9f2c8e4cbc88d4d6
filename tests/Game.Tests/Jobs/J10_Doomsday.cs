/*
 * Runs the doomsday screen end to end in a built globe scene. A local server supplies the stage
 * data, BuildGlobeView adds the globe, its line renderer and two launch sites, and the test
 * registers a missile template and the front-end screens. With a fixed seed and two cities
 * infected by hand, the doomsday clock is set to run out at once. Simulated time is then stepped
 * in chunks, and the screen, missile positions and city populations are checked after each chunk.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J10_Doomsday : GameTest
{
	// The globe scene's view: the globe with its camera, one location per city, a line per link, two launch sites.
	private static void BuildGlobeView()
	{
		GameObject camera = new GameObject("GlobeCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		Create<GlobeController>("GlobeView", c => { c.gameObject.AddComponent<SphereCollider>(); camera.transform.parent = c.transform; });
		Create<GlobeInfectionLineRenderer>("InfectionLines", r =>
		{
			foreach (string part in new[] { "Infected", "Uninfected", "Dying" })
			{
				GameObject mesh = Child(r.gameObject, part);
				mesh.AddComponent<MeshRenderer>();
				mesh.AddComponent<MeshFilter>();
			}
		});
		GlobeScene.CreateLocations(r =>
		{
			foreach (float longC in new[] { 0.0f, 180.0f })
			{
				// Launch sites stand at latitude 45 on opposite longitudes, 0 and 180, so the
				// angle check below can tell which site a missile left from.
				Globe.Instance().SetOnGlobe(longC, 45.0f, Child(r.gameObject, "Launch" + longC).AddComponent<GlobeDoomsdayMissileLocation>().transform);
			}
		});
	}

	[Fact]
	public void TheDoomsdayScreenFiresAMissileAtEachInfectedCityThenShowsTheStageResults()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		Create<PlayerPreferences>("PlayerPreferences");
		Create<MusicManager>("Music", m => { m.m_intensity1 = new AudioClip { length = 60.0f }; m.m_inGameIntensity3 = new AudioClip { length = 90.0f }; });
		BuildGlobeView();
		GameObject prefab = new GameObject("DoomsdayMissile");
		prefab.active = false;
		GameObject nuke = Child(prefab, "Nuke");
		prefab.AddComponent<DoomsdayMissileMapObject>().m_nuke = nuke;
		Engine.RegisterPrefab("DoomsdayMissile", prefab);
		prefab.active = true;
		FrontEndStateController frontEnd = Create<FrontEndStateController>("FrontEnd");
		foreach (string screen in new[] { "LocationSearchScreen", "MissionScreen", "StageResultsScreen", "StageSelectScreen" })
		{
			Create<FrontEndScreen>(screen, null, frontEnd.transform);
		}
		Create<FrontEndScreen>("DoomsdayScreen", s => s.gameObject.AddComponent<DoomsdayScreen>().m_missilePrefab = prefab, frontEnd.transform);
		GlobeScene.Sync();
		// A fixed seed makes the stage load repeatable, so the count of infected cities below
		// holds.
		UnityEngine.Random.seed = 3;
		data.LoadNewStage(1);
		List<GlobeLocationData> cities = GlobeDataController.Instance().GetLocations();
		cities[2].Infect(0.5f);
		cities[4].Infect(0.5f);
		List<GlobeLocationData> infected = cities.FindAll(c => c.IsInfected());
		List<GlobeLocationData> clean = cities.FindAll(c => !c.IsInfected());
		// Exactly two means stage 1 brought no infection of its own under this seed.
		Assert.Equal(2, infected.Count);

		// time runs out: the screen's own transition launches one missile per infected city, from the nearest site
		TimeData.Instance().SetDoomsdayTime(1.0f / 3600.0f);
		// The clock is in hours, so 1/3600 is one second, and this 1.5 s run passes it.
		Run(1.5f);
		Assert.True(frontEnd.IsAtScreen("DoomsdayScreen"));
		Object[] missiles = Object.FindObjectsOfType(typeof(DoomsdayMissileMapObject));
		Assert.Equal(infected.Count, missiles.Length);
		Vector3 site = GameObject.Find("Launch0").transform.position;
		// Every missile lies within 30 degrees of the site at longitude 0, so none started from
		// the one at 180.
		Assert.All(missiles, m => Assert.True(Vector3.Angle(((Component)m).transform.position, site) < 30.0f));
		Run(4.0f);
		Assert.True(frontEnd.IsAtScreen("DoomsdayScreen"));
		Assert.All(infected, c => Assert.Equal(0.0f, c.GetCurrentPopulation()));
		Assert.All(clean, c => Assert.True(c.GetCurrentPopulation() > 0.0f));

		// all hit and the effects played: no time is left, so the stage results follow, and the missiles go
		Run(3.0f);
		// At 8.5 seconds in, the doomsday screen still holds; by 10.5 the results screen has taken
		// over.
		Assert.True(frontEnd.IsAtScreen("DoomsdayScreen"));
		Run(2.0f);
		Assert.True(frontEnd.IsAtScreen("StageResultsScreen"));
		Assert.Empty(Object.FindObjectsOfType(typeof(DoomsdayMissileMapObject)));
	}
}
