using UnityEngine;
using Xunit;

namespace GameTests;

public class J14_SideMissions : GameTest
{
	// ExtractionData15's globe objects: a city, a side-mission site near it and one far away, one mission spec
	// and the side mission creator with a first mission due a minute into the stage.
	private static SideMissionCreator CreateWorld()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<CalbemexPot>("CalbemexPot", null, data.transform);
		Create<ResearchPot>("ResearchPot", null, data.transform);
		new GameObject("Globe").AddComponent<Globe>();
		GameObject globeData = Child(data, "GlobeData");
		GlobeDataController globes = globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<OutbreakDataController>();
		Create<GlobeSideMissionDataController>("SideMissions", c => Child(c.gameObject, "Rescue01").AddComponent<GlobeSideMissionData>().m_expireHours = 0.5f, data.transform);
		SideMissionCreator creator = Create<SideMissionCreator>("SideMissionCreator", c => c.m_startSideMissionTimeline = new float[] { 1 }, data.transform);

		string[] names = { "City", "NearSite", "FarSite" };
		float[] longs = { 0, 5, 90 };
		for (int i = 0; i < names.Length; i++)
		{
			GlobeLocationData location = globes.FindOrCreateGlobeLocationData(i, names[i], eLocale.CITY, Globe.Instance().GetCoordsQuat(longs[i], 0), Globe.Instance().GetLocalPosition(longs[i], 0));
			location.SetLocationType(i == 0 ? GlobeLocationData.eLocationType.CITY : GlobeLocationData.eLocationType.SIDE_MISSION);
		}
		Run(0.1f);
		creator.SendMessage("OnStartScenario");
		return creator;
	}

	[Fact]
	public void AMissionAppearsNearTheInfectionAndExpiresWhenNoHelicopterGoes()
	{
		SideMissionCreator creator = CreateWorld();
		GlobeSideMissionDataController missions = GlobeSideMissionDataController.Instance();
		GlobeDataController globes = GlobeDataController.Instance();

		// nothing infected and no epicentre: no place for a mission yet, tried again later
		creator.SendMessage("OnApplyTimeLapse", 61.0f);
		Assert.Equal(0, missions.GetNumActiveMissions());
		Assert.Contains("Warning: Failed to find side mission location", Engine.Log);

		globes.GetLocationData(0).Infect(0.5f);
		creator.SendMessage("OnApplyTimeLapse", 121.0f);
		Assert.Equal(1, missions.GetNumActiveMissions());
		Assert.True(globes.GetLocationData(1).IsSideMissionActive());
		Assert.False(globes.GetLocationData(2).IsSideMissionActive());
		GlobeSideMissionData spec = missions.GetActiveMission(0);
		Assert.Equal(1, spec.GetLocationID());
		Assert.Equal(30 * 60.0f, spec.GetRemainingTime());

		// a helicopter on its way keeps it open after its time runs out; otherwise it is cancelled
		globes.GetLocationData(1).OnHelicopterOnRoute(0);
		missions.SendMessage("OnApplyTimeLapse", 31 * 60.0f);
		Assert.True(globes.GetLocationData(1).IsSideMissionActive());
		globes.GetLocationData(1).OnHelicopterCancelled(0);
		missions.SendMessage("OnApplyTimeLapse", 1.0f);
		Assert.False(globes.GetLocationData(1).IsSideMissionActive());
		Assert.Equal(0, missions.GetNumActiveMissions());
		Assert.True(spec.IsMissionAvailable());
	}
}
