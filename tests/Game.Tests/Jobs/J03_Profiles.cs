/*
 * Three tests of making and removing profiles: the title scene's name popup against a local
 * R2Server, a slot widget's delete button, and the older ProfileSelectScreen with its confirm and
 * difficulty popups. Each test first resets the static save file names, then builds only the
 * objects the screen under test looks up, switching a parent on last where its parts must be in
 * place. Time passes through Run or Engine.Step, with RunUntil where a real-time server answer is
 * awaited. The asserts read labels, PlayerPrefs, the server's recorded calls and the log.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J03_Profiles : GameTest
{
	// The profile and settings file names get the save folder put in front of them on first use: start each test from the bare names.
	private static void ResetFileNames()
	{
		typeof(ProfileManager).GetField("m_profileFilenames", BindingFlags.NonPublic | BindingFlags.Static)
			.SetValue(null, new[] { "Profile1.sav", "Profile2.sav", "Profile3.sav" });
		typeof(GlobalSettings).GetField("m_filename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Settings.sav");
	}

	// Types a name on the keyboard the entry opened (a click opens it) and waits for the server's answer.
	private static void EnterName(ProfileSelectPopup popup, string name)
	{
		Input.SetMouseButton(0, true);
		Engine.Step(1.0f / 30.0f);
		Input.SetMouseButton(0, false);
		Engine.Step(1.0f / 30.0f);
		iPhoneKeyboard.current.text = name;
		iPhoneKeyboard.current.done = true;
		Engine.Step(1.0f / 30.0f);
		// RunUntil gives up after ten seconds, so a request that never answers fails the asserts
		// that follow instead of hanging the test.
		RunUntil(() => !popup.GetComponent<R2User>().IsBusy());
	}

	// The title scene's name popup over the data objects it uses (profiles, leaderboard, analytics, inventory, flow), talking to the server stand-in.
	[Fact]
	public void NameEntryCreatesTheProfileAndRefusesAnEmptyOrTakenName()
	{
		ResetFileNames();
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		// The main and BI URLs both point at the local server, so the game's calls to either are
		// recorded in server.Calls.
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.BI_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		ProfileManager manager = data.AddComponent<ProfileManager>();
		data.AddComponent<LeaderboardData>();
		Create<LocationController>("LocationController");
		Create<R2TimeSync>("R2TimeSync");
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<PlayerInventory>("PlayerInventory");
		Create<PettyData>("PettyData");
		FlowController flow = Create<FlowController>("FlowController");
		GameObject widget = new GameObject("LoadingScreenWidget");
		widget.AddComponent<Animation>();
		Child(widget, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = widget; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);

		// The name is taken by another device first.
		string device = SystemInfo.deviceUniqueIdentifier;
		// The device id is swapped only while Zed is registered and is restored afterwards, so the
		// popup's own device does not own the name.
		SystemInfo.deviceUniqueIdentifier = "another-device";
		new GameObject("OtherUser").AddComponent<R2User>().RegisterUserName("Zed", s => { });
		// Waits only until the server has recorded a call, not for the registration's callback,
		// which does nothing here.
		RunUntil(() => server.Calls.Length > 0);
		SystemInfo.deviceUniqueIdentifier = device;

		ProfileSelectPopup popup = Create<ProfileSelectPopup>("ProfileSelectPopup", p =>
		{
			Child(p.gameObject, "NameEntry").AddComponent<FrontEndTextEntryPopup>();
			Child(p.gameObject, "NameEntryLabel").AddComponent<UILabel>();
			Child(p.gameObject, "PromptLabel").AddComponent<UILabel>();
			Child(p.gameObject, "FlashingIcon");
		});
		UILabel prompt = popup.transform.Find("PromptLabel").GetComponent<UILabel>();
		Run(0.1f);
		Assert.Equal("TEXT_PlayerName_Enter", prompt.text);

		// An empty name is refused without asking the server; a taken one is refused by it.
		int calls = Array.FindAll(server.Calls, c => c.Method == "PUT").Length;
		EnterName(popup, "");
		Assert.Equal(calls, Array.FindAll(server.Calls, c => c.Method == "PUT").Length);
		Assert.Equal("TEXT_PlayerName_Enter", prompt.text);
		// The test expects lowercase zed to count as taken after Zed was registered, so the name
		// check must ignore case.
		EnterName(popup, "zed");
		Assert.Equal("TEXT_PlayerName_Taken", prompt.text);
		Assert.Equal("Not Signed In", manager.GetPlayerName());

		// A free name makes profile 0 and starts the new game behind the loading screen.
		EnterName(popup, "Hunter");
		Assert.Equal("Hunter", manager.GetPlayerName());
		Assert.Equal("Hunter", PlayerPrefs.GetString("name0"));
		// LoadMission gives false because the new game has already started a load.
		Assert.False(flow.LoadMission());
		// The body is matched as raw JSON text, so this needs the name written with no spaces
		// around the colon.
		Assert.Contains(server.Calls, c => c.Body != null && c.Body.Contains("\"name\":\"Hunter\""));
		// Exceptions are seen only through the engine log, so any one that is logged fails the
		// test.
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));
	}

	// A saved profile shown by its slot's widget; the widget's delete button removes it.
	[Fact]
	public void DeleteButtonRemovesTheSavedProfile()
	{
		ResetFileNames();
		Create<R2Settings>("R2Settings");
		Create<LocationController>("LocationController");
		GameObject data = new GameObject("ExtractionData");
		data.active = false;
		data.AddComponent<ExtractionData>();
		ProfileManager manager = data.AddComponent<ProfileManager>();
		data.AddComponent<LeaderboardData>();
		data.AddComponent<EquipmentDatabase>();
		data.AddComponent<HelicopterDataController>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		GameObject petty = Child(data, "PettyData");
		petty.AddComponent<PersistantGameObject>();
		petty.AddComponent<PettyData>();
		data.active = true;
		Run(0.1f);
		Assert.False(manager.ProfileExists(0));
		manager.CreateProfile(0, "Hunter");
		manager.Save(false);
		// The half second run after Save lets the save finish before ProfileExists is checked.
		Run(0.5f);
		Assert.True(manager.ProfileExists(0));

		ProfileWidget slot = Create<ProfileWidget>("Profile0", w =>
		{
			// The slot's name is read from a UILabel on LoadButton itself; DeleteButton gets no
			// component, and only its active state is checked.
			Child(w.gameObject, "LoadButton").AddComponent<UILabel>();
			Child(w.gameObject, "DeleteButton");
		});
		Run(0.1f);
		UILabel name = slot.transform.Find("LoadButton").GetComponent<UILabel>();
		GameObject delete = slot.transform.Find("DeleteButton").gameObject;
		Assert.Equal("Hunter", name.text);
		Assert.True(delete.active);

		// SendMessage calls OnDeleteClicked by name, as the button would; the asserts follow with
		// no step in between, so the delete and the label change happen at once.
		slot.SendMessage("OnDeleteClicked");
		Assert.False(manager.ProfileExists(0));
		Assert.Equal("TEXT_Profile_Empty", name.text);
		Assert.False(delete.active);
		Assert.Equal("Not Signed In", manager.GetPlayerName());
		Assert.False(PlayerPrefs.HasKey("name0"));
		// Saving again and running shows that the deleted slot stays gone after the next save.
		manager.Save(false);
		Run(0.5f);
		Assert.False(manager.ProfileExists(0));
	}

	// The older case front end: ProfileSelectScreen over the name keyboard, the difficulty and confirm popups; a new profile starts the intro.
	[Fact]
	public void OldProfileScreenMakesAHardcoreProfileAndDeletesIt()
	{
		ResetFileNames();
		Create<R2Settings>("R2Settings");
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker");
		Create<GlobalSettings>("GlobalSettings");
		GameObject data = new GameObject("ExtractionData");
		data.active = false;
		data.AddComponent<ExtractionData>();
		ProfileManager manager = data.AddComponent<ProfileManager>();
		data.AddComponent<LeaderboardData>();
		data.AddComponent<EquipmentDatabase>();
		data.AddComponent<HelicopterDataController>();
		data.AddComponent<GameData>();
		PlayerData player = Child(data, "PlayerData").AddComponent<PlayerData>();
		Child(data, "InGameProgressionData").AddComponent<InGameProgressionData>();
		Child(data, "LoadScene").AddComponent<LoadScene>();
		MissionData missions = Child(data, "MissionData").AddComponent<MissionData>();
		// Linear(0, 0, 30, 0) is flat at zero from 0 to 30, so the progression gives no favela or
		// swamp missions in that range.
		missions.m_numFavelaMissionsProgression = AnimationCurve.Linear(0, 0, 30, 0);
		missions.m_numSwampMissionsProgression = AnimationCurve.Linear(0, 0, 30, 0);
		Child(missions.gameObject, "RESCUE").AddComponent<MissionSpec>().m_mode = eMode.RESCUE;
		GameObject petty = Child(data, "PettyData");
		petty.AddComponent<PersistantGameObject>();
		petty.AddComponent<PettyData>();
		data.active = true;
		foreach (string path in new[] { "FrontEnd/Prefabs/FE_Loading_Screen_Panel", "FrontEnd/Prefabs/FE_Loading_Screen_Intro" })
		{
			GameObject panel = new GameObject(path);
			Child(panel, "Image").AddComponent<MeshRenderer>();
			Engine.RegisterPrefab(path, panel);
		}
		Create<LoadingScreen>("LoadingScreen", l =>
		{
			Child(l.gameObject, "Camera").AddComponent<Camera>();
			foreach (string label in new[] { "LabelBriefingGoals", "LabelTips", "LabelLoading" })
			{
				Child(l.gameObject, label).AddComponent<SpriteText>();
			}
		});
		Create<FrontEndFlow>("FE_Flow");
		Create<PlayerPreferences>("PlayerPreferences");
		Create<MusicManager>("MusicManager");
		// Both button sounds are set to new SFXClip objects, so neither field is null.
		Create<FrontEndAudioManager>("FrontEndAudioManager", a => { a.m_confirmButtonPress = new SFXClip(); a.m_cancelButtonPress = new SFXClip(); });
		Create<FrontEndAnimations>("FrontEndAnimations", a =>
		{
			a.m_cameraNode = Child(a.gameObject, "CameraNode").transform;
			a.m_cameraNode.gameObject.AddComponent<Animation>().clip = new AnimationClip { length = 3.0f };
			a.m_sliderOpenAnim = Child(a.gameObject, "Slider").AddComponent<Animation>();
			a.m_sliderOpenAnim.AddClip(new AnimationClip { length = 1.0f }, "FECase_SlidingLid");
		});
		FrontEndConfirmPopup confirm = Create<FrontEndConfirmPopup>("Confirm", c => c.m_promptText = Child(c.gameObject, "Prompt").AddComponent<SpriteText>());
		FrontEndOptionPopup difficulty = Create<FrontEndOptionPopup>("Difficulty", d => { d.m_option1 = Child(d.gameObject, "Normal"); d.m_option2 = Child(d.gameObject, "Hardcore"); });
		ProfileSelectScreen screen = Create<ProfileSelectScreen>("ProfileSelectScreen", s =>
		{
			// Labels and delete buttons are named from 1 while the arrays and the manager's slots
			// start at 0, so Delete1 and Profile1 are slot 0.
			s.m_profileLabels = new SpriteText[3];
			s.m_deleteButtons = new GameObject[3];
			for (int i = 0; i < 3; ++i)
			{
				s.m_profileLabels[i] = Child(s.gameObject, "Profile" + (i + 1)).AddComponent<SpriteText>();
				s.m_deleteButtons[i] = Child(s.gameObject, "Delete" + (i + 1));
			}
			s.m_difficultySelect = difficulty.gameObject;
		});
		Run(0.1f);
		manager.CreateProfile(0, "Hunter");
		manager.Save(false);
		GlobalSettings.Instance().m_profileNames[0] = "Hunter";
		Run(0.5f);

		// The start screen's thumb scan shows the saved slot with its delete button; a delete asks first and only a yes removes it.
		screen.gameObject.active = true;
		Run(0.1f);
		Assert.True(screen.gameObject.active);
		Assert.Equal("Hunter", screen.m_profileLabels[0].Text);
		Assert.True(screen.m_deleteButtons[0].active);
		screen.OnButtonPressed("Delete1");
		Assert.True(confirm.gameObject.active);
		// No closes the popup and keeps the profile; the same button then opens it again for the
		// Yes below.
		confirm.OnButtonPressed("No");
		Run(0.1f);
		Assert.True(manager.ProfileExists(0));
		screen.OnButtonPressed("Delete1");
		confirm.OnButtonPressed("Yes");
		Run(0.1f);
		Assert.False(confirm.gameObject.active);
		Assert.False(manager.ProfileExists(0));
		Assert.Equal("Empty", screen.m_profileLabels[0].Text);
		Assert.False(screen.m_deleteButtons[0].active);

		// An empty name leaves the slot empty; a typed one shows as it is typed and then asks for the difficulty.
		screen.OnButtonPressed("Profile1");
		// The keyboard is closed with no text typed, so the slot stays Empty and no difficulty
		// popup shows.
		iPhoneKeyboard.current.done = true;
		Run(0.1f);
		Assert.True(screen.gameObject.active);
		Assert.Equal("Empty", screen.m_profileLabels[0].Text);
		Assert.False(difficulty.gameObject.active);
		screen.OnButtonPressed("Profile1");
		// The text is set while the keyboard is still open, and the label shows it before done is
		// raised.
		iPhoneKeyboard.current.text = "Ana";
		Run(0.1f);
		Assert.Equal("Ana", screen.m_profileLabels[0].Text);
		iPhoneKeyboard.current.done = true;
		Run(0.1f);
		// Closing the keyboard with a name puts it into GlobalSettings for slot 0 and opens the
		// difficulty popup.
		Assert.Equal("Ana", GlobalSettings.Instance().m_profileNames[0]);
		Assert.True(difficulty.gameObject.active);

		// Hardcore is kept on the player, the profile saved, and a player new to the game goes to the intro.
		difficulty.OnButtonPressed("Hardcore");
		Run(0.5f);
		Assert.True(player.IsHardcoreMode());
		Assert.True(manager.ProfileExists(0));
		// A player new to the game gets CharacterScreen as the first front end screen, and the
		// intro level is the one loaded.
		Assert.Equal("CharacterScreen", FrontEndFlow.Instance().m_firstScreenType);
		Assert.Equal("IntroScene", Application.loadedLevelName);
		Assert.Empty(Engine.Log.FindAll(l => l.Contains("Exception")));
	}
}
