/*
 * Runs BossMode on the older boss level, which has one soldier. CreateBossScene builds the whole
 * level. ClosePopUp and PopUpText handle the help pop-up, which freezes the game while it shows.
 * One fact kills Subject 88, clears the zombies, shoots the credits and follows the story screens
 * through to the boss pay. The other empties the soldier's guns so an ammo pickup appears, then
 * lets him die and checks that the level is requested again with his money unchanged.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J30_BossMode : GameTest
{
	// The boss level (older generation: a lone soldier, no squad controller or revive panel): the mission scene, the old GameData,
	// help pop-up, guns, office door, spawners and pool, Subject 88 on his way points, the credits and the mode with safe points and ammo.
	private static void CreateBossScene()
	{
		LocalPlayer soldier = CreateMissionScene(eMode.BOSS);
		// The death fact expects this name to be the level requested again after the restart.
		Engine.LoadedLevelName = "BossLevel";
		GameObject data = new GameObject("GameData");
		// GameData is built inactive, so on activation its components wake with their PlayerData,
		// MissionData and LoadScene children already in place.
		data.active = false;
		data.AddComponent<GameData>();
		Child(data, "PlayerData").AddComponent<PlayerData>();
		GameObject missions = Child(data, "MissionData");
		missions.AddComponent<MissionData>();
		Child(missions, "Spec").AddComponent<MissionSpec>();
		Child(data, "LoadScene").AddComponent<LoadScene>();
		data.active = true;

		GameObject popUp = new GameObject("HudHelpPopUp");
		Clips(popUp.AddComponent<Animation>(), "FadeUp");
		Child(popUp, "Text").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>().m_animateWhenPaused = true;
		popUp.AddComponent<HudHelpPopUp>();
		new GameObject("ViewObjectCamera").AddComponent<ViewObjectCamera>();
		Create<EnemyUpdateController>("EnemyUpdate");
		Create<ZombieEnemyController>("Zombies");
		Create<WarPointParams>("WarPointParams");
		Create<InGameMapCamera>("MapCamera", c => { c.gameObject.AddComponent<Camera>(); c.enabled = false; });
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		// The camera looks down at (0, 0, 20), where the on-screen ammo pickup stands; the
		// off-screen one at x 200 is outside its view.
		camera.transform.position = new Vector3(0, 20, 10);
		camera.transform.LookAt(new Vector3(0, 0, 20));
		// Clips hold ten rounds and the soldier starts with 30, and ApplySpec is sent only after
		// both fields are set.
		AddGuns(soldier.gameObject, ammo => { ammo.m_clipSize = 10; ammo.m_startAmmo = 30; ammo.SendMessage("ApplySpec"); });
		soldier.gameObject.AddComponent<Hints>();
		soldier.SetData(new GameObject("SoldierData").AddComponent<SoldierData>());
		// This level runs without the squad controller, so the one found in the mission scene is
		// destroyed.
		Object.Destroy(Object.FindObjectOfType(typeof(LocalSoldierController)));

		WorldGrid grid = WorldGrid.Instance();
		GameObject door = Child(grid.gameObject, "OfficeDoor");
		door.transform.position = new Vector3(0, 0, 60);
		Child(door, "Panel").AddComponent<BoxCollider>();
		door.AddComponent<SlidingDoor>();
		for (int i = 0; i < 2; i++)
		{
			// Two spawners stand at x −10 and 10, z 30, both facing back; the fight fact expects
			// zombies to come in pairs.
			EnemySpawner spawner = Child(grid.gameObject, "Spawner" + i).AddComponent<EnemySpawner>();
			spawner.transform.position = new Vector3(-10 + 20 * i, 0, 30);
			spawner.SetDirection(Vector3.back);
		}
		EnemySpawnPool pool = Create<EnemySpawnPool>("EnemyPool");
		// The pool holds four zombies. The fight fact counts 2 early on and 4 once the boss is
		// wounded.
		for (int i = 0; i < 4; i++)
		{
			pool.AddEnemy(PooledZombie(i));
		}

		Create<AIController>("AI");
		// The way points sit on the two safe points at x ±15 and on the boss's starting spot in
		// the centre.
		foreach (Vector3 point in new[] { new Vector3(-15, 0, 45), new Vector3(0, 0, 45), new Vector3(15, 0, 45) })
		{
			new GameObject("WayPoint").AddComponent<AIWayPoint>().transform.position = point;
		}
		Create<SoldierEnemy>("Subject88", b =>
		{
			GameObject go = b.gameObject;
			go.transform.position = new Vector3(0, 0, 45);
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<SphereCollider>().radius = 0.5f;
			go.AddComponent<Health>();
			go.AddComponent<CanBeShotByPlayer>();
			go.AddComponent<CanBeAttackedByEnemy>();
			go.AddComponent<Enemy>();
			go.AddComponent<AIWayPointTracker>();
			b.m_animatedChild = Child(go, "Model").AddComponent<Animation>();
			Clips(b.m_animatedChild, "Walk (gun down)", "Run (gun up)", "Strafe left (gun up)", "Strafe right (gun up)", "Standing firing 1", "die forward", "die backwards");
			// The boss can see only 5 units ahead.
			Child(go, "Sight").AddComponent<EnemySight>().m_distance = 5.0f;
		});

		Create<CreditsManager>("Credits", c =>
		{
			c.m_signCamera = Child(c.gameObject, "SignCamera");
			c.m_playerShootingPosition = Child(c.gameObject, "ShootingPosition").transform;
			// There are two credits, Code and Art, each with its own camera spot, and the fight
			// fact shoots them in turn.
			foreach (string role in new[] { "Code", "Art" })
			{
				GameObject credit = Child(c.gameObject, role);
				credit.AddComponent<Health>();
				credit.AddComponent<CanBeShotByPlayer>();
				Clips(Child(credit, "Model").AddComponent<Animation>(), "Death_SR");
				ShootableCredit shootable = credit.AddComponent<ShootableCredit>();
				shootable.m_roleString = role;
				shootable.m_creditString = "Team " + role;
				shootable.m_cameraPosition = Child(credit, "Camera").transform;
			}
		});

		grid.SetReady();
		Create<BossMode>("BossMode", m =>
		{
			// The safe points are at x −15 and 15. With the soldier at x −15, the boss is expected
			// to end up past x 5, toward the east point.
			m.m_bossSafePointGO = new[] { Child(m.gameObject, "SafeWest"), Child(m.gameObject, "SafeEast") };
			m.m_bossSafePointGO[0].transform.position = new Vector3(-15, 0, 45);
			m.m_bossSafePointGO[1].transform.position = new Vector3(15, 0, 45);
			m.m_spawnTarget = Child(m.gameObject, "SpawnTarget");
			// Neither pickup is expected in play at first; once ammo runs out, only AmmoOffScreen
			// is expected to appear.
			Child(m.gameObject, "AmmoOnScreen").AddComponent<AmmoPickup>().transform.position = new Vector3(0, 0, 20);
			Child(m.gameObject, "AmmoOffScreen").AddComponent<AmmoPickup>().transform.position = new Vector3(200, 0, 20);
		});
	}

	// Taps the help pop-up until it has closed (the first tap may only hurry the text).
	private static void ClosePopUp()
	{
		// Taps at most three times, half a second apart, and stops as soon as the pop-up no longer
		// shows; a pop-up that isn't showing gets no tap.
		for (int i = 0; i < 3 && HudHelpPopUp.Instance().IsShowing(); i++)
		{
			HudHelpPopUp.Instance().SendMessage("OnPress", true);
			Run(0.5f);
		}
	}

	private static string PopUpText()
	{
		return HudHelpPopUp.Instance().GetComponentInChildren<UILabelTicker>().GetText();
	}

	[Fact]
	public void BossIsKilledTheCreditsAreShotAndTheStoryFollows()
	{
		CreateBossScene();
		Run(1.0f);
		// One second in, hints and the office door are expected to be disabled; the door is
		// enabled only after the boss dies.
		Assert.False(LocalPlayer.Instance().GetComponent<Hints>().enabled);
		Assert.False(((SlidingDoor)Object.FindObjectOfType(typeof(SlidingDoor))).enabled);

		// after a few seconds the briefing stops the game until it is closed; then the osprey lands and the fight begins
		Run(3.5f);
		Assert.True(HudHelpPopUp.Instance().IsShowing());
		Assert.Equal("Change of plan, we've located Subject 88. Take him out!", PopUpText());
		// A time scale of 0 is the freeze, and closing the pop-up must set it back to 1.
		Assert.Equal(0.0f, Time.timeScale);
		ClosePopUp();
		Assert.Equal(1.0f, Time.timeScale);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(1.0f);
		Assert.True(GameState.Instance().HasStarted());

		// the boss runs for the safe point furthest from the squad; zombies come from the spawners in pairs
		LocalPlayer.Instance().transform.position = new Vector3(-15, 0, 30);
		Run(5.0f);
		SoldierEnemy boss = (SoldierEnemy)Object.FindObjectOfType(typeof(SoldierEnemy));
		// With the soldier at x −15, past x 5 means the boss has run for the east safe point.
		Assert.True(boss.transform.position.x > 5.0f);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(ZombieEnemy)).Length);

		// early in the fight he takes half damage; wounded, he brings in more zombies
		Health bossHealth = boss.GetComponent<Health>();
		boss.GetComponent<CanBeShotByPlayer>().Damage(LocalPlayer.Instance().gameObject, 0.5f, true);
		// The range expects roughly a quarter of full health gone from a 0.5 hit taken at half.
		Assert.InRange(bossHealth.GetHealth(), 0.65f, 0.75f);
		Run(2.5f);
		// Two and a half seconds after the wound, the zombie count doubles from 2 to 4.
		Assert.Equal(4, Object.FindObjectsOfType(typeof(ZombieEnemy)).Length);

		// shot dead, Subject 88 is gone; the office door opens up and the hero achievement is given
		boss.GetComponent<CanBeShotByPlayer>().Damage(LocalPlayer.Instance().gameObject, 10.0f, true);
		// A 10.0 hit is far more than his health, so he is expected to be gone at once, before any
		// run.
		Assert.False(boss.gameObject.active);
		foreach (ZombieEnemy zombie in Object.FindObjectsOfType(typeof(ZombieEnemy)))
		{
			// Every remaining zombie is killed, so the pop-up, door and achievement are checked
			// with the area clear.
			zombie.GetComponent<CanBeShotByPlayer>().Damage(LocalPlayer.Instance().gameObject, 2.0f, true);
		}
		Run(3.5f);
		Assert.Equal("Well done! Subject 88 has been neutralized!", PopUpText());
		Assert.True(((SlidingDoor)Object.FindObjectOfType(typeof(SlidingDoor))).enabled);
		// PlayerPrefs is read with 0 as the default, so a 1 means the achievement was written.
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement_HERO", 0));
		ClosePopUp();
		Run(6.0f);
		Assert.Empty(Object.FindObjectsOfType(typeof(ZombieEnemy)));

		// the credits are shot one by one, then the thanks; the story screens follow with the boss pay
		int money = GameData.GetPlayerData().GetMoney();
		// Each credit takes a 1.0 hit and then twenty seconds to play out before the next one is
		// shot.
		foreach (ShootableCredit credit in Object.FindObjectsOfType(typeof(ShootableCredit)))
		{
			credit.GetComponent<CanBeShotByPlayer>().Damage(LocalPlayer.Instance().gameObject, 1.0f, true);
			Run(20.0f);
		}
		Assert.Equal("Thank you for playing.", GameObject.Find("SecondaryMessage").GetComponent<SpriteText>().Text);
		Run(20.0f);
		Assert.Equal("Congratulations, you've done it! Let's carry on and clean this mess up.", PopUpText());
		ClosePopUp();
		Run(0.5f);
		// The boss pay is 20000 on top of the money held before the credits.
		Assert.Equal(money + 20000, GameData.GetPlayerData().GetMoney());
		// Exactly these two loads, in this order, and nothing else.
		Assert.Equal(new[] { "EmptyScene", "StoryScreens" }, Engine.LevelsRequested.ToArray());
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	// Out of ammo with no pickup about, one out of the camera's view is put out; killed, the squad gets the level again.
	[Fact]
	public void EmptyGunsBringAnAmmoPickupAndDeathRestartsTheLevel()
	{
		CreateBossScene();
		Run(4.5f);
		// FindObjectOfType returns only active objects, so null means neither pickup is out while
		// the soldier still has ammo.
		Assert.Null(Object.FindObjectOfType(typeof(AmmoPickup)));
		ClosePopUp();
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(1.0f);

		LocalPlayer.Instance().GetComponent<PlayerGunManager>().RemoveAllAmmo();
		Run(0.1f);
		// Assert.Single fails if the on-screen pickup appeared as well.
		Assert.Equal("AmmoOffScreen", ((AmmoPickup)Assert.Single(Object.FindObjectsOfType(typeof(AmmoPickup)))).name);

		int money = GameData.GetPlayerData().GetMoney();
		LocalPlayer.Instance().GetComponent<Health>().Damage(null, 2.0f, false);
		Run(0.1f);
		Assert.Equal("YOU ARE DEAD!", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);
		Run(2.5f);
		// 2.5 seconds after the death message, nothing has been loaded yet; one more second brings
		// EmptyScene and then BossLevel.
		Assert.Empty(Engine.LevelsRequested);
		Run(1.0f);
		Assert.Equal(new[] { "EmptyScene", "BossLevel" }, Engine.LevelsRequested.ToArray());
		Assert.True(GameData.GetPlayerData().WasMissionRestarted());
		// A restart must neither charge nor pay the player.
		Assert.Equal(money, GameData.GetPlayerData().GetMoney());
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
