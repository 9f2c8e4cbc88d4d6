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
}
