/*
 * Builds the globe game's data scene for the stage, time and infection tests, then checks the
 * stage lifecycle on it. Build puts each data controller on its own child of the ExtractionData
 * root, configures it while inactive, then activates it. It also registers a Stage1 prefab, adds
 * five cities in a chain of links and a second ExtractionData named TweakFiles. The optional setup
 * callback is kept in a static field, so Add applies it to every controller of that build. The J07
 * tests drive LoadNewStage, StageComplete and QuitStage and read back credits, time, outbreaks and
 * unlocked stages.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests;

// The globe game's data scene (ExtractionData15 with its tweak scene) built as the scenes hold it; shared by J07-J10.
internal static class GlobeScene
{
	/// <summary>
	/// Five cities give location IDs 0 to 4 and links 0 to 3.
	/// </summary>
	public static readonly string[] Cities = { "London", "Paris", "Berlin", "Madrid", "Rome" };

	// ExtractionData with its data controllers; cities linked in a chain; a stage prefab with GlobalOutbreakState.
	public static ExtractionData Build(string serverUrl, System.Action<Component> setup = null, System.Action<GameObject> addToStage = null)
	{
		// Kept static so Add can pass every component it creates to the caller's setup; it stays
		// set until the next Build.
		s_setup = setup;
		new GameObject("Globe").AddComponent<Globe>();
		ExtractionData data = new GameObject("ExtractionData").AddComponent<ExtractionData>();
		GameObject root = data.gameObject;
		Add<PlayerLocationData>(root, "PlayerLocationData");
		Add<PlayerData15>(root, "PlayerData");
		Add<TimeData>(root, "TimeData");
		Add<FETimeManager>(root, "FETimeManager");
		Add<R2Settings>(root, "R2Settings", s => s.MAIN_PRODUCTION_URL = serverUrl);
		Add<R2TimeSync>(root, "R2TimeSync");
		Add<GlobeProtectionMissionDataController>(root, "Protection");
		Add<DynamicInfectionController>(root, "DynamicInfection");
		Add<InfectionNodeDataController>(root, "InfectionNodes", c => Child(c.gameObject, "Node").AddComponent<InfectionNodeData>());
		Add<PopulationNodeDataController>(root, "PopulationNodes", c => Child(c.gameObject, "Node").AddComponent<PopulationNodeData>());
		// OutbreakDataController goes on the GlobeData object itself, with a fresh OutbreakParams.
		GlobeDataController globe = Add<GlobeDataController>(root, "GlobeData", g => g.gameObject.AddComponent<OutbreakDataController>().m_outbreakParamsNew = new OutbreakParams());

		GameObject stage = new GameObject("Stage1");
		// Two doomsday hours show up as 2 * 3600 = 7200 seconds remaining once a stage starts.
		stage.AddComponent<GlobalOutbreakState>().m_doomsDayHours = 2;
		stage.AddComponent<StageRewards>();
		Child(stage, "Epicentre").AddComponent<StageStartEpicentre>();
		// Two potential outbreaks; J09 starts them one by one until none is left.
		Child(stage, "Outbreaks").AddComponent<StageStartPotentialOutbreak>().m_numOutbreaks = 2;
		if (addToStage != null)
		{
			addToStage(stage);
		}
		Engine.RegisterPrefab("Stage1", stage);
		// The same prefab fills both stage slots, so stages 0 and 1 load the same content.
		Add<GameStateDataController>(root, "GameState", g => g.m_stages = new GameObject[] { stage, stage });

		// the globe scene's locations, then the tweak scene's ExtractionData that hands its children over
		for (int i = 0; i < Cities.Length; ++i)
		{
			// City i sits at i * 10 in the first coordinate and 45 in the second, so London is at
			// 0 and Rome at 40.
			Quaternion coords = Globe.Instance().GetCoordsQuat(i * 10.0f, 45.0f);
			globe.FindOrCreateGlobeLocationData(i, Cities[i], eLocale.CITY, coords, Globe.Instance().GetPosition(coords));
		}
		// Stopping at i + 1 < Length gives four links, and link i joins location i to location i +
		// 1, for example link 0 is London-Paris.
		for (int i = 0; i + 1 < Cities.Length; ++i)
		{
			globe.FindOrCreateGlobeLocationLinkData(i, Cities[i] + "-" + Cities[i + 1], i, i + 1);
		}
		new GameObject("TweakFiles").AddComponent<ExtractionData>();
		return data;
	}

	// The globe view's locations: a GlobeLocation for each location of the data, a line for each link.
	public static GlobeLocationRenderer CreateLocations(System.Action<GlobeLocationRenderer> setup = null)
	{
		return GameTest.Create<GlobeLocationRenderer>("Locations", r =>
		{
			// Link ends are looked up by GetID in an array indexed by list position, which relies
			// on the location IDs matching their list order, as Build's IDs 0 to 4 do.
			List<GlobeLocationData> cities = GlobeDataController.Instance().GetLocations();
			GlobeLocation[] locations = new GlobeLocation[cities.Count];
			for (int i = 0; i < cities.Count; ++i)
			{
				locations[i] = Child(r.gameObject, "City" + i).AddComponent<GlobeLocation>();
				locations[i].transform.position = Globe.Instance().GetPosition(cities[i].GetCoords());
			}
			// Empty slots in the link array are skipped.
			foreach (GlobeLocationLinkData data in System.Array.FindAll(GlobeDataController.Instance().GetLocationLinks(), l => l != null))
			{
				GameObject line = Child(r.gameObject, "Link" + data.GetID());
				line.AddComponent<LineRenderer>().materials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
				GlobeLocationLink link = line.AddComponent<GlobeLocationLink>();
				link.m_locationA = locations[data.GetLocationA().GetID()];
				link.m_locationB = locations[data.GetLocationB().GetID()];
				link.m_linePoints = new[] { link.m_locationA.transform.position, link.m_locationB.transform.position };
			}
			if (setup != null)
			{
				setup(r);
			}
		});
	}

	// Steps the engine (real time passing too) until R2TimeSync has its answer from the server.
	public static void Sync()
	{
		// At most 300 steps of 1/30 s, each followed by a 10 ms sleep, so about 10 s of engine
		// time and 3 s of real time. The loop ends early once synced and never fails on its own,
		// so callers assert HasSynced themselves.
		for (int i = 0; i < 300 && !R2TimeSync.Instance().HasSynced(); ++i)
		{
			Engine.Step(1.0f / 30.0f);
			System.Threading.Thread.Sleep(10);
		}
	}

	static System.Action<Component> s_setup;

	/// <summary>
	/// The object stays inactive while the type's own setup runs and then the build-wide s_setup,
	/// so the component starts up already configured.
	/// </summary>
	static T Add<T>(GameObject root, string name, System.Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		go.transform.parent = root.transform;
		T c = go.AddComponent<T>();
		if (setup != null)
		{
			setup(c);
		}
		if (s_setup != null)
		{
			s_setup(c);
		}
		go.active = true;
		return c;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}

public class J07_StartStage : GameTest
{
	[Fact]
	public void LoadNewStageStartsTheScenarioAndCompleteUnlocksTheNext()
	{
		ExtractionData data = GlobeScene.Build("http://127.0.0.1:9");
		Run(0.2f);
		data.LoadNewStage(0);	// picked after the tutorial stage: only the new stage starts
		data.LoadNewStage(1);
		Run(0.2f);
		GameStateDataController state = GameStateDataController.Instance();
		// Loading stage 0 and then stage 1 leaves a stage in progress.
		Assert.True(state.IsStageInProgress());
		// Starting from 0, the new stage gives 500 credits.
		Assert.Equal(500, PlayerData15.Instance().GetNumCredits());
		Assert.Equal(2 * 3600.0f, TimeData.Instance().GetTimeRemaining());
		// the city nearest the base and the stage's own epicentre; two potential outbreaks
		Assert.Equal(2, OutbreakDataController.Instance().GetNumEpicentreLocations());
		Assert.Equal(2, OutbreakDataController.Instance().GetNumPotentialOutbreakLocations());
		Assert.True(OutbreakDataController.Instance().GetPotentialOutbreakLocation(0).IsOutbreakWaiting());

		data.StageComplete();
		Assert.False(state.IsStageInProgress());
		// Completing stage 1 unlocks index 2.
		Assert.Equal(2, state.GetUnlockedStageIndex());
	}

	[Fact]
	public void ANewStageKeepsCreditsAboveTheMinimumAndQuitEndsIt()
	{
		ExtractionData data = GlobeScene.Build("http://127.0.0.1:9");
		Run(0.2f);
		PlayerData15.Instance().AwardCredits(800);
		data.LoadNewStage(1);
		Run(0.2f);
		// 800 is above the minimum, so starting the stage neither tops it up nor lowers it.
		Assert.Equal(800, PlayerData15.Instance().GetNumCredits());
		Assert.NotNull(Object.FindObjectOfType(typeof(GlobalOutbreakState)));

		data.QuitStage();
		Run(0.1f);
		Assert.False(GameStateDataController.Instance().IsStageInProgress());
		// QuitStage removes the stage instance, and the unlocked index stays at 0.
		Assert.Null(Object.FindObjectOfType(typeof(GlobalOutbreakState)));
		Assert.Equal(0, GameStateDataController.Instance().GetUnlockedStageIndex());
	}
}
