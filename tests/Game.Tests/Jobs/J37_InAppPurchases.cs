using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J37_InAppPurchases : GameTest
{
	// The store objects (the product list is the game's own, under src/Resources) and a busy dialog as the front end holds them.
	private BusyDialog CreateStore(R2Server server)
	{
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
		Assert.Equal(Purchases.eProduct.NUM_PRODUCTS, Purchases.GetProductEnum("mystery_pack"));

		// The store reports a paid purchase with its receipt: the game asks its server, which verifies no receipt.
		busy.StartBeingBusy("Please wait...");
		IABAndroidManager.SimulatePurchaseSucceededForTest("credits_pack_1", "{\"orderId\":\"1\"}", "c2lnbmF0dXJl");
		RunUntil(() => server.Calls.Any(c => c.Path.Contains("/payment/verification")) && !busy.gameObject.active);

		R2Call call = server.Calls.Single(c => c.Path.Contains("/payment/verification"));
		Assert.Equal("POST", call.Method);
		Assert.Contains("\"android_market\"", call.Body);
		Assert.Contains("c2lnbmF0dXJl", call.Body);
		Assert.Contains(FlurryBinding.loggedEvents, e => e.name == "IAP VALIDATION False");
		Assert.Equal("TEXT_Store_Fail", GameObjectUtils.GetChildComponent<UILabel>(busy.transform, "BusyDialog").text);
	}
}
