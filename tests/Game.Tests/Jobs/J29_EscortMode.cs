using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J29_EscortMode : GameTest
{
	// The Escortee prefab: a character with its steering and animator, a gun (EscortGun, muzzle, bullets), and the
	// action flag the bunker's extraction area takes it out of the world by.
	private static void EscorteePrefab()
	{
		GameObject bullet = new GameObject("Bullet");
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		Engine.RegisterPrefab("Test/Bullet", bullet);
		GameObject go = new GameObject("Escortee");
		// The escortee is built inactive so its components wake only when complete, after it is
		// registered as the prefab.
		go.active = false;
		AddCharacterParts(go);
		Clips(go.transform.Find("Model").GetComponent<Animation>(), "Run (gun up)", "Run (gun down)", "Strafe left (gun up)", "Strafe right (gun up)", "Idle 1 (gun down)", "Standing firing 1");
		// Two animation sets are filled in, both left at their defaults.
		go.AddComponent<CharacterAnimator>().m_animationSets = new[] { new CharacterAnimator.AnimationSet(), new CharacterAnimator.AnimationSet() };
		go.AddComponent<CanPerformAction>().m_wantingAction = true;
		go.AddComponent<Escortee>();
		GameObject gun = Child(go, "Gun");
		gun.AddComponent<AudioSource>();
		Child(gun, "Muzzle").AddComponent<Animation>().gameObject.AddComponent<Muzzle>();
		Child(gun, "Bullets").AddComponent<BulletManager>().m_bulletPrefab = bullet;
		gun.AddComponent<EscortGun>();
		Engine.RegisterPrefab("Characters/Escortee", go);
		go.active = true;
	}

	// The escort scene: the mission scene, the bunker room at the end of the route, the map camera and enemy controller.
	private static LocalPlayer CreateEscortScene(int escortees)
	{
		LocalPlayer soldier = CreateMissionScene(eMode.ESCORT);
		CurrentMissionSetup.Instance().GetLevelSpec().m_numEscortees = escortees;
		// The mission scene's own extraction area is switched off; the escort ends at the
		// bunker's.
		GameObject.Find("ExtractionArea").active = false;
		WorldGrid grid = WorldGrid.Instance();
		GameObject bunker = Child(grid.gameObject, "Bunker");
		GameObject area = Child(bunker, "ExtractionArea");
		// The trigger is 10×4×10 around z = 60, and the safe point at z = 62 lies inside it.
		area.transform.position = new Vector3(0, 0, 60);
		area.AddComponent<BoxCollider>().isTrigger = true;
		((BoxCollider)area.collider).size = new Vector3(10, 4, 10);
		GameObject safePoint = Child(area, "SafePoint");
		safePoint.transform.position = new Vector3(0, 0, 62);
		area.AddComponent<ExtractionArea>().m_safePoint = safePoint.transform;
		// The bunker is switched off while its WorldGridBlock is added, so the block wakes with
		// m_spec already set.
		bunker.active = false;
		bunker.AddComponent<WorldGridBlock>().m_spec = bunker.AddComponent<WorldGridBlockSpec>();
		bunker.active = true;
		grid.m_escortEndBlocks.Add(bunker.GetComponent<WorldGridBlock>());
		Create<InGameMapCamera>("MapCamera", c => { c.gameObject.AddComponent<Camera>(); c.enabled = false; });
		Create<EnemyUpdateController>("EnemyUpdate");
		EscorteePrefab();
		// The grid is marked ready only after the end block and the escortee prefab are in place.
		grid.SetReady();
		return soldier;
	}

	// The mode sets the clients down on the squad's spot (the squad still aboard); the squad steps out beside them and the chopper lands.
	private static EscortMode StartEscort(LocalPlayer soldier)
	{
		// The soldier's collider is off while the mode sets the clients down on his spot. After
		// one 1/30 s step he moves 2 units aside and the collider comes back.
		soldier.collider.enabled = false;
		EscortMode mode = Create<EscortMode>("Mode");
		Engine.Step(1.0f / 30.0f);
		soldier.transform.position += new Vector3(2, 0, 0);
		soldier.collider.enabled = true;
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
		return mode;
	}

	[Fact]
	public void ClientsLedToTheBunkerAreSavedAndTheMissionEnds()
	{
		LocalPlayer soldier = CreateEscortScene(2);
		EscortMode mode = StartEscort(soldier);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Escortee)).Length);
		Assert.Equal("2/2", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);

		// the clients wait until the squad moves, then the leader heads for the bunker and the other follows
		soldier.rigidbody.velocity = new Vector3(0, 0, 1);
		Run(20.0f);
		Assert.Equal(2, mode.GetNumCiviliansSaved());
		// The results come 6 s after the last client is saved.
		Run(6.0f);
		RescueResults results = (RescueResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(2, results.m_numSaved);
		// With 2 of 2 saved the result is GOLD; the test with a lost client gets SILVER with 1 of
		// 2.
		Assert.Equal(eModeResult.GOLD, results.GetResult(false));
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	// A level that names its client but leaves the escortee count at zero still sets one client down with the squad
	[Fact]
	public void ALevelNamingItsClientWithoutACountStillEscortsOne()
	{
		LocalPlayer soldier = CreateEscortScene(0);
		// The named client is the registered Escortee prefab, added before the mode is created.
		CurrentMissionSetup.Instance().GetLevelSpec().m_specificCivilians.Add((GameObject)Resources.Load("Characters/Escortee", typeof(GameObject)));
		StartEscort(soldier);
		Assert.Single(Object.FindObjectsOfType(typeof(Escortee)));
		Assert.Equal("1/1", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void ALostClientIsReportedAndTheOtherFightsOnToTheBunkerForASilver()
	{
		LocalPlayer soldier = CreateEscortScene(2);
		EscortMode mode = StartEscort(soldier);
		soldier.rigidbody.velocity = new Vector3(0, 0, 1);
		Run(1.0f);

		// the leading client is shot dead: the squad hears of it and the follower takes the lead
		Escortee leader = GameObject.Find("Escortee(Clone)").GetComponent<Escortee>();
		leader.GetComponent<Health>().Damage(null, 2.0f, false);
		Run(0.1f);
		Assert.Equal("TEXT_Hud_Msg_A_Client_Killed", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);
		Assert.Equal("1/2", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);

		// an enemy standing in the way: the client's gun shoots at it
		Escortee client = GameObject.Find("Escortee(Clone)1").GetComponent<Escortee>();
		GameObject enemy = new GameObject("Zombie");
		enemy.layer = LayerMask.NameToLayer("Enemy");
		// The zombie stands 8 units ahead of the surviving client, in its path.
		enemy.transform.position = new Vector3(0, 0, client.transform.position.z + 8);
		enemy.AddComponent<SphereCollider>().radius = 0.5f;
		enemy.AddComponent<Rigidbody>().useGravity = false;
		enemy.AddComponent<Health>();
		enemy.AddComponent<CanBeShotByPlayer>();
		enemy.AddComponent<Enemy>();
		EnemyUpdateController.Instance().AddUpdateInRangeCallback(enemy, () => { });
		EnemyUpdateController.Instance().AddOwnedRoundRobinCallback(enemy, () => { });
		Run(3.0f);
		Assert.True(enemy.GetComponent<Health>().GetHealth() < 1.0f);
		// The zombie is switched off so it no longer blocks the route to the bunker.
		enemy.active = false;

		Run(20.0f);
		Assert.Equal(1, mode.GetNumCiviliansSaved());
		Run(6.0f);
		RescueResults results = (RescueResults)CurrentMissionResults.Instance().m_modeResults;
		Assert.Equal(1, results.m_numSaved);
		Assert.Equal(eModeResult.SILVER, results.GetResult(false));
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
