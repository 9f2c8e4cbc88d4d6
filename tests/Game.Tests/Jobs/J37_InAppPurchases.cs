using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

/// <summary>
/// Store product data, server receipt verification, and the starter-pack offer screen against a
/// local R2Server.
/// </summary>
public class J37_InAppPurchases : GameTest
{
	// The store objects (the product list is the game's own, under src/Resources) and a busy dialog as the front end holds them.
	private BusyDialog CreateStore(R2Server server)
	{
		// The URL and tokens point the game at the local server. The "dev" token matches the one
		// the server was started with.
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		Create<InAppPurchaseParams>("InAppPurchaseParams");
		Create<Purchases>("Purchases");
		Create<GooglePlayStore>("GooglePlayStore");
		GameObject busy = new GameObject("BusyDialogRoot");
		Child(busy, "BusyDialog").AddComponent<UILabel>();
		Child(busy, "Spinner");
		Child(busy, "IAPTransactionSuccess");
		BusyDialog dialog = busy.AddComponent<BusyDialog>();
		Run(0.1f);
		return dialog;
	}

	[Fact]
	public void ProductListIsReadAndAPaidReceiptIsRefusedByTheServer()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		BusyDialog busy = CreateStore(server);

		Purchases purchases = Purchases.Instance();
		Assert.NotNull(purchases);
		Assert.Equal("credits_pack_1", purchases.GetProductID(Purchases.eProduct.CREDITS_PACK_1));
		Assert.Equal("Credits Pack 1", purchases.GetProductTitle(Purchases.eProduct.CREDITS_PACK_1));
		Assert.Equal(0.99f, purchases.GetProductPrice(Purchases.eProduct.CREDITS_PACK_1), 3);
		// An unknown product ID maps to NUM_PRODUCTS, the value past the last product.
		Assert.Equal(Purchases.eProduct.NUM_PRODUCTS, Purchases.GetProductEnum("mystery_pack"));

		// The store reports a paid purchase with its receipt: the game asks its server, which verifies no receipt.
		busy.StartBeingBusy("Please wait...");
		// The signature argument must reach the server unchanged; the request body is checked for
		// it below.
		IABAndroidManager.SimulatePurchaseSucceededForTest("credits_pack_1", "{\"orderId\":\"1\"}", "c2lnbmF0dXJl");
		// The test waits both for the call and for the busy dialog to close, so the failure label
		// is final.
		RunUntil(() => server.Calls.Any(c => c.Path.Contains("/payment/verification")) && !busy.gameObject.active);

		R2Call call = server.Calls.Single(c => c.Path.Contains("/payment/verification"));
		Assert.Equal("POST", call.Method);
		Assert.Contains("\"android_market\"", call.Body);
		Assert.Contains("c2lnbmF0dXJl", call.Body);
		Assert.Contains(FlurryBinding.loggedEvents, e => e.name == "IAP VALIDATION False");
		Assert.Equal("TEXT_Store_Fail", GameObjectUtils.GetChildComponent<UILabel>(busy.transform, "BusyDialog").text);
	}

	// The starter pack's screen over the store, a profile and the front end, shown as the front end shows it.
	private SpecialOfferScreen ShowOfferScreen(R2Server server, out SpecialOfferData offer, out FrontEndStateController controller)
	{
		CreateStore(server);
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker");
		Create<GameStateDataController>("GameStateDataController");
		Create<TimeData>("TimeData");
		Create<PlayerData15>("PlayerData15").SendMessage("OnResetProfile");
		// The starter pack's 30 gold, 50 credits and 7 research points are the amounts checked
		// after a paid buy.
		offer = Create<SpecialOfferData>("SpecialOfferData", o => o.m_starterPack = new SpecialOfferData.OfferDetails { m_productID = Purchases.eProduct.OFFER_PACK_2, m_gold = 30, m_credits = 50, m_rp = 7 });
		Create<FrontEndScreen>("LocationSearchScreen");
		Create<FrontEndScreen>("MissionScreen");
		SpecialOfferScreen screen = Create<SpecialOfferScreen>("SpecialOfferScreen", s => s.gameObject.AddComponent<FrontEndScreen>());
		controller = Create<FrontEndStateController>("FrontEndStateController");
		Run(0.1f);
		controller.TransitionToNewScreen("SpecialOfferScreen");
		Run(0.1f);
		return screen;
	}

	private static int[] Goods()
	{
		PlayerData15 player = PlayerData15.Instance();
		// The order is gold, credits, research points, matching the offer's amounts in the checks.
		return new[] { player.GetNumZomberries(), player.GetNumCredits(), player.GetNumResearchPoints() };
	}

	// The anti-piracy check stays in force here, so the buy is refused before any payment: nothing is given; "no thanks" marks the offer seen.
	[Fact]
	public void AnUnpaidStarterPackGivesNothingAndNoThanksMarksItSeen()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		SpecialOfferScreen screen = ShowOfferScreen(server, out SpecialOfferData offer, out FrontEndStateController controller);
		int[] before = Goods();

		screen.SendMessage("OnBuyClicked");
		RunUntil(() => controller.IsAtScreen("MissionScreen"));
		Assert.True(controller.IsAtScreen("MissionScreen"));
		Assert.Equal(before, Goods());
		// A refused buy leaves the offer waiting; only "no thanks" or a paid buy clears it.
		Assert.True(offer.IsOfferWaiting());

		controller.TransitionToNewScreen("SpecialOfferScreen");
		Run(0.1f);
		screen.SendMessage("OnNoThanksClicked");
		Run(0.1f);
		Assert.True(controller.IsAtScreen("MissionScreen"));
		Assert.False(offer.IsOfferWaiting());
		Assert.Equal(before, Goods());
	}

	// No purchase gets past the anti-piracy check here, so the test answers the buy as the store does after a paid one: the offer's goods exactly.
	[Fact]
	public void APaidStarterPackGivesTheOffersGoods()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		SpecialOfferScreen screen = ShowOfferScreen(server, out SpecialOfferData offer, out FrontEndStateController controller);
		int[] before = Goods();

		// PurchaseCallback is private and is reached by reflection. If its name or (product, bool)
		// parameters change, GetMethod returns null and Invoke throws.
		typeof(SpecialOfferScreen).GetMethod("PurchaseCallback", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { Purchases.eProduct.OFFER_PACK_2, true });
		Run(0.1f);
		Assert.True(controller.IsAtScreen("MissionScreen"));
		Assert.Equal(new[] { before[0] + 30, before[1] + 50, before[2] + 7 }, Goods());
		Assert.False(offer.IsOfferWaiting());
	}
}
