using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

/// <summary>
/// End-to-end runs of the reinforcement mode: the squad holds off its waves, or is lost in the
/// first one.
/// </summary>
public class J31_ReinforcementMode : GameTest
{
	// The ReinforcementSoldier prefab: a character with steering and animator, and its gun (ReinforcementGun, muzzle, bullets, sounds).
	private static void SoldierPrefab()
	{
		GameObject bullet = new GameObject("Bullet");
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		Engine.RegisterPrefab("Test/Bullet", bullet);
		GameObject go = new GameObject("ReinforcementSoldier");
		// Built inactive so none of its components start before the whole soldier is assembled. It
		// is registered as a prefab before it is switched back on.
		go.active = false;
		AddCharacterParts(go);
		Clips(go.transform.Find("Model").GetComponent<Animation>(), "Run (gun up)", "Run (gun down)", "Strafe left (gun up)", "Strafe right (gun up)", "Idle 1 (gun down)", "Standing firing 1");
		// Two empty animation sets.
		go.AddComponent<CharacterAnimator>().m_animationSets = new[] { new CharacterAnimator.AnimationSet(), new CharacterAnimator.AnimationSet() };
		go.AddComponent<ReinforcementSoldier>();
		GameObject gun = Child(go, "Gun");
		gun.AddComponent<AudioSource>();
		Child(gun, "Muzzle").AddComponent<Animation>().gameObject.AddComponent<Muzzle>();
		Child(gun, "Bullets").AddComponent<BulletManager>().m_bulletPrefab = bullet;
		gun.AddComponent<ReinforcementGun>().m_soundClips = new[] { new AudioClip() };
		Engine.RegisterPrefab("Characters/ReinforcementSoldier", go);
		go.active = true;
	}

	// The reinforcement scene: the mission scene, the mode's spec (3 soldiers, 2 waves of 2), soldier markers and enemy spawners
	// in the grid, the enemy pool, the squad's guns, the drone and the map camera.
	private static LocalPlayer CreateReinforcementScene()
	{
		LocalPlayer soldier = CreateMissionScene(eMode.REINFORCEMENT);
		MissionSpecController specs = Create<MissionSpecController>("MissionSpecs");
		GameObject spec = Child(specs.gameObject, "Reinforcement");
		spec.AddComponent<MissionSpec>().m_mode = eMode.REINFORCEMENT;
		ReinforcementModeSpec mode = spec.AddComponent<ReinforcementModeSpec>();
		// The mode's spec: 2 waves of 2 enemies, spawned 0.5 s apart. The first test asserts these
		// totals.
		mode.m_numOfWaves = new IntLinearProgression(2, 2, 0f, 1f);
		mode.m_numEnemiesPerWaves = new IntLinearProgression(2, 2, 0f, 1f);
		mode.m_timeBetweenSpawns = new FloatLinearProgression(0.5f, 0.5f, 0f, 1f);
		Create<EnemyUpdateController>("EnemyUpdate");
		Create<ZombieEnemyController>("Zombies");
		Create<WarPointParams>("WarPointParams");
		Create<InGameMapCamera>("MapCamera", c => { c.gameObject.AddComponent<Camera>(); c.enabled = false; });
		// Only the first special-weapon slot is stocked. The first test expects this to add no
		// enemies to a wave.
		Create<Drone>("Drone", d => d.enabled = false).m_specialWeaponAmmo = new[] { 1, 0, 0, 0 };
		AddGuns(soldier.gameObject);

		WorldGrid grid = WorldGrid.Instance();
		for (int i = 0; i < 3; i++)
		{
			// One marker per soldier (three in all), at x = -3, 0 and 3 on the line z = 24.
			Child(grid.gameObject, "Marker" + i).AddComponent<ReinforcementSoldierMarker>().transform.position = new Vector3(-3 + 3 * i, 0, 24);
		}
		GameObject gate = Child(grid.gameObject, "Gate");
		for (int i = 0; i < 2; i++)
		{
			EnemySpawner spawner = Child(gate, "Spawner" + i).AddComponent<EnemySpawner>();
			// Spawners sit at x = -4 and 4 on z = 40 and face back, toward the markers at z = 24.
			spawner.transform.position = new Vector3(-4 + 8 * i, 0, 40);
			spawner.SetDirection(Vector3.back);
		}
		EnemySpawnPool pool = Create<EnemySpawnPool>("EnemyPool");
		// Four pooled zombies, enough for 2 waves of 2.
		for (int i = 0; i < 4; i++)
		{
			pool.AddEnemy(PooledZombie(i));
		}
		SoldierPrefab();
		// Called only after the markers, spawners and pool are in the grid.
		grid.SetReady();
		return soldier;
	}

	/// <summary>
	/// Reads the private per-wave enemy count by reflection. If that field is renamed, GetField
	/// returns null and this throws.
	/// </summary>
	private static int EnemiesPerWave(ReinforcementMode mode)
	{
		return (int)typeof(ReinforcementMode).GetField("m_numEnemiesPerWave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mode);
	}

	[Fact]
	public void SoldiersHoldOffTheWavesAndTheSquadIsExtracted()
	{
		CreateReinforcementScene();
		ReinforcementMode mode = Create<ReinforcementMode>("Mode");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		// The counts below are read only after the squad has landed.
		Run(0.5f);
		Assert.Equal(3, mode.GetTotalNumSoldiers());
		Assert.Equal(2, mode.GetTotalNumOfWaves());
		Assert.Equal(2, EnemiesPerWave(mode));	// one special weapon: no extra enemies

		// after the start delay the zombies come in waves from the spawners; the soldiers' guns cut them down
		Run(9.0f);
		// Nine seconds after landing, the start delay is over and the first wave is on.
		Assert.Equal(1, mode.GetWaveNum());
		Assert.Equal("1/2", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		// Sixty seconds is enough for the squad's guns to clear both waves of 2.
		Run(60.0f);
		Assert.Equal(2, mode.GetWaveNum());
		// Once the last wave is done, the label changes from the wave count "1/2" to the
		// wave-complete text.
		Assert.Equal("TEXT_Hud_Msg_Attack_Wave_Complete", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Assert.Equal(3, mode.GetNumSoldiersAlive());

		// the chopper is called in by itself, lands (its animation's event) and takes the squad out
		Run(4.0f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		// Twelve seconds covers the takeoff and the request for the results screen.
		Run(12.0f);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		Assert.True(results.m_teamExtracted);
		Assert.IsType<ExterminationResults>(results.m_modeResults);
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void ASquadLostInTheFirstWaveEndsTheMissionWithItsResults()
	{
		LocalPlayer soldier = CreateReinforcementScene();
		soldier.SetData(new GameObject("SoldierData").AddComponent<SoldierData>());
		CreateTutorialHud();
		Drone.Instance().m_specialWeaponAmmo = new[] { 1, 1, 1, 1 };
		ReinforcementMode mode = Create<ReinforcementMode>("Mode");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
		Assert.Equal(17, EnemiesPerWave(mode));	// four special weapons: 15 extra enemies a wave

		// the squad falls in the first wave and isn't revived: the results come without a chopper, graded on the waves held
		Run(9.0f);
		Assert.Equal(1, mode.GetWaveNum());
		// Full health is 1.0, so a hit of 2.0 kills at once.
		soldier.GetComponent<Health>().Damage(soldier.gameObject, 2.0f, true);
		// Soldier 0 is the leader. Not reviving him ends the mission.
		LocalSoldierController.Instance().SoldierNotRevived(0);
		Run(5.0f);
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		Assert.False(results.m_teamExtracted);
		// Lost during wave 1 of 2, the grade is 1 / 2 = 0.5, compared to 3 decimal places.
		Assert.Equal(0.5f, ((ExterminationResults)results.m_modeResults).GetRewardPercentage(), 3);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
