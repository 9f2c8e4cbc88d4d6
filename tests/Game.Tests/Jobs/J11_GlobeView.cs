/*
 * Exercises the globe's camera and input. CreateGlobe builds the front-end data, a globe with its
 * camera, input controls and one tower site at longitude 10 with a clickable buy marker, and the
 * screens a tap can reach. The test checks auto-spin and that zoom is ignored until the camera is
 * player-controlled. Tap, a short press at the screen centre sent to the globe, selects the tower
 * site only on the build screen, while a long press with a drag turns the globe instead.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J11_GlobeView : GameTest
{
	// The front end's data objects, the globe with its camera and one tower location, and the screens the clicks reach.
	private static GameObject CreateGlobe()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		GameObject globeData = new GameObject("GlobeData");
		globeData.transform.parent = data.transform;
		globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<TowerLocationDataController>();

		GameObject camera = new GameObject("GlobeCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		GlobeController controller = Create<GlobeController>("Globe", c =>
		{
			c.gameObject.AddComponent<Globe>();
			c.gameObject.AddComponent<SphereCollider>();
			camera.transform.parent = c.transform;
			GameObject locations = Child(c.gameObject, "Locations");
			GameObject tower = Child(locations, "Tower01");
			tower.AddComponent<GlobeLocation>();
			tower.AddComponent<GlobeTowerLocation>().m_links = new GlobeLocationLink[0];
			GameObject buy = Child(tower, "BuyState");
			// The buy marker gets the ScenarioObjects layer and a 60-unit collider, the target the
			// centred tap is expected to hit once the camera faces longitude 10.
			buy.layer = LayerMask.NameToLayer("ScenarioObjects");
			buy.AddComponent<SphereCollider>().radius = 60.0f;
			buy.AddComponent<UIButtonMessage>().functionName = "OnBuyTowerClicked";
			Child(tower, "BuildingState");
			locations.AddComponent<GlobeLocationRenderer>();
			locations.AddComponent<GlobeTowerRenderer>();
			c.gameObject.AddComponent<GlobeInputControls>();
		});
		// Longitude 10, latitude 0 matches the SetTarget call in the test, which puts this site
		// under the screen centre.
		Globe.Instance().SetOnGlobe(10.0f, 0.0f, GameObject.Find("Tower01").transform);

		new GameObject("FrontEnd").AddComponent<FrontEndStateController>();
		foreach (string name in new[] { "LocationSearchScreen", "MissionScreen", "TowerPurchaseScreen" })
		{
			new GameObject(name).AddComponent<FrontEndScreen>();
		}
		new GameObject("BuildScreen").AddComponent<FrontEndScreen>().gameObject.AddComponent<BuildScreen>();
		// One short run lets the new components start before the test drives them.
		Run(0.1f);
		return controller.gameObject;
	}

	private static void Tap(GameObject globe)
	{
		// This is the screen centre, where the camera's target lies; a press of 0.1 s is short
		// enough to count as a tap.
		Input.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
		globe.SendMessage("OnPress", true);
		Run(0.1f);
		globe.SendMessage("OnPress", false);
	}

	[Fact]
	public void TheCameraSpinsAndZoomsAndATapOnATowerSiteOpensTheTowerShop()
	{
		GameObject globe = CreateGlobe();
		GlobeController controller = GlobeController.Instance();

		controller.AutoSpin();
		Run(1.0f);
		Assert.True(controller.GetLong() > 1.5f);
		Assert.False(controller.IsPlayerControlled());

		// a zoom is only taken while the player is spinning
		controller.Zoom(-10.0f);
		Assert.Equal(0.0f, controller.GetZoomScale());

		controller.SetTarget(10.0f, 0.0f, 1.0f);
		Run(0.2f);
		Assert.True(controller.IsAtTarget());
		Assert.True(controller.IsPlayerControlled());
		Assert.Equal(10.0f, controller.GetLong(), 1);
		controller.Zoom(-10.0f);
		Assert.Equal(0.4f, controller.GetZoomScale(), 2);

		// at the location search screen taps on the globe are not for the map objects
		Tap(globe);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("LocationSearchScreen"));

		FrontEndStateController.Instance().TransitionToNewScreen("BuildScreen");
		// GameObject.Find returns only active objects, so this shows the build screen has the buy
		// marker showing.
		Assert.True(GameObject.Find("Tower01/BuyState") != null);
		Tap(globe);
		Assert.True(FrontEndStateController.Instance().IsAtScreen("TowerPurchaseScreen"));
		Assert.Equal(0, FrontEndStateController.Instance().GetSelectedLocation());

		// a long press is a drag, not a tap
		FrontEndStateController.Instance().PopScreen();
		FrontEndStateController.Instance().SetSelectedLocation(-1);
		Input.SetMousePosition(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f));
		globe.SendMessage("OnPress", true);
		// Held for 0.5 s and moved 40 pixels right, the press counts as a drag: nothing is
		// selected, and the longitude drops from 10 to below 9.
		Run(0.5f);
		Input.SetMousePosition(new Vector3(Screen.width * 0.5f + 40.0f, Screen.height * 0.5f, 0.0f));
		globe.SendMessage("OnDrag", new Vector2(40.0f, 0.0f));
		globe.SendMessage("OnPress", false);
		Run(0.5f);
		Assert.Equal(-1, FrontEndStateController.Instance().GetSelectedLocation());
		Assert.True(controller.GetLong() < 9.0f);
	}
}
