using UnityEngine;
using Xunit;

namespace GameTests;

/// <summary>
/// Drives the mission results end to end: the data objects and the results scene are built in code,
/// the engine is stepped, and labels, currencies and the roster are checked.
/// </summary>
public class J35_Results : GameTest
{
	// ExtractionData15's objects the results use (a soldier model of 5 stats, 1000 XP a level), the IAP dialogs and the flow.
	private static SoldierRoster CreateData()
	{
		// The data objects created with data.transform are parented under this one, as they are in
		// the scene.
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<R2Settings>("R2Settings");
		Create<LocationController>("LocationController");
		Create<ProfileManager>("ProfileManager");
		Create<PettyData>("PettyData");
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<GameStateDataController>("GameState", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Create<MetaGameParams>("MetaGameParams", null, data.transform);
		// The profile is reset before the tests read or award any currency.
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		// Both ends of m_deadSoldierPerLevel are 20, so it gives the same value at every level.
		Create<CalbemexParams>("CalbemexParams", c => { c.m_deadSoldierPerLevel.m_minY = 20; c.m_deadSoldierPerLevel.m_maxY = 20; }, data.transform);
		Create<WarPointParams>("WarPointParams", null, data.transform);
		// An empty clip list leaves the audio manager nothing to play.
		Create<GeneralAudioManager>("Audio", a => a.m_clips = new GeneralAudioManager.Clip[0], data.transform);
		Create<PlayerPreferences>("PlayerPreferences");
		Create<MusicManager>("MusicManager");
		Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>());
		Create<CurrentMissionResults>("CurrentMissionResults");

		GameObject soldier = FrontEndScene.CreateSoldierPrefab();
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100, 150 }; }, data.transform);

		FrontEndScene.CreateGameCurrency();

		FlowController flow = Create<FlowController>("FlowController");
		GameObject loading = new GameObject("LoadingScreenWidget");
		MissionScene.Clips(loading.AddComponent<Animation>(), "MasterFadeIn", "MasterFadeOut");
		Child(loading, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = loading; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);
		// One 0.1 s step lets the new components run their startup before the tests use them.
		Run(0.1f);
		return roster;
	}

	private static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	private static GameObject Button(GameObject parent, string name, GameObject target, string function)
	{
		GameObject button = Child(parent, name);
		UIButtonMessage message = button.AddComponent<UIButtonMessage>();
		message.target = target;
		message.functionName = function;
		return button;
	}

	// A gold button: spends its gold, then sends its function to the target.
	private static GameObject GoldButton(GameObject parent, string name, GameObject target, string function)
	{
		GameObject button = Child(parent, name);
		Label(button, "GreenZomberriesLabel");
		ZomberriesButton zomberries = button.AddComponent<ZomberriesButton>();
		zomberries.m_target = target;
		zomberries.m_functionName = function;
		return button;
	}

	private static GameObject Prefab(GameObject prefabs, string name)
	{
		GameObject prefab = Child(prefabs, name);
		// Inactive templates do not run their own scripts; only the copies made from them do.
		prefab.active = false;
		return prefab;
	}

	// The ResultsScreen15 scene: the screen, its list, war points label, continue button and its panel and widget prefabs.
	private static ResultsScreen15 CreateResultsScreen()
	{
		GameObject screen = new GameObject("ResultsScreen");
		// The screen stays inactive until every child is in place, so its components wake only
		// once the children they look up exist.
		screen.active = false;
		GameObject prefabs = Child(screen, "Prefabs");
		Prefab(prefabs, "RescueResults").AddComponent<RescueResultsPanel>();
		GameObject civilian = Prefab(prefabs, "CivilianResultsWidget");
		civilian.AddComponent<CivilianResultWidget>();
		Label(Child(civilian, "SuccessState"), "CivilianLabel");
		Label(Child(civilian, "FailState"), "CivilianLabel");
		GameObject medal = Prefab(prefabs, "MissionResultMedal");
		MedalPanel medalPanel = medal.AddComponent<MedalPanel>();
		medalPanel.m_failed = Child(medal, "Failed");
		medalPanel.m_silver = Child(medal, "Silver");
		medalPanel.m_gold = Child(medal, "Gold");
		GameObject rewards = Prefab(prefabs, "RewardsPanel");
		rewards.AddComponent<RewardsPanel>();
		rewards.AddComponent<MissionRewardsWidget>();
		foreach (string label in new[] { "CreditsLabel", "ResearchLabel", "R2Label" })
		{
			Label(rewards, label);
		}
		GameObject soldiers = Prefab(prefabs, "SoldierResultsPanel");
		soldiers.AddComponent<SoldierResultsPanel>();
		Child(soldiers, "ChooseSoldiersFateState");
		Child(soldiers, "TrainingScreen").AddComponent<ResultsSoldierTrainingScreen>();
		GameObject widget = Prefab(prefabs, "SoldierResultWidget");
		widget.AddComponent<Animation>();
		widget.AddComponent<SoldierResultWidget>();
		Label(widget, "NameLabel");
		Label(widget, "XPLabel");
		Child(widget, "HealthBar").AddComponent<UISlider>();
		GameObject kia = Child(widget, "KIAState");
		GoldButton(kia, "ReviveButton", widget, "OnReviveClicked");
		Button(kia, "AbandonButton", widget, "OnAbandonClicked");
		GameObject mia = Child(widget, "MIAState");
		GoldButton(mia, "ExtractButton", widget, "OnExtractClicked");
		Button(mia, "AbandonButton", widget, "OnAbandonClicked");
		Button(widget, "LevelUp", widget, "OnLevelUpClicked");
		Child(widget, "AliveState");
		Child(widget, "ReviveParticle");
		GoldButton(widget, "HealButton", widget, "OnHealClicked");
		prefabs.AddComponent<ScenePrefabContainer>();

		Child(screen, "List").AddComponent<ListWidget>();
		Button(screen, "ContinueButton", screen, "OnContinueClicked").AddComponent<BoxCollider>();
		Label(screen, "WarPointsLabel").gameObject.AddComponent<UILabelNumberTicker>();
		ResultsScreen15 results = screen.AddComponent<ResultsScreen15>();
		screen.active = true;
		return results;
	}

	private static SoldierResultWidget[] Widgets()
	{
		// FindObjectsOfType finds only active objects, so the inactive template is never counted.
		return System.Array.ConvertAll(Object.FindObjectsOfType(typeof(SoldierResultWidget)), o => (SoldierResultWidget)o);
	}

	private static SoldierResultWidget WidgetOf(SoldierData soldier)
	{
		// Widgets are matched by their NameLabel, so soldier names must differ. This returns null
		// until that soldier's widget exists.
		return System.Array.Find(Widgets(), w => GameObjectUtils.GetChildComponent<UILabel>(w.transform, "NameLabel").text == soldier.GetName());
	}

	private static void Click(Component parent, string button)
	{
		// A missing path makes Find return null, and the test then fails with a
		// NullReferenceException.
		parent.transform.Find(button).gameObject.SendMessage("OnClick");
	}

	private static bool Active(Component parent, string child)
	{
		return parent.transform.Find(child).gameObject.active;
	}

	// Steps the engine until the condition holds (or fails the test after the given time).
	private static void RunUntil(System.Func<bool> condition, float seconds)
	{
		// The condition is checked before each 0.1 s step, so a condition that already holds runs
		// no step. The limit counts those steps, not wall time.
		for (float t = 0.0f; !condition(); t += 0.1f)
		{
			Assert.True(t < seconds, "timed out");
			Run(0.1f);
		}
	}

	[Fact]
	public void RescueResultsShowTheirPanelsThenTheSoldierIsHealedAndLevelledAndTheGameGoesBackToTheFrontEnd()
	{
		SoldierRoster roster = CreateData();
		SoldierData soldier = roster.CreateNewSoldier(0, -1);
		PlayerData15 player = PlayerData15.Instance();
		// The heal later takes 10 of these 15 gold, leaving the 5 checked after it.
		player.AwardZomberries(15, "Test");
		int credits = player.GetNumCredits();
		int research = player.GetNumResearchPoints();
		CurrentMissionSetup.Instance().m_rewards = new MissionRewards { m_credits = 10, m_researchPoints = 4 };
		CurrentMissionResults results = CurrentMissionResults.Instance();
		// Unlike the other test's RescueResults(0, 1) with false, this mission ends in the gold
		// medal.
		results.MissionFinished(new RescueResults(1, 1), true);
		// The 0.5 comes back as the health bar and the 1500 as the XP label. War points go from
		// 2000 to 3500 as the XP ticks in.
		results.AddSoldierResult(soldier, 0.5f, 1500, 3);
		ResultsScreen15 screen = CreateResultsScreen();

		// the rescue panel: the scientist saved earns war points, then the gold medal
		RunUntil(() => Object.FindObjectOfType(typeof(CivilianResultWidget)) != null, 1.0f);
		CivilianResultWidget civilian = (CivilianResultWidget)Object.FindObjectOfType(typeof(CivilianResultWidget));
		Assert.False(Active(civilian, "FailState"));
		Assert.Equal("TEXT_Civilian", civilian.transform.Find("SuccessState/CivilianLabel").GetComponent<UILabel>().text);
		RunUntil(() => Object.FindObjectOfType(typeof(MedalPanel)) != null, 8.0f);
		MedalPanel medal = (MedalPanel)Object.FindObjectOfType(typeof(MedalPanel));
		Assert.True(medal.m_gold.active);
		Assert.False(medal.m_failed.active);
		Assert.Equal(2000, screen.GetWarPoints());
		Assert.Equal("2,000", screen.transform.Find("WarPointsLabel").GetComponent<UILabel>().text);

		// the rewards panel counts up the mission's rewards
		RunUntil(() => Object.FindObjectOfType(typeof(MissionRewardsWidget)) != null, 6.0f);
		// After the widget appears, 2.5 s gives the count-up time to reach its final values.
		Run(2.5f);
		MissionRewardsWidget rewards = (MissionRewardsWidget)Object.FindObjectOfType(typeof(MissionRewardsWidget));
		Assert.Equal("10,000", rewards.transform.Find("CreditsLabel").GetComponent<UILabel>().text);
		Assert.Equal("4", rewards.transform.Find("ResearchLabel").GetComponent<UILabel>().text);

		// the soldier's widget: its animation's events tick his health down and his XP up; he can level up and be healed for gold
		RunUntil(() => WidgetOf(soldier) != null, 6.0f);
		SoldierResultWidget widget = WidgetOf(soldier);
		Assert.True(Active(widget, "AliveState"));
		// The widget's Animation has no clips, so the events it would fire are sent by hand.
		widget.SendMessage("StartHealthTicking");
		widget.SendMessage("StartXPTicking");
		Run(5.0f);
		Assert.Equal("1,500", widget.transform.Find("XPLabel").GetComponent<UILabel>().text);
		Assert.Equal(1500, soldier.GetAvailableXP());
		Assert.Equal(3500, screen.GetWarPoints());
		Assert.True(Active(widget, "LevelUp"));
		Assert.Equal(0.5f, widget.transform.Find("HealthBar").GetComponent<UISlider>().sliderValue, 2);
		Assert.True(Active(widget, "HealButton"));
		Click(widget, "HealButton");
		Run(3.0f);
		Assert.Equal(5, player.GetNumZomberries());
		Assert.Equal(1.0f, widget.transform.Find("HealthBar").GetComponent<UISlider>().sliderValue);

		// continue: the results are applied once, and the front end is loaded
		RunUntil(() => Active(screen, "ContinueButton"), 3.0f);
		Click(screen, "ContinueButton");
		// A second ApplyResults must not pay twice: credits end at +10, not +20.
		results.ApplyResults();
		Assert.Equal(1.0f, soldier.GetHealth());
		Assert.Equal(credits + 10, player.GetNumCredits());
		Assert.Equal(research + 4, player.GetNumResearchPoints());
		Assert.Equal(3500, player.GetPoints());
		// Applying the results clears the mission's rewards.
		Assert.Null(CurrentMissionSetup.Instance().m_rewards);
		Run(7.0f);
		// Only the last two requested levels are compared, so earlier loads do not matter. The
		// front end is reached through EmptyScene.
		Assert.Equal(new[] { "EmptyScene", "Globe" }, Engine.LevelsRequested.ToArray()[^2..]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void DownAndMissingSoldiersAreRevivedOrExtractedForGoldOrElseAbandoned()
	{
		SoldierRoster roster = CreateData();
		SoldierData revived = roster.CreateNewSoldier(0, -1);
		SoldierData abandoned = roster.CreateNewSoldier(0, -1);
		SoldierData missing = roster.CreateNewSoldier(0, -1);
		revived.KillSoldier();
		abandoned.KillSoldier();
		PlayerData15 player = PlayerData15.Instance();
		// The revive and the extract take 40 of the 45 gold together, leaving 5, which is too few
		// for a third revive.
		player.AwardZomberries(45, "Test");
		int credits = player.GetNumCredits();
		CurrentMissionSetup.Instance().m_rewards = new MissionRewards { m_credits = 10 };
		CurrentMissionResults results = CurrentMissionResults.Instance();
		results.MissionFinished(new RescueResults(0, 1), false);
		// The two killed soldiers report health -1. The missing one's 0.6 is the health he keeps
		// after extraction.
		results.AddSoldierResult(revived, -1.0f, 0, 0);
		results.AddSoldierResult(abandoned, -1.0f, 0, 0);
		results.AddSoldierResult(missing, 0.6f, 0, 0);
		ResultsScreen15 screen = CreateResultsScreen();

		RunUntil(() => Object.FindObjectOfType(typeof(MedalPanel)) != null, 8.0f);
		Assert.True(((MedalPanel)Object.FindObjectOfType(typeof(MedalPanel))).m_failed.active);
		// All three widgets must appear, so the limit is longer than for a single panel.
		RunUntil(() => Widgets().Length == 3, 15.0f);
		Assert.True(Active(WidgetOf(revived), "KIAState"));
		Assert.True(Active(WidgetOf(missing), "MIAState"));
		Assert.Equal("TEXT_Soldier_MissingInAction", WidgetOf(missing).transform.Find("XPLabel").GetComponent<UILabel>().text);

		Click(WidgetOf(revived), "KIAState/ReviveButton");
		Click(WidgetOf(missing), "MIAState/ExtractButton");
		Assert.Equal(5, player.GetNumZomberries());
		Assert.False(revived.IsDead());
		// not enough gold for the third: refused, the gold dialog asks to buy more, and he is abandoned
		Click(WidgetOf(abandoned), "KIAState/ReviveButton");
		Assert.Equal(5, player.GetNumZomberries());
		Assert.True(GameCurrencyController.Instance().IsShowing());
		Assert.True(abandoned.IsDead());
		Click(WidgetOf(abandoned), "KIAState/AbandonButton");
		Run(3.0f);
		Assert.Equal("TEXT_Soldier_Revived", WidgetOf(revived).transform.Find("XPLabel").GetComponent<UILabel>().text);
		Assert.Equal("TEXT_Soldier_Extracted", WidgetOf(missing).transform.Find("XPLabel").GetComponent<UILabel>().text);

		RunUntil(() => Active(screen, "ContinueButton"), 3.0f);
		Click(screen, "ContinueButton");
		Assert.False(revived.IsDead());
		Assert.Equal(1.0f, revived.GetHealth());
		Assert.Equal(0.6f, missing.GetHealth());
		Assert.NotNull(roster.FindSoldierByName(missing.GetName()));
		Assert.Null(roster.FindSoldierByName(abandoned.GetName()));
		// The failed mission's 10 reward credits are not given.
		Assert.Equal(credits, player.GetNumCredits());
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
