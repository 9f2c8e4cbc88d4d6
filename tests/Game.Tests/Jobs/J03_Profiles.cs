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

	private static void RunUntil(Func<bool> done, float seconds = 10.0f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Step(1.0f / 30.0f);
			System.Threading.Thread.Sleep(5);
		}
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
		RunUntil(() => !popup.GetComponent<R2User>().IsBusy());
	}

	// The title scene's name popup over the data objects it uses (profiles, leaderboard, analytics, inventory, flow), talking to the server stand-in.
	[Fact]
	public void NameEntryCreatesTheProfileAndRefusesAnEmptyOrTakenName()
	{
		ResetFileNames();
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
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
		SystemInfo.deviceUniqueIdentifier = "another-device";
		new GameObject("OtherUser").AddComponent<R2User>().RegisterUserName("Zed", s => { });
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
		EnterName(popup, "zed");
		Assert.Equal("TEXT_PlayerName_Taken", prompt.text);
		Assert.Equal("Not Signed In", manager.GetPlayerName());

		// A free name makes profile 0 and starts the new game behind the loading screen.
		EnterName(popup, "Hunter");
		Assert.Equal("Hunter", manager.GetPlayerName());
		Assert.Equal("Hunter", PlayerPrefs.GetString("name0"));
		Assert.False(flow.LoadMission());
		Assert.Contains(server.Calls, c => c.Body != null && c.Body.Contains("\"name\":\"Hunter\""));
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
		Run(0.5f);
		Assert.True(manager.ProfileExists(0));

		ProfileWidget slot = Create<ProfileWidget>("Profile0", w =>
		{
			Child(w.gameObject, "LoadButton").AddComponent<UILabel>();
			Child(w.gameObject, "DeleteButton");
		});
		Run(0.1f);
		UILabel name = slot.transform.Find("LoadButton").GetComponent<UILabel>();
		GameObject delete = slot.transform.Find("DeleteButton").gameObject;
		Assert.Equal("Hunter", name.text);
		Assert.True(delete.active);

		slot.SendMessage("OnDeleteClicked");
		Assert.False(manager.ProfileExists(0));
		Assert.Equal("TEXT_Profile_Empty", name.text);
		Assert.False(delete.active);
		Assert.Equal("Not Signed In", manager.GetPlayerName());
		Assert.False(PlayerPrefs.HasKey("name0"));
		manager.Save(false);
		Run(0.5f);
		Assert.False(manager.ProfileExists(0));
	}
}
