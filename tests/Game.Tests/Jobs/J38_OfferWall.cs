using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J38_OfferWall : GameTest
{
	private static void RunUntil(Func<bool> done, float seconds = 10.0f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Step(1.0f / 30.0f);
			System.Threading.Thread.Sleep(5);
		}
	}

	[Fact]
	public void OfferWallShowsLoadingAndFlipsBetweenItsPages()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "dev"; s.GAME_TOKEN = "game"; });
		Create<InAppPurchaseParams>("InAppPurchaseParams", p => p.m_offerWallStartPage = 2);
		GameObject wall = new GameObject("OfferWall");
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
		// (The request itself needs the device's MAC address from Java, which the stand-in's bridge does not give: Device.GetMacAddressNice.)
		// "More" flips to the first page, where the support button is hidden.
		list.SendMessage("GetMoreOffers");
		Assert.False(list.m_supportButton.active);
		Assert.True(list.m_moreOffersButton.active);
	}
}
