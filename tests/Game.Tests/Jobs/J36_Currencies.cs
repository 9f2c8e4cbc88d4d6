/*
 * Checks PlayerData15's currency rules and GameCurrencyController's prompt to buy more. CreateData
 * puts the data objects under one ExtractionData parent, resets the profile and creates the
 * currency controller. The first test spends credits and gold within and beyond the balance. The
 * second checks which stage credits survive completing or quitting a stage, and that adjustments
 * stop at zero.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J36_Currencies : GameTest
{
	// The data objects of ExtractionData15 the currencies use, and the IAP dialogs' GameCurrencyController.
	private static PlayerData15 CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		new GameObject("ProfileManager").AddComponent<ProfileManager>();
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		PlayerData15 player = Create<PlayerData15>("PlayerData", null, data.transform);
		// The reset gives a fresh profile, which the first test expects to hold 5 research points.
		player.SendMessage("OnResetProfile");

		FrontEndScene.CreateGameCurrency();
		Run(0.1f);
		return player;
	}

	private static string ConfirmMessage()
	{
		return GameObjectUtils.GetChildComponent<UILabel>(GameCurrencyController.Instance().transform, "MessageLabel").text;
	}

	[Fact]
	public void SpendingCreditsAndGoldTakesThemOrAsksToBuyMore()
	{
		PlayerData15 player = CreateData();
		Assert.Equal(5, player.GetNumResearchPoints());
		Assert.False(GameCurrencyController.Instance().IsShowing());

		player.AwardCredits(100);
		Assert.True(GameCurrencyController.Instance().SpendCredits(30, "Tower"));
		Assert.Equal(70, player.GetNumCredits());

		// Spending 500 of 70 fails, leaves the balance alone and opens the dialog with the
		// more-credits text key.
		Assert.False(GameCurrencyController.Instance().SpendCredits(500, "Tower"));
		Assert.Equal(70, player.GetNumCredits());
		Assert.True(GameCurrencyController.Instance().IsShowing());
		Assert.Equal("TEXT_Purchase_More_Credits", ConfirmMessage());
		GameCurrencyController.Instance().SendMessage("OnRejectGotoIAPClicked");
		Assert.False(GameCurrencyController.Instance().IsShowing());

		player.AwardZomberries(10, "Test");
		// 10 − 4 leaves 6. Spending 7 of 6 then fails and asks for more gold.
		Assert.True(GameCurrencyController.Instance().SpendZomberries(4, "Heal"));
		Assert.Equal(6, player.GetNumZomberries());
		Assert.False(GameCurrencyController.Instance().SpendZomberries(7, "Heal"));
		Assert.Equal(6, player.GetNumZomberries());
		Assert.Equal("TEXT_Purchase_More_Gold", ConfirmMessage());
		Assert.False(player.IsGoldFoulPlay());
	}

	[Fact]
	public void StageCreditsAreKeptOnlyWhenTheStageIsCompleted()
	{
		PlayerData15 player = CreateData();
		player.AwardCredits(40);
		player.SendMessage("OnScenarioComplete");
		player.AwardCredits(25);
		// Completion keeps the 40, and the 25 awarded afterwards belong to the new stage: 65 in
		// total.
		Assert.Equal(65, player.GetNumCredits());

		// a spend or a negative adjustment takes the stage's credits first
		player.SpendCredits(5, "Fuel");
		player.AdjustCredits(-30);
		// The spend of 5 and the adjustment of −30 use up the stage's 25 before reaching the kept
		// 40: 65 − 35 = 30.
		Assert.Equal(30, player.GetNumCredits());
		player.AwardCredits(25);
		// Quitting drops the 25 awarded since, leaving the kept 30.
		player.SendMessage("OnQuitScenario");
		Assert.Equal(30, player.GetNumCredits());

		player.AdjustZomberries(-3);
		// Adjustments below zero stop at zero: research points go 5 − 9 to 0, not −4.
		player.AdjustResearchPoints(-9);
		Assert.Equal(0, player.GetNumZomberries());
		Assert.Equal(0, player.GetNumResearchPoints());
	}
}
