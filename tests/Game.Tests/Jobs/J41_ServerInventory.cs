/*
 * Checks PlayerInventory's sync with a local R2Server. CreateData builds the ExtractionData
 * hierarchy with a reset profile, and ReadFromServer reconciles balances. Awards and spends go out
 * as purchase and consume calls. When InventoryParams enforces local values, research points
 * missing on the server are pushed up and tracked as a mismatch; when it does not, the server's
 * zero balance replaces the local one. R2User name registration is checked for trimming, one
 * request at a time, names taken on another device and empty names.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J41_ServerInventory : GameTest
{
	// ExtractionData15's objects the inventory talks to, with R2Settings pointed at the server stand-in.
	private static PlayerData15 CreateData(R2Server server, bool enforceLocal)
	{
		// Both the main and the BI URL point at the server, so inventory calls and tracked events
		// both land in its Calls and Tracked lists.
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.BI_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<LocationController>("LocationController");
		Create<R2TimeSync>("R2TimeSync");
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<InventoryParams>("InventoryParams", p => p.m_enforceLocalValues = enforceLocal, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		PlayerData15 player = Create<PlayerData15>("PlayerData", null, data.transform);
		// Resets the profile before PlayerInventory is created, so the starting balances are the
		// ones compared with the server.
		player.SendMessage("OnResetProfile");
		Create<PlayerInventory>("PlayerInventory");
		Run(0.1f);
		return player;
	}

	[Fact]
	public void BalancesAreSentToTheServerOrTakenFromIt()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		PlayerData15 player = CreateData(server, true);

		// Credits awarded are queued for the server; the client's research points (5 at the start) are missing there and are sent up.
		player.AwardCredits(70);
		PlayerInventory.Instance().ReadFromServer();
		RunUntil(() => PlayerInventory.Instance().HasSynced());
		Assert.False(PlayerInventory.Instance().IsTransactionsWaiting());
		Assert.Contains(server.Calls, c => c.Path == "/v1/inventory/purchase" && c.Body.Contains("\"Credits\":70"));
		Assert.Contains(server.Calls, c => c.Path == "/v1/inventory/purchase" && c.Body.Contains("\"ResearchPoints\":5"));
		Assert.Contains(server.Tracked, t => t["type"] == "InventoryMismatch" && t["AddingResearchPointsToServer"] == "5");
		Assert.Equal(5, player.GetNumResearchPoints());

		// Spending is reported to the server as a consume.
		player.SpendCredits(20, "Test");
		RunUntil(() => !PlayerInventory.Instance().IsTransactionsWaiting());
		Assert.Contains(server.Calls, c => c.Path == "/v1/inventory/consume" && c.Body.Contains("\"Credits\":20"));
		// 70 awarded minus 20 spent.
		Assert.Equal(50, player.GetNumCredits());
	}

	[Fact]
	public void ServerBalanceWinsWhenLocalValuesAreNotEnforced()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		PlayerData15 player = CreateData(server, false);

		PlayerInventory.Instance().ReadFromServer();
		RunUntil(() => PlayerInventory.Instance().HasSynced());
		// The fresh server holds no research points, and with local values not enforced that 0
		// replaces the client's starting balance.
		Assert.Equal(0, player.GetNumResearchPoints());
		Assert.DoesNotContain(server.Calls, c => c.Path == "/v1/inventory/purchase" && c.Body.Contains("\"ResearchPoints\":5"));
	}

	[Fact]
	public void UserNameIsRegisteredAndATakenOrEmptyNameIsRefused()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		R2User user = new GameObject("R2User").AddComponent<R2User>();

		R2User.eStatus? status = null;
		// True means the request went out; the body check below shows the trailing newline is
		// trimmed before sending.
		Assert.True(user.RegisterUserName("Alice\n", s => status = s));
		// A second registration while the first is pending is refused at once.
		Assert.False(user.RegisterUserName("Other", s => { }));
		RunUntil(() => status != null);
		Assert.Equal(R2User.eStatus.OK, status);
		Assert.Contains("\"name\":\"Alice\"", server.Calls.Last().Body);

		// The same name from another device is taken; an empty name is an error.
		string device = SystemInfo.deviceUniqueIdentifier;
		SystemInfo.deviceUniqueIdentifier = "another-device";
		try
		{
			status = null;
			// Lower case still collides with Alice, so the taken-name check ignores case.
			user.RegisterUserName("alice", s => status = s);
			RunUntil(() => status != null);
			Assert.Equal(R2User.eStatus.NAME_TAKEN, status);

			status = null;
			user.RegisterUserName("\n", s => status = s);
			RunUntil(() => status != null);
			Assert.Equal(R2User.eStatus.ERROR, status);
		}
		finally
		{
			// SystemInfo is static, so the real id is put back even if an assertion fails.
			SystemInfo.deviceUniqueIdentifier = device;
		}
	}
}
