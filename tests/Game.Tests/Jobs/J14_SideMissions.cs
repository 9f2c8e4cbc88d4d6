using UnityEngine;
using Xunit;

namespace GameTests;

public class J14_SideMissions : GameTest
{
	// ExtractionData15's globe objects: a city, a side-mission site near it and one far away, two mission specs
	// and the side mission creator with a first mission due a minute into the stage.
	private static SideMissionCreator CreateWorld()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		// Each controller hangs under ExtractionData, and AddProtectionAndDialogs finds that
		// object again by this name, so it must be built first and keep it.
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<CalbemexPot>("CalbemexPot", null, data.transform);
		Create<ResearchPot>("ResearchPot", null, data.transform);
		new GameObject("Globe").AddComponent<Globe>();
		GameObject globeData = Child(data, "GlobeData");
		GlobeDataController globes = globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<OutbreakDataController>();
		Create<GlobeSideMissionDataController>("SideMissions", c =>
		{
			// Half an hour before expiry: the first test expects 0.5 * 60 * 60 = 1800 seconds left
			// on a fresh mission.
			Child(c.gameObject, "Rescue01").AddComponent<GlobeSideMissionData>().m_expireHours = 0.5f;
			Child(c.gameObject, "Rescue02").AddComponent<GlobeSideMissionData>().m_expireHours = 0.5f;
		}, data.transform);
		SideMissionCreator creator = Create<SideMissionCreator>("SideMissionCreator", c => c.m_startSideMissionTimeline = new float[] { 1 }, data.transform);

		string[] names = { "City", "NearSite", "FarSite" };
		// NearSite lies 5 degrees of longitude from the city and FarSite 90. With the creator's
		// own reach only NearSite is picked, and the second test widens the angle to 180 so both
		// are in reach.
		float[] longs = { 0, 5, 90 };
		for (int i = 0; i < names.Length; i++)
		{
			// The loop index is the location id: 0 is the city, 1 NearSite, 2 FarSite.
			// GetLocationData in the tests relies on these ids.
			GlobeLocationData location = globes.FindOrCreateGlobeLocationData(i, names[i], eLocale.CITY, Globe.Instance().GetCoordsQuat(longs[i], 0), Globe.Instance().GetLocalPosition(longs[i], 0));
			location.SetLocationType(i == 0 ? GlobeLocationData.eLocationType.CITY : GlobeLocationData.eLocationType.SIDE_MISSION);
		}
		// A frame runs first so the new components are set up before the scenario start reaches
		// the creator.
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
		// A further lapse brings the retry, which now finds NearSite beside the infected city.
		creator.SendMessage("OnApplyTimeLapse", 121.0f);
		Assert.Equal(1, missions.GetNumActiveMissions());
		Assert.True(globes.GetLocationData(1).IsSideMissionActive());
		Assert.False(globes.GetLocationData(2).IsSideMissionActive());
		GlobeSideMissionData spec = missions.GetActiveMission(0);
		Assert.Equal(1, spec.GetLocationID());
		// The spec's 0.5 hours, counted in seconds.
		Assert.Equal(30 * 60.0f, spec.GetRemainingTime());

		// a helicopter on its way keeps it open after its time runs out; otherwise it is cancelled
		globes.GetLocationData(1).OnHelicopterOnRoute(0);
		// 31 minutes, one past the 30-minute expiry.
		missions.SendMessage("OnApplyTimeLapse", 31 * 60.0f);
		Assert.True(globes.GetLocationData(1).IsSideMissionActive());
		globes.GetLocationData(1).OnHelicopterCancelled(0);
		// Once no helicopter is on its way, one more second is enough for the expired mission to
		// be cancelled.
		missions.SendMessage("OnApplyTimeLapse", 1.0f);
		Assert.False(globes.GetLocationData(1).IsSideMissionActive());
		Assert.Equal(0, missions.GetNumActiveMissions());
		// The cancelled spec is free again for a later mission.
		Assert.True(spec.IsMissionAvailable());
	}

	[Fact]
	public void AfterTheTimelineNoMoreMissionsComeThanTheTarget()
	{
		SideMissionCreator creator = CreateWorld();
		// a target of one mission open at a time, and both sites in reach of the infected city
		creator.m_targetNumSideMissions = 1;
		creator.m_maxMissionAngle = 180.0f;
		TimeData.Instance().SetDoomsdayTime(10.0f);
		GlobeSideMissionDataController missions = GlobeSideMissionDataController.Instance();
		GlobeDataController.Instance().GetLocationData(0).Infect(0.5f);

		// the timeline's mission comes; while it is open, the next gap (5 to 20 minutes) brings no second one
		creator.SendMessage("OnApplyTimeLapse", 61.0f);
		Assert.Equal(1, missions.GetNumActiveMissions());
		// 21 minutes is past the longest 20-minute gap yet short of the 30-minute expiry. The
		// first mission is still open, so the target alone holds back a second.
		creator.SendMessage("OnApplyTimeLapse", 21 * 60.0f);
		Assert.Equal(1, missions.GetNumActiveMissions());
	}

	// The protection side of ExtractionData15: one protection spec paying 3 credits, the player's purse, a stage
	// ten hours from doomsday, the front end and its dialogs.
	private static GlobeProtectionMissionDataController AddProtectionAndDialogs()
	{
		// CreateWorld must have run first: the ExtractionData object is found by name.
		Transform data = GameObject.Find("ExtractionData").transform;
		Create<PlayerData15>("PlayerData", null, data).SendMessage("OnResetProfile");
		Create<WarPointParams>("WarPointParams", null, data);
		Create<AnalyticsTracker>("AnalyticsTracker", null, data);
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		// The one spec pays 3 credits, which the payout test checks.
		GlobeProtectionMissionDataController protection = Create<GlobeProtectionMissionDataController>("Protection", c => Child(c.gameObject, "Protect01").AddComponent<GlobeProtectionMissionData>().m_numCredits = 3, data);
		TimeData.Instance().SetDoomsdayTime(10.0f);
		new GameObject("FrontEnd").AddComponent<FrontEndStateController>();
		FrontEndScene.CreateDialogManager();
		Run(0.1f);
		return protection;
	}

	[Fact]
	public void AProtectedCityPaysOutWhileCleanAndSignsUpAgain()
	{
		CreateWorld();
		GlobeProtectionMissionDataController protection = AddProtectionAndDialogs();
		GlobeLocationData city = GlobeDataController.Instance().GetLocationData(0);
		GlobeLocationData site = GlobeDataController.Instance().GetLocationData(2);

		Assert.True(protection.CreateSignup(city));
		Assert.True(city.IsProtectionMission());
		// signed up already, and the only spec in use: no second sign-up
		Assert.False(protection.CreateSignup(city));
		Assert.False(protection.CreateSignup(site));
		Assert.Equal(1, protection.GetNumActiveMissions());

		// the payday clock runs only while the city is clean
		GameObject outbreaks = OutbreakDataController.Instance().gameObject;
		// Up to 40 one-minute lapses. The bound makes a payday that never comes fail the assert
		// below instead of looping forever.
		for (int i = 0; i < 40 && !city.IsPaydayReady(); i++)
		{
			outbreaks.SendMessage("OnApplyTimeLapse", 60.0f);
		}
		Assert.True(city.IsPaydayReady());

		int credits = PlayerData15.Instance().GetNumCredits();
		int points = PlayerData15.Instance().GetPoints();
		bool continued = false;
		DialogManager.Instance().ShowProtectionMissionSuccess(city, () => continued = true);
		Assert.Equal(credits + 3, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(points + 5000, PlayerData15.Instance().GetPoints());
		Assert.Equal("City", GameObject.Find("DialogManager/ProtectSuccess/LocationLabel").GetComponent<UILabel>().text);
		Assert.False(city.IsPaydayReady());
		Assert.True(city.IsProtectionMission());
		GameObject success = GameObject.Find("DialogManager/ProtectSuccess");
		success.SendMessage("OnContinueClicked");
		Assert.True(continued);
		Assert.False(success.active);

		city.Infect(0.5f);
		float left = city.GetProtectionMissionTime();
		outbreaks.SendMessage("OnApplyTimeLapse", 60.0f);
		Assert.Equal(left, city.GetProtectionMissionTime());
	}

	[Fact]
	public void TheSideMissionBriefAcceptsCancelsOrOnlyShows()
	{
		SideMissionCreator creator = CreateWorld();
		AddProtectionAndDialogs();
		GlobeLocationData city = GlobeDataController.Instance().GetLocationData(0);
		GlobeLocationData site = GlobeDataController.Instance().GetLocationData(1);
		city.Infect(0.5f);
		creator.SendMessage("OnApplyTimeLapse", 61.0f);
		Assert.True(site.IsSideMissionActive());

		Transform brief = GameObject.Find("DialogManager").transform.Find("SideMissionBrief");
		bool? answer = null;
		DialogManager.Instance().ShowSideMissionBrief(site, a => answer = a);
		// The label shows the location's name in capitals.
		Assert.Equal("NEARSITE", brief.Find("LocationLabel").GetComponent<UILabel>().text);
		Assert.True(brief.Find("CanAcceptState").gameObject.active);
		Assert.False(brief.Find("ViewOnlyState").gameObject.active);
		brief.SendMessage("OnAcceptClicked");
		Assert.True(answer);
		Assert.False(brief.gameObject.active);

		DialogManager.Instance().ShowSideMissionBrief(site, a => answer = a);
		brief.SendMessage("OnCancelClicked");
		Assert.False(answer);

		// brief only, from the narrative: no accept buttons
		DialogManager.Instance().ShowSideMissionBrief(site);
		Assert.False(brief.Find("CanAcceptState").gameObject.active);
		Assert.True(brief.Find("ViewOnlyState").gameObject.active);

		// out of time with no helicopter on its way: it can no longer be accepted
		DialogManager.Instance().ShowSideMissionBrief(site, a => answer = a);
		// 31 minutes runs the mission past its 30. The frame after it lets the open brief change
		// its state.
		GlobeSideMissionDataController.Instance().GetActiveMission(0).ApplyTimeLapse(31 * 60.0f);
		Run(0.1f);
		Assert.False(brief.Find("CanAcceptState").gameObject.active);
		Assert.True(brief.Find("ViewOnlyState").gameObject.active);
	}
}
