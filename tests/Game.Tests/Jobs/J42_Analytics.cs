/*
 * Checks that LogEventOnEnable and LogEventOnUIClick send their events both to the server's track
 * endpoint and to FlurryBinding, that AnalyticsTracker.StartSession tracks a session, and that
 * ZALTAVANAnalytics rejects an unknown session action.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J42_Analytics : GameTest
{
	[Fact]
	public void ScreensAndClicksAreTrackedOnTheServerAndInFlurry()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		// The logged events list is static and would otherwise still hold events from earlier
		// tests.
		FlurryBinding.loggedEvents.Clear();
		Create<R2Settings>("R2Settings", s => { s.BI_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		LogEventOnEnable screen = Create<LogEventOnEnable>("StoreScreen", e => e.m_eventName = "StoreOpened");
		LogEventOnUIClick button = Create<LogEventOnUIClick>("HelpButton", e => e.m_eventName = "HelpClicked");
		Run(0.1f);

		// The first enable (the scene load) is not an event; showing the screen again is.
		Assert.Empty(server.Tracked);
		screen.gameObject.active = false;
		// Toggling the object off and on counts as showing the screen again.
		screen.gameObject.active = true;
		button.SendMessage("OnClick");
		AnalyticsTracker.Instance().StartSession();
		RunUntil(() => server.Tracked.Length >= 3);

		var tracked = server.Tracked;
		// The test does not rely on the order events reach the server, so it sorts the three into
		// a known order before comparing.
		tracked = tracked.OrderBy(t => t["type"] == "StoreOpened" ? 0 : t["type"] == "HelpClicked" ? 1 : 2).ToArray();
		Assert.Equal(new[] { "StoreOpened", "HelpClicked", "Session" }, tracked.Select(t => t["type"]).ToArray());
		Assert.All(tracked, t => Assert.Equal("game", t["app_token"]));
		// The test environment reports a pirate copy, and events carry that flag as text.
		Assert.Equal("True", tracked[0]["IsPirateCopy"]);
		Assert.Equal("Started", tracked[2]["user_action"]);
		Assert.All(server.Calls, c => Assert.Equal("/v1/track/", c.Path));
		// Flurry gets only the two UI events, not the session.
		Assert.Equal(new[] { "StoreOpened", "HelpClicked" }, FlurryBinding.loggedEvents.Select(e => e.name).ToArray());
		Assert.Equal(SystemInfo.deviceUniqueIdentifier, FlurryBinding.loggedEvents[1].parameters["DeviceID"]);
		Assert.Equal("FLURRY_API_KEY_PLACEHOLDER", FlurryBinding.sessionKey);

		// A session action the tracker does not know is refused.
		Engine.Log.Clear();
		// Started is accepted above, so Stopped exercises the rejection path.
		data.GetComponentInChildren<ZALTAVANAnalytics>().session("Stopped", 1, "uid", "1.0", "client", null, null);
		Assert.Contains(Engine.Log, l => l.Contains("Invalid user action passed to ZALTAVANAnalytics.session: Stopped"));
	}
}
