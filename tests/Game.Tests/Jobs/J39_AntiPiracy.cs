/*
 * Checks what a copy flagged by AntiPiracy does: a credits purchase through GooglePlayStore fails
 * at once, leaving the busy dialog hidden and no IABAndroidManager object, and PiracyScreen opens
 * a single URL and requests a quit between 9 and 12 seconds in.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J39_AntiPiracy : GameTest
{
	[Fact]
	public void APirateCopyIsRefusedPurchasesAndTheStoreIsNeverAsked()
	{
		Assert.True(AntiPiracy.IsPirateCopy());

		Create<InAppPurchaseParams>("InAppPurchaseParams");
		GooglePlayStore store = Create<GooglePlayStore>("GooglePlayStore");
		GameObject busy = new GameObject("BusyDialogRoot");
		Child(busy, "BusyDialog").AddComponent<UILabel>();
		Child(busy, "Spinner");
		Child(busy, "IAPTransactionSuccess");
		busy.AddComponent<BusyDialog>();
		Run(0.1f);

		// Stays null unless the callback runs, so the Assert.False below also proves Buy answered
		// before any frame ran.
		bool? paid = null;
		store.Buy(Purchases.eProduct.CREDITS_PACK_1, (product, success) => paid = success, "Credits", 100);
		Assert.False(paid);
		Run(0.5f);
		Assert.False(busy.active);
		Assert.Null(GameObject.Find("IABAndroidManager"));
	}

	[Fact]
	public void PiracyScreenSendsThePlayerToTheStoreAndQuitsOnce()
	{
		Create<PiracyScreen>("PiracyScreen");
		Run(9.0f);
		Assert.False(Engine.QuitRequested);
		Run(3.0f);
		Assert.True(Engine.QuitRequested);
		Assert.Equal(new[] { "http://www.gamestudio.example" }, Engine.OpenedURLs.ToArray());
	}
}
