/*
 * Tests how zombies behave toward soldiers created in the test: they chase and bite a soldier in
 * sight, they do not see one behind a wall, and they respawn after being shot. CreateManagers
 * registers the OnMissionFinished signal before it creates GameStateDataController and
 * InGameProgressionData. It also adds a CurrentMission object with LevelSpec and
 * CurrentMissionSetup. Each test then places a soldier and zombies and lets Run advance time.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J24_Enemies : GameTest
{
	private static void CreateManagers()
	{
		Create<LayerManager>("LayerManager");
		Create<AudioManager>("AudioManager");
		Create<DifficultySettings>("Difficulty");
		Create<EnemyUpdateController>("EnemyUpdate");
		Create<ZombieEnemyController>("Zombies");
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		Create<GameStateDataController>("GameState");
		Create<InGameProgressionData>("Progression");
		GameObject mission = new GameObject("CurrentMission");
		mission.AddComponent<LevelSpec>();
		mission.AddComponent<CurrentMissionSetup>();
	}

	/// <summary>
	/// A Player-layer sphere of radius 0.5 with full health that enemies can attack.
	/// </summary>
	private static LocalPlayer CreateSoldier(Vector3 position)
	{
		return Create<LocalPlayer>("Soldier", p =>
		{
			p.gameObject.layer = LayerMask.NameToLayer("Player");
			p.transform.position = position;
			p.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
			p.gameObject.AddComponent<Health>();
			p.gameObject.AddComponent<CanBeAttackedByEnemy>();
		});
	}

	// A zombie as its prefab holds it: body, health, steering, the animated model and its sight cone.
	private static ZombieEnemy CreateZombie(Vector3 position)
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
			Animation animation = Child(go, "Model").AddComponent<Animation>();
			foreach (string clip in new[] { "Idle1", "walk", "run", "run_fast", "Attack1", "Attack2", "hit reaction1", "hit reaction2", "hit reaction3" })
			{
				animation.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
			}
			// A sight distance of 20 m puts the soldier 8 m ahead in range. It leaves the soldier
			// 40 m away in the respawn test out of range.
			Child(go, "Sight").AddComponent<EnemySight>().m_distance = 20.0f;
		});
	}

	[Fact]
	public void ZombieChasesASoldierInSightAndBitesUntilShotDead()
	{
		CreateManagers();
		LocalPlayer soldier = CreateSoldier(new Vector3(0, 0, 8));
		ZombieEnemy zombie = CreateZombie(Vector3.zero);
		Health soldierHealth = soldier.GetComponent<Health>();

		// Within 4 s the zombie has closed to under 3 m and bitten the soldier.
		Run(4.0f);
		Assert.True(zombie.IsAttacking());
		Assert.True(Vector3.Distance(zombie.transform.position, soldier.transform.position) < 3.0f);
		Assert.True(soldierHealth.GetHealth() < 1.0f);

		// shot dead, the zombie leaves the field and stops biting
		zombie.GetComponent<CanBeShotByPlayer>().Damage(soldier.gameObject, 2.0f, true);
		Assert.False(zombie.gameObject.active);
		// Health is recorded right after the kill, and it must not change over the next second.
		float health = soldierHealth.GetHealth();
		Run(1.0f);
		Assert.Equal(health, soldierHealth.GetHealth());
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void ZombieDoesNotSeeASoldierBehindAWall()
	{
		CreateManagers();
		LocalPlayer soldier = CreateSoldier(new Vector3(0, 0, 8));
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerMask.NameToLayer("World");
		wall.transform.position = new Vector3(0, 0, 4);
		// A wall 6 wide, 4 high and 1 thick centred at z = 4 lies across the line from the zombie
		// at the origin to the soldier at z = 8.
		wall.AddComponent<BoxCollider>().size = new Vector3(6, 4, 1);
		ZombieEnemy zombie = CreateZombie(Vector3.zero);

		Run(2.0f);
		Assert.False(zombie.IsAttacking());
		// After 2 s the soldier is still at the full 1.0.
		Assert.Equal(1.0f, soldier.GetComponent<Health>().GetHealth());
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// Zombies shot dead come back at their spawn points, out of the camera's view, while the level's respawn budget lasts.
	[Fact]
	public void ShotZombiesRespawnWhileTheLevelAllowsIt()
	{
		CreateManagers();
		EnemyUpdateController.Instance().Init(1.0f, 5);
		LocalPlayer soldier = CreateSoldier(new Vector3(0, 0, 40));
		// It is tagged MainCamera so that it counts as the camera whose view the respawn avoids.
		Create<Camera>("Camera", c => { c.gameObject.tag = "MainCamera"; c.transform.position = new Vector3(60, 0, -10); });
		ZombieEnemy[] zombies = { CreateZombie(new Vector3(-4, 0, 0)), CreateZombie(new Vector3(4, 0, 0)) };
		Run(0.5f);

		foreach (ZombieEnemy zombie in zombies)
		{
			zombie.GetComponent<CanBeShotByPlayer>().Damage(soldier.gameObject, 2.0f, true);
		}
		// Both zombies go inactive as soon as they are shot.
		Assert.DoesNotContain(zombies, z => z.gameObject.active);
		Run(3.0f);
		// After 3 s, at least one of them is active again.
		Assert.Contains(zombies, z => z.gameObject.active);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
