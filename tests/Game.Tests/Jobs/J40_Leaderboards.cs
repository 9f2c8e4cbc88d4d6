/*
 * Exercises LeaderboardData and LeaderboardScreen against a local R2Server. SeedPlayer posts other
 * players straight to its HTTP API, then the client identifies itself, loads the region table and
 * local boards, and reads boards sorted by score. One test checks that a score is held back
 * without a real location. The other drives the screen from the world board into one cell's board
 * and back out to the mission screen.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J40_Leaderboards : GameTest
{
	// Another player already on the board: identified and a score sent from London (or the place given).
	private static void SeedPlayer(R2Server server, string name, int warPoints, string lat = "51.5", string lon = "-0.1")
	{
		using HttpClient client = new HttpClient();
		// Matches the "dev" developer token that every R2Server in these tests is built with.
		client.DefaultRequestHeaders.Add("X-R2-Developer", "dev");
		// Blocks on Result so the player exists before the test goes on; the JSON is built by
		// concatenation, so names must need no escaping.
		string identify = client.PostAsync(server.BaseUrl + "/api/v2/games/game/identify", new StringContent("{\"identity\":\"" + name + "-device\",\"name\":\"" + name + "\"}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
		string token = (string)JsonNode.Parse(identify)["response"]["token"];
		// Coordinates and war points travel as JSON strings; the default coordinates put every
		// seed that omits them in the same map cell.
		string score = "{\"type\":\"level_complete\",\"location\":{\"latitude\":\"" + lat + "\",\"longitude\":\"" + lon + "\"},\"data\":{\"war_points\":\"" + warPoints + "\"}}";
		// A rejected event fails the test here instead of leaving the board short later.
		client.PostAsync(server.BaseUrl + "/api/v2/games/game/players/" + token + "/events", new StringContent(score, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
	}

	[Fact]
	public void PlayerIsIdentifiedAndReadsTheWorldBoardButSendsNoScoreWithoutALocation()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		SeedPlayer(server, "Bob", 500);
		SeedPlayer(server, "Eve", 900);

		R2Settings settings = Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		Create<WorldLocationData>("WorldLocationData");
		Create<LocationController>("LocationController");
		LeaderboardData leaderboards = Create<LeaderboardData>("LeaderboardData");

		leaderboards.Initialise("Alice");
		// Waits for both the local_leaderboards request and the end of the busy state, so the
		// token and region table read below are in place.
		RunUntil(() => server.Calls.Any(c => c.Path.EndsWith("/local_leaderboards/")) && !leaderboards.IsBusy());
		Assert.False(string.IsNullOrEmpty(settings.PlayerToken()));
		RegionData world = WorldLocationData.Instance().GetRootRegion();
		Assert.Equal("World", world.m_name);
		Assert.NotNull(WorldLocationData.Instance().GetRegion(100 + 14 * 36 + 17));

		LeaderboardData.RegionLeaderboard board = null;
		// A null region asks for the root board, which comes back with id 1.
		leaderboards.RequestLeaderboard(null, lb => board = lb);
		RunUntil(() => board != null);
		Assert.Equal(1, board.m_id);
		// Scores arrive highest first, so Eve's 900 comes ahead of Bob's 500.
		Assert.Equal(new[] { "Eve", "Bob" }, board.m_scores.Select(s => s.GetPlayerName()).ToArray());
		Assert.Equal(900, board.m_scores[0].GetScore());
		Assert.True(board.m_scores[1].HasLongLat());
		Assert.False(leaderboards.IsPlayerInRegion(1));

		// No real location on this device: the score stays at home.
		LocationController.Instance().RefreshLocation();
		leaderboards.UploadNewScore(1234);
		Run(0.5f);
		Assert.Contains("UploadNewScore - not uploading as we don't have a real location to use", Engine.Log);
		// Filtering by Alice's token leaves out the seeded players' own event posts.
		Assert.DoesNotContain(server.Calls, c => c.Path.EndsWith("/events") && c.Path.Contains(settings.PlayerToken()));
	}

	[Fact]
	public void LeaderboardScreenListsTheRegionsAndATapShowsThatRegionsScores()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		SeedPlayer(server, "Bob", 500);
		SeedPlayer(server, "Eve", 900);
		// Kim scores from a different cell, so she is on the world board but not on the first
		// cell's board.
		SeedPlayer(server, "Kim", 700, "-33.9", "151.2");
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		Create<WorldLocationData>("WorldLocationData");
		Create<LeaderboardData>("LeaderboardData").Initialise("Alice");
		RunUntil(() => server.Calls.Any(c => c.Path.EndsWith("/local_leaderboards/")) && !LeaderboardData.Instance().IsBusy());

		// The screen as its scene holds it: labels, and the region list with its button template.
		Create<GameStateDataController>("GameStateDataController");
		// These screens give the transitions and the back button somewhere to go.
		Create<PlayerData15>("PlayerData15");
		Create<FrontEndScreen>("LocationSearchScreen");
		Create<FrontEndScreen>("MissionScreen");
		FrontEndScreen screen = Create<FrontEndScreen>("LeaderboardScreen", s =>
		{
			foreach (string label in new[] { "RegionLabel", "ScoresLabel", "RankLabel" })
			{
				Child(s.gameObject, label).AddComponent<UILabel>();
			}
			GameObject regions = Child(s.gameObject, "Regions");
			Child(regions, "List").AddComponent<UIScrollableList>();
			GameObject button = Child(regions, "RegionButton");
			Child(button, "Label").AddComponent<UILabel>();
			Child(button, "Star");
			button.AddComponent<RegionButton>();
			regions.AddComponent<SelectableLocationWidget>();
			s.gameObject.AddComponent<LeaderboardScreen>();
		});
		FrontEndStateController controller = Create<FrontEndStateController>("FrontEndStateController");
		Run(0.1f);

		controller.TransitionToNewScreen("LeaderboardScreen");
		UILabel scores = screen.transform.Find("ScoresLabel").GetComponent<UILabel>();
		RunUntil(() => scores.text != string.Empty);
		Assert.Equal("World", screen.transform.Find("RegionLabel").GetComponent<UILabel>().text);
		// Each line is rank, name, two spaces and score, joined by newlines in descending score
		// order.
		Assert.Equal("1. Eve  900\n2. Kim  700\n3. Bob  500", scores.text);
		RegionButton[] buttons = screen.transform.Find("Regions/List").GetComponentsInChildren<RegionButton>();
		// One button per cell that holds scores, labelled with its latitude and longitude band;
		// the default seed location falls in the first.
		Assert.Equal(new[] { "50N-60N 10W-0E", "40S-30S 150E-160E" }, buttons.Select(b => b.GetComponentInChildren<UILabel>().text).ToArray());

		// A tap on London's cell shows its own board; back goes to the world, then to the mission screen.
		Run(0.1f);
		buttons[0].SendMessage("OnPress", true);
		buttons[0].SendMessage("OnPress", false);
		// The wait assumes the label is cleared while the new board loads, so that the assertions
		// below see the cell's scores and not the world's.
		RunUntil(() => scores.text != string.Empty);
		Assert.Equal("50N-60N 10W-0E", screen.transform.Find("RegionLabel").GetComponent<UILabel>().text);
		Assert.Equal("1. Eve  900\n2. Bob  500", scores.text);
		screen.SendMessage("OnBackClicked");
		RunUntil(() => scores.text != string.Empty);
		Assert.Equal("World", screen.transform.Find("RegionLabel").GetComponent<UILabel>().text);
		screen.SendMessage("OnBackClicked");
		Run(0.1f);
		Assert.True(controller.IsAtScreen("MissionScreen"));
	}
}
