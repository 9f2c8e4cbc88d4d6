/*
 * Tests the tutorial mission and the story screens on either side of it. CreateData builds the
 * persistent data objects, a soldier prefab with its five stats, the roster, and a flow controller
 * with its loading screen. One fact skips the pre-mission story into a tutorial setup, and another
 * runs the post-mission story into the front end. The longest fact builds a tutorial mission and
 * walks it through pop-ups, tutorial movies, a pod and extraction, and expects the squad to be
 * deleted at the end. The steps share the helpers RunUntil, TapPopUp, CloseTutorial, Place and
 * Zombie.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J32_TutorialMission : GameTest
{
	// The boot scene's flow with its loading screen, and ExtractionData15's objects the story screens use.
	private static SoldierRoster CreateData()
	{
		GameObject data = new GameObject("ExtractionData");
		data.AddComponent<ExtractionData>();
		Create<R2Settings>("R2Settings", null, data.transform).SetPlayerToken("player-token");
		Create<LocationController>("LocationController", null, data.transform);
		Create<ProfileManager>("ProfileManager", null, data.transform);
		Create<PettyData>("PettyData", null, data.transform);
		Create<AnalyticsTracker>("AnalyticsTracker", null, data.transform);
		Create<TimeData>("TimeData", null, data.transform);
		Engine.RegisterPrefab("Frontend15/MapObjects/ArrowMapObject", new GameObject("ArrowMapObject"));
		// TutorialState hangs off the GameStateDataController object rather than directly off
		// ExtractionData.
		Create<TutorialState>("TutorialState", null, Create<GameStateDataController>("GameState", null, data.transform).transform);
		// PlayerData15 is reset to a fresh profile straight away, before any fact reads it.
		Create<PlayerData15>("PlayerData", null, data.transform).SendMessage("OnResetProfile");
		Create<PlayerPreferences>("PlayerPreferences", null, data.transform);
		Create<MusicManager>("MusicManager", null, data.transform);
		Create<InGameProgressionData>("Progression", null, data.transform);
		Create<DifficultySettings>("Difficulty", null, data.transform);
		MissionSpecController specs = Create<MissionSpecController>("MissionSpecs", null, data.transform);
		// One Exterminate spec is added, with empty enemy and spawn lists.
		Create<MissionSpec>("Exterminate", s =>
		{
			s.m_mode = eMode.EXTERMINATE;
			s.m_enemies = new EnemyProgressionSpec[0];
			s.m_spawnEnemies = new EnemyProgressionSpec[0];
		}, specs.transform);
		Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>(), data.transform);

		GameObject soldier = new GameObject("Soldier");
		// The soldier is built inactive, so SoldierData and the stats wake together once all five
		// stat children exist.
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			// There is one child for each eSoldierStat value from 0 to 4, named after the value
			// and typed to match, and each upgrade progression gets a maxX of 10.
			SoldierStat stat = Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
			stat.m_type = (eSoldierStat)i;
			stat.m_xpToUpgrade.m_maxX = 10;
		}
		soldier.active = true;
		// The cost-per-level table has a single entry of 100.
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => { r.m_soldierPrefab = soldier; r.m_costPerLevel = new[] { 100 }; }, data.transform);

		CreateLoadingScreen(Create<FlowController>("FlowController"));
		// A tenth of a second lets the flow controller and loading screen start before the facts
		// use them.
		Run(0.1f);
		return roster;
	}

	// The flow controller's loading screen.
	private static void CreateLoadingScreen(FlowController flow)
	{
		GameObject loading = new GameObject("LoadingScreenWidget");
		Clips(loading.AddComponent<Animation>(), "MasterFadeIn", "MasterFadeOut");
		Child(loading, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Engine.RegisterPrefab("LoadingScreenWidget", loading);
		// The tip list is empty, and the widget is the same object registered as a prefab just
		// above.
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = loading; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);
	}

	[Fact]
	public void StoryScreenSkipStartsTheTutorialWithTwoEquippedSoldiers()
	{
		CreateData();
		PreMissionStoryScreen story = Create<PreMissionStoryScreen>("PreMissionStoryScreen");
		story.SendMessage("OnSkipClicked");
		// Skip is clicked twice, and the setup is read right afterwards with no run in between.
		story.SendMessage("OnSkipClicked");
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		Assert.Equal(2, setup.GetNumSoldiers());
		Assert.Equal(eMode.TUTORIAL, setup.GetMode());
		// Soldier 0 carries the M60 and SPAS12, soldier 1 the M4A1 and MiniUzi, and the fact also
		// expects the MiniUzi to be owned.
		Assert.Equal(new[] { "M60", "SPAS12" }, new[] { setup.GetSoldier(0).GetPrimaryWeapon(), setup.GetSoldier(0).GetSecondaryWeapon() });
		Assert.Equal(new[] { "M4A1", "MiniUzi" }, new[] { setup.GetSoldier(1).GetPrimaryWeapon(), setup.GetSoldier(1).GetSecondaryWeapon() });
		Assert.True(setup.GetSoldier(1).IsEquipmentOwned("MiniUzi"));
		Assert.Empty(setup.GetLevelSpec().m_pickups);
		// After seven seconds, the last level requested must be LoadLevel.
		Run(7.0f);
		Assert.Equal("LoadLevel", Engine.LevelsRequested.ToArray()[^1]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void AfterTheTutorialTheStoryEndsInTheFrontEndWithTheMetaGameTutorial()
	{
		CreateData();
		FlowController.Instance().LoadPostMissionStory();
		// RunUntil gives the load up to 8 seconds, about 240 frames of 1/30 s.
		Assert.True(RunUntil(() => Engine.LevelsRequested.Contains("Post_Mission_StoryScreen"), 8.0f));
		// [^2..] takes the last two requests: EmptyScene, then the story screen.
		Assert.Equal(new[] { "EmptyScene", "Post_Mission_StoryScreen" }, Engine.LevelsRequested.ToArray()[^2..]);
		PostMissionStoryScreen story = Create<PostMissionStoryScreen>("PostMissionStoryScreen");
		Run(2.0f);
		Assert.True(PettyData.Instance().m_playedThroughTutorial);
		story.SendMessage("OnSkipClicked");
		// Checked straight after the click: the meta-game tutorial message must have found a
		// receiver.
		Assert.DoesNotContain(Engine.Log, line => line.Contains("OnStartMetaGameTutorial has no receiver"));
		Run(7.0f);
		Assert.Equal(new[] { "EmptyScene", "Globe" }, Engine.LevelsRequested.ToArray()[^2..]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	// Steps the game (frozen or not) until the condition holds, at most the given seconds of real frames.
	private static bool RunUntil(System.Func<bool> condition, float seconds)
	{
		// t grows by 1/30 on each pass. The condition is tested before each step, so a condition
		// that already holds returns true without stepping at all.
		for (float t = 0.0f; t < seconds; t += 1.0f / 30.0f)
		{
			if (condition())
			{
				return true;
			}
			Engine.Step(1.0f / 30.0f);
		}
		return false;
	}

	// The boss's pop-up once it shows: taps on it until it has closed, and what it said.
	private static string TapPopUp()
	{
		HudHelpPopUp popup = HudHelpPopUp.Instance();
		// The pop-up gets up to 60 seconds to appear, and its text is read before any tap.
		Assert.True(RunUntil(popup.IsShowing, 60.0f));
		string text = popup.GetComponentInChildren<UILabelTicker>().GetText();
		// Each check sends a press and then asks whether the pop-up has gone, so one tap goes in
		// per frame until it closes, for at most 10 seconds.
		Assert.True(RunUntil(() => { popup.SendMessage("OnPress", true); return !popup.IsShowing(); }, 10.0f));
		return text;
	}

	// A tutorial movie once it shows: which one, then its close.
	private static void CloseTutorial(TutorialWidget tutorials, string movie)
	{
		Assert.True(RunUntil(tutorials.IsShowingTutorial, 10.0f));
		// The movie is found by its instantiated name, which is the movie name followed by
		// "(Clone)".
		Assert.NotNull(GameObject.Find(movie + "(Clone)"));
		tutorials.CloseTutorial();
	}

	[Fact]
	public void TutorialLeadsThroughThePodsToExtractionAndTheSquadIsLostToTheStory()
	{
		CreateMissionScene(eMode.TUTORIAL);
		WorldGrid.Instance().SetReady();
		// the front end's setup for the tutorial, as the story screen makes it
		MissionSpec spec = Create<MissionSpec>("Exterminate", s => { s.m_enemies = new EnemyProgressionSpec[0]; s.m_spawnEnemies = new EnemyProgressionSpec[0]; });
		// The setup gets TUTORIAL mode, the CITY locale, NIGHT and the spec with no enemies.
		CurrentMissionSetup.Instance().Init(0, 0, eLocale.CITY, eMode.TUTORIAL, eTimeOfDay.NIGHT, spec, 1.0f, null, null);
		// AnalyticsTracker hangs off a ProfileManager that is disabled.
		Create<AnalyticsTracker>("AnalyticsTracker", null, Create<ProfileManager>("ProfileManager", p => p.enabled = false).transform);
		Create<TimeData>("TimeData");
		Create<PettyData>("PettyData");
		Create<EnemyUpdateController>("EnemyUpdate");
		Create<ZombieEnemyController>("Zombies");
		SoldierRoster roster = Create<SoldierRoster>("SoldierRoster", r => r.m_soldierPrefab = new GameObject("SoldierModel", typeof(SoldierData)));
		// Resetting the profile fills the roster; squad keeps those soldiers so the end of the
		// fact can check they were destroyed.
		roster.SendMessage("OnResetProfile");
		SoldierData[] squad = roster.m_soldiers.ToArray();
		foreach (SoldierData soldier in squad)
		{
			CurrentMissionSetup.Instance().AddSoldier(soldier);
		}
		// The loading screen helper is reused on the existing flow controller, so the post-mission
		// load can be checked.
		CreateLoadingScreen(FlowController.Instance());
		ZomPodController pods = Create<ZomPodController>("ZomPodController", c =>
		{
			for (int i = 0; i < 2; i++)
			{
				GameObject pod = Child(c.gameObject, "ZomPod" + i);
				// Two pods stand at z 60, at x 0 and 10.
				pod.transform.position = new Vector3(10 * i, 0, 60);
				pod.AddComponent<SphereCollider>();
				pod.AddComponent<Health>();
				pod.AddComponent<ZomPod>();
			}
		});
		TutorialWidget tutorials = CreateTutorialHud();
		LocalSoldierController.Instance().gameObject.AddComponent<Hints>();
		TutorialMode mode = Create<TutorialMode>("Mode");
		Run(0.5f);
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		// Extraction is expected to stay off until the pod steps are done.
		Assert.False(extraction.GetExtractionArea().enabled);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");

		Assert.Equal("TEXT_Tutorial_Lets_Go", TapPopUp());
		Assert.True(RunUntil(tutorials.IsShowingTutorial, 10.0f));
		// The movement tutorial freezes time; two seconds after it closes, the scale is expected
		// back at 1.
		Assert.Equal(0.0f, Time.timeScale);
		CloseTutorial(tutorials, "MovementTutorial");
		Run(2.0f);
		Assert.Equal(1.0f, Time.timeScale);
		// Sending the leader toward z 30 takes him close to the zombie made at z 28, which is
		// expected to open the targeting tutorial.
		PlayerControls.Instance().m_moveTarget = new Vector3(0, 0, 30);
		// a zombie comes near: the shooting tutorial
		ZombieEnemy zombie = Zombie(new Vector3(0, 0, 28));
		CloseTutorial(tutorials, "TargetingTutorial");
		zombie.GetComponent<CanBeShotByPlayer>().Damage(LocalPlayer.Instance().gameObject, 2.0f, true);

		Assert.Equal("TEXT_Tutorial_Kill_First_Pod", TapPopUp());
		// At z 55, the leader stands 5 units short of pod 0.
		Place(0, 55);
		// The first hit on pod 0 is expected to bring the infection hint and the moving targeting
		// tutorial, with extraction still off. The second hit on the same pod brings the all-pods
		// pop-up.
		pods.m_zomPods[0].GetComponent<Health>().Damage(LocalPlayer.Instance().gameObject, 2.0f, true);
		Run(1.0f);
		Assert.Equal("TEXT_Pods_Infection", HintBar.Instance().GetComponentInChildren<UILabelTicker>().GetText());
		CloseTutorial(tutorials, "MovingTargetingTutorial");
		Run(2.0f);
		Assert.False(extraction.GetExtractionArea().enabled);
		pods.m_zomPods[0].GetComponent<Health>().Damage(LocalPlayer.Instance().gameObject, 2.0f, true);
		Assert.Equal("TEXT_Tutorial_All_Pods_Killed", TapPopUp());
		Assert.True(extraction.GetExtractionArea().enabled);
		Run(1.0f);
		Assert.False(HudHelpPopUp.Instance().IsShowing());
		// Back at z 22, the extraction button pop-up is expected to show.
		Place(0, 22);
		Assert.Equal("TEXT_Tutorial_Extraction_Button", TapPopUp());

		// the chopper called and boarded: the squad is written off and the story goes on
		extraction.CallForExtraction(true, true);
		Run(0.1f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		Run(4.0f);
		Assert.True(extraction.IsPlayerExtracted());
		// Four seconds after the landing, the player is extracted but the roster still holds both
		// soldiers; six seconds later, it is expected to be empty.
		Assert.Equal(2, roster.m_soldiers.Count);
		Run(6.0f);
		Assert.Empty(roster.m_soldiers);
		// Unity's == null is true for destroyed objects, so every SoldierData taken from the
		// roster must have been destroyed.
		Assert.All(squad, s => Assert.True(s == null));
		Assert.Equal(0, CurrentMissionSetup.Instance().GetNumSoldiers());
		Assert.True(RunUntil(() => Engine.LevelsRequested.Contains("Post_Mission_StoryScreen"), 8.0f));
		Assert.Equal(new[] { "EmptyScene", "Post_Mission_StoryScreen" }, Engine.LevelsRequested.ToArray()[^2..]);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	// The leader put somewhere and standing there.
	private static void Place(float x, float z)
	{
		LocalPlayer.Instance().transform.position = new Vector3(x, 0, z);
		// The move target is set to the new spot as well, so the player's position and target
		// agree.
		LocalPlayer.Instance().GetComponent<PlayerState>().m_targetMovePosition = LocalPlayer.Instance().transform.position;
	}

	// A zombie as its prefab holds it (see J24).
	private static ZombieEnemy Zombie(Vector3 position)
	{
		return Create<ZombieEnemy>("Zombie", z =>
		{
			GameObject go = z.gameObject;
			go.transform.position = position;
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<SphereCollider>().radius = 0.5f;
			go.AddComponent<Health>();
			go.AddComponent<CanBeShotByPlayer>();
			go.AddComponent<CanBeAttackedByEnemy>();
			go.AddComponent<CharacterSteering>();
			go.AddComponent<Enemy>();
			Clips(Child(go, "Model").AddComponent<Animation>(), "Idle1", "walk", "run", "run_fast", "Attack1", "Attack2", "hit reaction1", "hit reaction2", "hit reaction3");
			// A sight of 20 units easily reaches the leader heading for z 30 from this zombie at z
			// 28.
			Child(go, "Sight").AddComponent<EnemySight>().m_distance = 20.0f;
		});
	}
}
