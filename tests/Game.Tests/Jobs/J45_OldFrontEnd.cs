using UnityEngine;
using Xunit;

namespace GameTests;

public class J45_OldFrontEnd : GameTest
{
	static GameObject Prefab(string path, System.Action<GameObject> build)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.active = false;
		build(go);
		Engine.RegisterPrefab(path, go);
		go.active = true;
		return go;
	}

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
		foreach (GameObject screen in new[] { logo, title, start })
		{
			screen.active = true;
		}
		Create<FrontEndInit>("FrontEndInit");
		Run(0.1f);

		// Data, loading screen, store and flow are made once; the flow shows the logo, which brings up the title behind it.
		Assert.NotNull(GameData.Instance());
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
		Run(4.5f);
		Assert.False(logo.active);
		Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip == helicopter && s.isPlaying);

		// Start now goes on to the start screen, which moves the camera towards the slider.
		title.SendMessage("OnButtonPressed", "Start");
		Assert.False(title.active);
		Assert.True(start.active);
		Assert.True(fade.isPlaying);
		Run(0.1f);
		Assert.True(FrontEndAnimations.Instance().IsCameraMoving());
	}
}
