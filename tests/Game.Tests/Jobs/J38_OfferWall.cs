/*
 * Checks the offer wall against a local R2Server. OfferWallList shows a loading message, requests
 * a page of offers and fills a grid with items cloned from a prefab, and OfferManager puts offers
 * into slots. The first test checks the request's path and query, and the flip to the first page.
 * The second serves three offers, one with an icon that cannot be downloaded, and checks the
 * items' texts, accepting an offer and filling the slots.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J38_OfferWall : GameTest
{
	[Fact]
	public void OfferWallShowsLoadingAndFlipsBetweenItsPages()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		// The dev token matches the one the server was started with, and "game" becomes part of
		// the request path.
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		Create<InAppPurchaseParams>("InAppPurchaseParams", p => p.m_offerWallStartPage = 2);
		GameObject wall = new GameObject("OfferWall");
		// The wall is built inactive so the list's fields are set before it wakes.
		wall.active = false;
		wall.AddComponent<SRUIGrid>();
		OfferWallList list = wall.AddComponent<OfferWallList>();
		list.m_offerWallItem = new GameObject("OfferItem");
		list.m_moreOffersButton = new GameObject("MoreButton");
		list.m_supportButton = new GameObject("SupportButton");
		list.m_offerwallMessage = new GameObject("Message").AddComponent<UILabel>();
		wall.active = true;

		list.GetOffers();
		Assert.Equal("TEXT_Loading_Loading", list.m_offerwallMessage.text);
		Assert.True(list.m_supportButton.active);
		// The server holds no offers, so once loading ends the message is the no-offers text.
		RunUntil(() => list.m_offerwallMessage.text != "TEXT_Loading_Loading");
		Assert.Equal("TEST_OfferWall_NoOffers", list.m_offerwallMessage.text);
		R2Call call = server.Calls.Single(c => c.Path.EndsWith("/offer_walls.json"));
		// The path carries the game token and the device's unique identifier.
		Assert.Equal("/v3/apps/game/users/" + SystemInfo.deviceUniqueIdentifier + "/offer_walls.json", call.Path);
		Assert.Equal("2", call.Query["page"]);
		Assert.Equal("", call.Query["mac_address"]);
		Assert.Equal("phone", call.Query["platform_type"]);
		// A signature must be sent, but its value is not checked.
		Assert.False(string.IsNullOrEmpty(call.Query["sig"]));
		// "More" flips to the first page, where the support button is hidden.
		list.SendMessage("GetMoreOffers");
		Assert.False(list.m_supportButton.active);
		Assert.True(list.m_moreOffersButton.active);
	}

	// The item prefab with the children OfferWallListItem fills in.
	private static GameObject OfferItemPrefab()
	{
		GameObject item = new GameObject("OfferItem");
		foreach (string label in new[] { "TitleLabel", "EarnLabel", "CostLabel", "Description" })
		{
			Child(item, label).AddComponent<UILabel>();
		}
		Child(item, "GameImage").AddComponent<MeshRenderer>();
		Child(item, "SmallBackground").AddComponent<UISprite>();
		item.AddComponent<OfferWallListItem>();
		return item;
	}

	[Fact]
	public void OffersFromTheServerBecomeItemsAndSlotsAndAnOfferWithoutIconIsLeftOut()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		System.IO.Directory.CreateDirectory(m_dataPath);
		string icon = System.IO.Path.Combine(m_dataPath, "icon.png");
		// A three-byte file stands in for the icon and is served by file URL. The third offer
		// points at an address nobody serves, so its icon download fails.
		System.IO.File.WriteAllBytes(icon, new byte[] { 1, 2, 3 });
		string iconUrl = new Uri(icon).AbsoluteUri;
		// The sixth argument decides free or paid: 0 gives the free label and 199 the paid one.
		server.AddOffer("Tap Farm", "Acme", "http://offers.test/farm", iconUrl, "Grow a farm", 0, 25);
		server.AddOffer("Gem Quest", "Acme", "http://offers.test/gems", iconUrl, "Find gems", 199, 40);
		server.AddOffer("No Icon", "Acme", "http://offers.test/none", "http://offers.test/none.png", "Lost", 0, 5);
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		// With prices turned off, the paid item's cost label is still filled in but hidden.
		Create<InAppPurchaseParams>("InAppPurchaseParams", p => { p.m_offerWallStartPage = 2; p.m_enableOfferWallPrices = false; });
		GameObject wall = new GameObject("OfferWall");
		wall.active = false;
		SRUIGrid grid = wall.AddComponent<SRUIGrid>();
		OfferWallList list = wall.AddComponent<OfferWallList>();
		list.m_offerWallItem = OfferItemPrefab();
		list.m_moreOffersButton = new GameObject("MoreButton");
		list.m_supportButton = new GameObject("SupportButton");
		list.m_offerwallMessage = new GameObject("Message").AddComponent<UILabel>();
		wall.active = true;

		list.GetOffers();
		// Only two items appear and the icon error is logged, so the offer with no icon is left
		// out.
		RunUntil(() => wall.transform.childCount == 2 && Engine.Log.Any(l => l.StartsWith("Error downloading offer icon")));
		OfferWallListItem[] items = wall.GetComponentsInChildren<OfferWallListItem>();
		Assert.Equal(new[] { "Tap Farm", "Gem Quest" }, items.Select(i => Label(i, "TitleLabel").text).ToArray());
		Assert.Equal(new[] { "TEXT_OfferWall_Free", "TEXT_OfferWall_Paid" }, items.Select(i => Label(i, "CostLabel").text).ToArray());
		Assert.Equal("Find gems", Label(items[1], "Description").text);
		Assert.False(Label(items[1], "CostLabel").gameObject.active);
		// The message is hidden once items are shown.
		Assert.False(list.m_offerwallMessage.gameObject.active);
		items[1].SendMessage("AcceptOffer");
		Assert.Contains("http://offers.test/gems", Engine.OpenedURLs);

		// The first page shows no descriptions.
		list.SendMessage("GetMoreOffers");
		// The wait is for both a second request and a rebuilt grid of two items.
		RunUntil(() => server.Calls.Count(c => c.Path.EndsWith("/offer_walls.json")) == 2 && wall.GetComponentsInChildren<OfferWallListItem>().Length == 2);
		Assert.All(wall.GetComponentsInChildren<OfferWallListItem>(), i => Assert.Equal("", Label(i, "Description").text));

		// OfferManager puts the offers with an icon into its free slots.
		GameObject[] slots = Enumerable.Range(0, 3).Select(i => { GameObject slot = new GameObject("Slot" + i); slot.AddComponent<MeshRenderer>(); return slot; }).ToArray();
		OfferManager manager = Create<OfferManager>("OfferManager", m => m.m_offerSlots = slots);
		manager.Refresh();
		// The two offers with an icon fill the first two slots. The extra 0.2 seconds would let a
		// third show if it were going to.
		RunUntil(() => slots[1].active);
		Run(0.2f);
		Assert.Equal(new[] { true, true, false }, slots.Select(s => s.active).ToArray());
		// The texture takes the icon file's name without its extension.
		Assert.Equal("icon", slots[0].GetComponent<MeshRenderer>().material.mainTexture.name);
	}

	private static UILabel Label(OfferWallListItem item, string name)
	{
		return item.transform.Find(name).GetComponent<UILabel>();
	}
}
