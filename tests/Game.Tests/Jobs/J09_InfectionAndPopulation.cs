using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J09_InfectionAndPopulation : GameTest
{
	[Fact]
	public void AnOutbreakSpreadsAlongTheLinksAndPeopleFlee()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		GlobeScene.Sync();
		UnityEngine.Random.seed = 7;
		data.LoadNewStage(1);
		List<GlobeLocationData> cities = GlobeDataController.Instance().GetLocations();
		OutbreakDataController outbreaks = OutbreakDataController.Instance();
		GlobeLocationData zompod = outbreaks.GetPotentialOutbreakLocation(0);
		float startPopulation = GlobeDataController.Instance().GetGlobalPopulation();

		Assert.True(outbreaks.StartRandomOutbreak(1));
		Assert.True(zompod.IsOutbreakInProgress());
		Assert.Equal(1, outbreaks.GetNumPotentialOutbreakLocations());

		// people flee the outbreak to a neighbour, which fills above its start population
		float mostInANeighbour = 0.0f;
		for (int i = 0; i < 60; ++i)
		{
			Run(0.1f);
			foreach (GlobeLocationData c in cities)
			{
				mostInANeighbour = Mathf.Max(mostInANeighbour, c == zompod ? 0.0f : c.GetCurrentPopulation());
			}
		}
		Assert.True(mostInANeighbour > zompod.GetStartPopulation());
		Assert.True(zompod.GetCurrentPopulation() < zompod.GetStartPopulation());

		// a day later the infection has reached the cities linked to it and killed people
		TimeData.Instance().StartTimeAcceleration();
		Run(5.0f);
		Assert.True(GlobeDataController.Instance().GetNumInfections() >= 3);
		Assert.True(outbreaks.GetTotalNumInfections() >= 2);
		Assert.True(GlobeDataController.Instance().GetGlobalPopulation() < startPopulation);
		// the zom-pod goes on sending nodes out (one that finds nowhere new to go dies)
		RunUntil(() => zompod.GetNumInfectionNodes() + GetActiveInfectionNodes() > 0);
		Assert.True(zompod.GetNumInfectionNodes() + GetActiveInfectionNodes() > 0);

		// no potential outbreak left to start: refused
		for (int i = 0; i < 2 && outbreaks.GetNumPotentialOutbreakLocations() > 0; ++i)
		{
			Assert.True(outbreaks.StartRandomOutbreak(1));
		}
		Assert.False(outbreaks.StartRandomOutbreak(1));
	}

	// A zom-pod's node reaching a fully infected city moves on to the next city, not back to where it came from
	[Fact]
	public void AZomPodNodeMovesOnAndNotBackWhereItCameFrom()
	{
		GlobeScene.Build("http://127.0.0.1:9");
		Run(0.1f);
		List<GlobeLocationData> cities = GlobeDataController.Instance().GetLocations();
		cities[1].Infect(1.0f);
		int startEnd, otherEnd;
		GlobeLocationLinkData link = cities[2].GetBestLinkForSendingInfectionNodeOut(out startEnd, out otherEnd, cities[1]);
		Assert.Same(cities[3], link.GetLocationB());
	}

	[Fact]
	public void TweakedInfectionBucketsSurviveANewProfile()
	{
		// the tweak file written from a controller tuned to 3 minutes an infection
		DynamicInfectionController tuned = Create<DynamicInfectionController>("DynamicInfection", c => c.m_startMinutesPerInfectionBucket = new float[] { 3, 3, 3, 3, 3 });
		tuned.SendMessage("OnResetProfile");
		OutbreakDataController tunedOutbreaks = Create<OutbreakDataController>("Outbreaks", c => { c.m_outbreakParamsNew = new OutbreakParams(); c.m_infectionParams.m_nodeSpeed = 0.7f; c.m_populationParams.EVACUATION_PER_NODE = 0.3f; });
		Assert.True(DataSerialisationTool.Save(Path.Combine(Application.persistentDataPath, "Globe.bin"), info =>
		{
			SaveProfileUtil profile = new SaveProfileUtil(info);
			profile.PushPath("Tweaks");
			profile.PushPath("DynamicInfection");
			tuned.SendMessage("OnSaveTweaks", profile);
			profile.PopPath();
			profile.PushPath("Outbreaks");
			tunedOutbreaks.SendMessage("OnSaveTweaks", profile);
			return true;
		}));
		Object.DestroyImmediate(tuned.gameObject);
		Object.DestroyImmediate(tunedOutbreaks.gameObject);

		// the game loads it onto its own controller, then starts a new profile
		OnlineTweakedGameObject tweaks = Create<OnlineTweakedGameObject>("Tweaks", t => t.m_fileName = "Globe.bin");
		DynamicInfectionController game = Create<DynamicInfectionController>("DynamicInfection", null, tweaks.transform);
		OutbreakDataController outbreaks = Create<OutbreakDataController>("Outbreaks", c => c.m_outbreakParamsNew = new OutbreakParams(), tweaks.transform);
		Assert.True(tweaks.LoadLocal());
		Assert.Equal(0.7f, outbreaks.m_infectionParams.m_nodeSpeed);
		Assert.Equal(0.3f, outbreaks.m_populationParams.EVACUATION_PER_NODE);
		game.SendMessage("OnResetProfile");
		Assert.Equal(180.0f, game.GetTargetTimeForInfection(1.0f));
	}

	static int GetActiveInfectionNodes()
	{
		int active = 0;
		for (int i = 0; i < InfectionNodeDataController.Instance().GetMaxNumNodes(); ++i)
		{
			active += InfectionNodeDataController.Instance().GetNode(i).gameObject.active ? 1 : 0;
		}
		return active;
	}
}
