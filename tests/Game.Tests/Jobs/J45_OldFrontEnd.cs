using UnityEngine;
using Xunit;

namespace GameTests;

public class J45_OldFrontEnd : GameTest
{
	/// <summary>
	/// The prefab stays inactive while built, so its components wake only once all children exist.
	/// "FrontEnd/Prefabs/FE_Flow" is named "FE_Flow".
	/// </summary>
	static GameObject Prefab(string path, System.Action<GameObject> build)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.active = false;
		build(go);
		Engine.RegisterPrefab(path, go);
		go.active = true;
		return go;
	}

	/// <summary>
	/// Children are built before T is added so T finds them. The screen is left inactive for the
	/// caller to switch on.
	/// </summary>
	static GameObject Screen<T>(string name, System.Action<GameObject> build = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		if (build != null)
		{
			build(go);
		}
		go.AddComponent<T>();
		return go;
	}

	// The old front end scene: camera, case animations, audio, its screens and FrontEndInit; the data and flow come from prefabs.
	[Fact]
	public void FrontEndBootsThroughTheLogoToTheTitleAndStartScreens()
	{
		Prefab("GameData", go => go.AddComponent<GameData>());
		Prefab("FrontEnd/Prefabs/FE_Loading_Screen", go =>
		{
			Child(go, "Camera").AddComponent<Camera>();
			foreach (string label in new[] { "LabelBriefingGoals", "LabelTips", "LabelLoading" })
			{
				Child(go, label).AddComponent<SpriteText>();
			}
			go.AddComponent<LoadingScreen>();
		});
		Prefab("FrontEnd/Prefabs/StoreKit", go => go.AddComponent<StoreKit>());
		Prefab("FrontEnd/Prefabs/FE_Flow", go => go.AddComponent<FrontEndFlow>().m_firstScreenType = "CompanyLogoScreen");

		GameObject camera = new GameObject("Main Camera");
		// The tag is what makes Camera.main find this camera.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		AudioClip helicopter = new AudioClip { name = "Helicopter", length = 5.0f };
		FrontEndAudioManager audio = Create<FrontEndAudioManager>("FrontEndAudioManager", a => a.m_helicopter = new SFXClip { m_clip = helicopter });
		Create<FrontEndAnimations>("FrontEndAnimations", a =>
		{
			a.m_cameraNode = Child(a.gameObject, "CameraNode").transform;
			Animation cameraAnim = a.m_cameraNode.gameObject.AddComponent<Animation>();
			cameraAnim.clip = new AnimationClip { length = 3.0f };
			a.m_frontToSliderFrames = new[] { 0, 30 };
		});

		GameObject logo = Screen<CompanyLogoScreen>("CompanyLogoScreen", go => Child(go, "Logo").AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null));
		Animation fade = new GameObject("FadeTitles").AddComponent<Animation>();
		fade.clip = new AnimationClip { length = 1.0f };
		GameObject title = Screen<TitleScreen>("TitleScreen", go => Child(go, "Prompt").AddComponent<SpriteText>());
		title.GetComponent<TitleScreen>().m_fadeTitles = fade;
		GameObject start = Screen<StartScreen>("StartScreen");
		Create<FrontEndScreens>("FrontEndScreens", s => s.m_screens = new[] { logo, title, start });
		// The screens are switched on only after FrontEndScreens holds them all.
		foreach (GameObject screen in new[] { logo, title, start })
		{
			screen.active = true;
		}
		Create<FrontEndInit>("FrontEndInit");
		Run(0.1f);

		// Data, loading screen, store and flow are made once; the flow shows the logo, which brings up the title behind it.
		Assert.NotNull(GameData.Instance());
		// The loading screen and flow are instantiated but left inactive.
		Assert.False(LoadingScreen.Instance().gameObject.active);
		Assert.NotNull(StoreKit.Instance());
		Assert.False(FrontEndFlow.Instance().gameObject.active);
		Assert.True(logo.active);
		Assert.True(title.active);
		Assert.False(start.active);

		// Start is ignored while the logo shows; the helicopter fades in meanwhile.
		title.SendMessage("OnButtonPressed", "Start");
		Assert.True(title.active);
		Assert.False(start.active);
		// Long enough for the logo to finish and the helicopter sound to start.
		Run(4.5f);
		Assert.False(logo.active);
		Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip == helicopter && s.isPlaying);

		// Start now goes on to the start screen, which moves the camera towards the slider.
		title.SendMessage("OnButtonPressed", "Start");
		Assert.False(title.active);
		Assert.True(start.active);
		Assert.True(fade.isPlaying);
		// The camera move starts a frame after the button press.
		Run(0.1f);
		Assert.True(FrontEndAnimations.Instance().IsCameraMoving());
	}

	// A tap as the front end's input manager reads it: a touch that begins and ends on the screen point of the given object.
	internal static void Tap(Camera camera, Transform target)
	{
		Vector2 point = camera.WorldToScreenPoint(target.position);
		// Began and Ended are given in separate frames, as the input manager reads them. The
		// touches are then cleared so the last touch does not repeat.
		Input.SetTouches(new Touch { position = point, phase = TouchPhase.Began });
		Engine.Step(1.0f / 30.0f);
		Input.SetTouches(new Touch { position = point, phase = TouchPhase.Ended });
		Engine.Step(1.0f / 30.0f);
		Input.SetTouches();
	}

	// The map screen with its mission map (map asset and blip prefabs) and mission panel, over the old GameData's missions.
	[Fact]
	public void TappingAMissionBlipShowsItsPanelAndItsConfirmPicksThatMission()
	{
		// One favela mission, no swamp missions, and only the Rescue mode.
		MissionData missions = J46_OldProgression.CreateMissionData(1, 0, eMode.RESCUE);

		// Blips and the confirm button get this layer and a collider so a tap can hit them.
		int frontEnd = LayerMask.NameToLayer("FrontEnd");
		Prefab("FrontEnd/Prefabs/MissionMapAsset", go =>
		{
			GameObject level = Child(go, "Level1");
			Child(level, "Overlay1");
			Child(Child(level, "FavelaLocations1"), "Location1");
		});
		foreach (string mode in new[] { "Rescue", "Escort", "Repair", "Exterminate", "Reinforcement" })
		{
			Prefab("FrontEnd/Prefabs/RadarBlob_" + mode, go => { go.layer = frontEnd; go.AddComponent<SphereCollider>(); });
		}
		Prefab("FrontEnd/Prefabs/Map_Radar", go => { });
		Create<FrontEndAudioManager>("FrontEndAudioManager", a => { a.m_missionNodeSelected = new SFXClip(); a.m_confirmButtonPress = new SFXClip(); });
		Create<FrontEndAnimations>("FrontEndAnimations", a => (a.m_cameraNode = Child(a.gameObject, "CameraNode").transform).gameObject.AddComponent<Animation>().clip = new AnimationClip());
		// At z = -10, looking along +z, the camera sees objects at z = 0.
		Camera camera = Create<Camera>("FrontEndCamera", c => c.transform.position = new Vector3(0.0f, 0.0f, -10.0f));

		MissionPanel panel = null;
		GameObject map = Screen<MapScreen>("MapScreen", go =>
		{
			Child(go, "MissionMap").AddComponent<MissionMap>().gameObject.AddComponent<ChildDragNavigator>();
			panel = Child(go, "MissionPanel").AddComponent<MissionPanel>();
			// Empty arrays leave the panel with no locale or mode images to switch.
			panel.m_favelaImages = panel.m_swampImages = panel.m_prisonImages = new MeshRenderer[0];
			panel.m_rescueImages = panel.m_escortImages = panel.m_repairImages = panel.m_containmentImages = panel.m_reinforcementImages = new MeshRenderer[0];
			Child(panel.gameObject, "MissionGoal").AddComponent<SpriteText>();
			GameObject confirm = Child(panel.gameObject, "MissionConfirm");
			confirm.layer = frontEnd;
			confirm.transform.position = new Vector3(3.0f, -2.0f, 0.0f);
			confirm.AddComponent<MeshFilter>();
			confirm.AddComponent<BoxCollider>();
			confirm.AddComponent<FrontEndButton>();
		});
		Create<FrontEndScreens>("FrontEndScreens", s => s.m_screens = new[] { map });
		map.active = true;
		Create<FrontEndInputManager>("FrontEndInputManager");
		Run(0.1f);

		// The map opens with the mission on its node's blip and no panel.
		map.active = true;
		Run(0.2f);
		Assert.Equal(1, missions.GetNumMissions());
		// The blip is named after its mode, and its parent is the map node that holds the mission.
		Transform blip = GameObjectUtils.FindActiveChildTransform(map.transform, "Rescue");
		Assert.Equal(missions.GetMission(0), blip.parent.GetComponent<MissionMapNode>().m_mission);
		Assert.False(panel.transform.Find("MissionGoal").gameObject.active);

		// A tap on the blip shows the panel with the mission's goal; its confirm picks the mission.
		Tap(camera, blip);
		Assert.True(panel.transform.Find("MissionGoal").gameObject.active);
		// StartsWith, since the goal text goes on after the mode.
		Assert.StartsWith("Objective: Rescue", panel.transform.Find("MissionGoal").GetComponent<SpriteText>().Text);
		Tap(camera, panel.transform.Find("MissionConfirm"));
		Assert.Equal(missions.GetMission(0), missions.GetCurrentMission());
	}
}
