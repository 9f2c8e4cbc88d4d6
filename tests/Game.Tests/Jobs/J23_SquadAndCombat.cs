/*
 * Exercises a soldier's automatic gun and the grenade launcher against enemies built in the test
 * itself. CreateSoldierWithGun and CreateEnemy build the shooter and its targets, and
 * GrenadePrefab builds plain and cluster grenades. Each Run call advances simulated time, so the
 * gun, the reload and the grenades act between the assertions. The first test follows one clip
 * through firing, the automatic reload and a wall that blocks the line of fire. The second throws
 * one plain grenade and then a cluster grenade, whose spawned grenades are counted by name.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J23_SquadAndCombat : GameTest
{
	// The mission's managers: layers, the world grid that holds bullets and grenades, sounds and stats.
	private static void CreateManagers()
	{
		Create<LayerManager>("LayerManager");
		Create<WorldGrid>("WorldGrid");
		Create<AudioManager>("AudioManager");
		Create<StatsData>("StatsData");
		Create<AnalyticsTracker>("Analytics");
	}

	/// <summary>
	/// A kinematic sphere of radius 0.5 on the Enemy layer with full health. The two test methods
	/// show that both gunfire and grenade blasts damage it.
	/// </summary>
	private static GameObject CreateEnemy(Vector3 position)
	{
		GameObject enemy = new GameObject("Zombie");
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = position;
		enemy.AddComponent<SphereCollider>().radius = 0.5f;
		enemy.AddComponent<Rigidbody>().isKinematic = true;
		enemy.AddComponent<Health>();
		enemy.AddComponent<CanBeShotByPlayer>();
		enemy.AddComponent<CanBeDamagedByExplosion>();
		return enemy;
	}

	// A soldier facing +z holding an automatic gun (spec, muzzle, bullet pool), as the soldier creator builds one.
	private static LocalAutomaticGun CreateSoldierWithGun(out PlayerState state)
	{
		GameObject soldier = new GameObject("Soldier");
		soldier.layer = LayerMask.NameToLayer("Player");
		soldier.AddComponent<Health>();
		soldier.AddComponent<CanBeAttackedByEnemy>();
		state = soldier.AddComponent<PlayerState>();

		GameObject bullet = new GameObject("Bullet");
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		Engine.RegisterPrefab("Test/Bullet", bullet);

		return Create<LocalAutomaticGun>("MP5", gun =>
		{
			// A clip size of 4 is what the later numbers rest on: 4 rounds are loaded after
			// ApplySpec, and four shots empty the clip.
			gun.gameObject.AddComponent<AutomaticGunSpec>().m_clipSize = 4;
			gun.gameObject.AddComponent<AudioSource>();
			Child(gun.gameObject, "Muzzle").AddComponent<Animation>().gameObject.AddComponent<Muzzle>();
			Child(gun.gameObject, "Bullets").AddComponent<BulletManager>().m_bulletPrefab = bullet;
		}, soldier.transform);
	}

	[Fact]
	public void GunShootsAVisibleTargetDeadAndReloadsFromSpareAmmo()
	{
		CreateManagers();
		PlayerState state;
		LocalAutomaticGun gun = CreateSoldierWithGun(out state);
		// ApplySpec is sent before GunAmmo is read, so the clip and spare counts below already
		// reflect this spec.
		gun.SendMessage("ApplySpec");
		GunAmmo ammo = gun.GetComponent<GunAmmo>();
		Assert.Equal(4, ammo.GetAmmo());
		// 4 loaded plus 196 spare makes 200 rounds held in all.
		Assert.Equal(196, ammo.GetSpareAmmoRemaining());

		GameObject enemy = CreateEnemy(new Vector3(0, 0, 10));
		state.m_target = enemy;
		// Health starts at 1.0, as the full-health checks further down show, so any hit in these
		// 0.6 s lowers it.
		Run(0.6f);
		Health health = enemy.GetComponent<Health>();
		Assert.True(health.GetHealth() < 1.0f);
		Assert.True(ammo.GetAmmo() < 4);

		Run(3.0f);
		Assert.True(health.IsDead());
		// the four shots emptied the clip; the automatic reload refills it from the spare ammo
		Assert.Equal(0, ammo.GetAmmo());
		Assert.True(ammo.IsReloading());
		// The target is cleared so no new shots start during the reload. After it, the clip holds
		// 4 again and the spare count drops from 196 to 192.
		state.m_target = null;
		Run(3.5f);
		Assert.Equal(4, ammo.GetAmmo());
		Assert.Equal(192, ammo.GetSpareAmmoRemaining());

		// a wall between the soldier and the next target stops the shooting
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerMask.NameToLayer("World");
		wall.transform.position = new Vector3(0, 0, 5);
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
		// The wall's box spans x -2..2 and z 4.5..5.5, so the line from the soldier at the origin
		// to z = 10 passes straight through it. For that reason the new enemy keeps exactly 1.0
		// health.
		enemy = CreateEnemy(new Vector3(0, 0, 10));
		state.m_target = enemy;
		Run(2.0f);
		Assert.Equal(1.0f, enemy.GetComponent<Health>().GetHealth());

		// the dead can't be hurt further; a revive restores full health
		Assert.Equal(0.0f, health.Damage(gun.gameObject, 0.5f, true));
		health.Revive();
		Assert.False(health.IsDead());
		Assert.Equal(1.0f, health.GetHealth());
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
	// A grenade prefab as the launcher's pool copies it: kinematic body, collider, bounce and an explosion effect.
	private static GameObject GrenadePrefab(string path, GameObject cluster)
	{
		GameObject grenade = new GameObject(path);
		// The grenade is built inactive and turned on only after it is registered, so its
		// components do not wake while it is still being assembled.
		grenade.active = false;
		grenade.AddComponent<SphereCollider>().radius = 0.1f;
		grenade.AddComponent<Rigidbody>().isKinematic = true;
		grenade.AddComponent<BounceOnYPlane>();
		grenade.AddComponent<Grenade>().m_explosion = new GameObject("Explosion");
		Engine.RegisterPrefab(path + "/Explosion", grenade.GetComponent<Grenade>().m_explosion);
		// Only a grenade that is given a cluster prefab gets a ClusterGrenade, which throws copies
		// of that prefab when it goes off.
		if (cluster != null)
		{
			grenade.AddComponent<ClusterGrenade>().m_grenadePrefab = cluster;
		}
		Engine.RegisterPrefab(path, grenade);
		grenade.active = true;
		return grenade;
	}

	private static int CountClusterGrenades()
	{
		// Counts the Grenade objects whose name contains "Cluster". The test expects four just
		// after the cluster blast and none two seconds later.
		return System.Array.FindAll((Grenade[])Object.FindObjectsOfType(typeof(Grenade)), g => g.name.Contains("Cluster")).Length;
	}

	[Fact]
	public void GrenadeBlastDamagesEnemiesInItsRadiusOnlyAndClusterThrowsMore()
	{
		LocalPlayer soldier = CreateMissionScene(eMode.EXTERMINATE);
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<AnalyticsTracker>("Analytics");
		GameObject plain = GrenadePrefab("Test/Grenade", null);
		LocalGrenadeLauncher launcher = Create<LocalGrenadeLauncher>("GrenadeLauncher", l =>
			l.gameObject.AddComponent<GrenadeManager>().m_grenadePrefab = plain, soldier.transform);
		// One round only, so the second ShootGrenade call below has nothing to fire.
		launcher.SetAmmo(1);
		// The throw lands at z = 30. That puts near 2 m away, dying about 2.2 m away (the square
		// root of 1 + 4) and far 15 m away.
		GameObject near = CreateEnemy(new Vector3(0, 0, 32));
		GameObject dying = CreateEnemy(new Vector3(1, 0, 32));
		// At 0.1 health, any blast damage at all kills it.
		dying.GetComponent<Health>().SetHealth(0.1f);
		GameObject far = CreateEnemy(new Vector3(0, 0, 45));
		Run(0.1f);

		launcher.ShootGrenade(new Vector3(0, 0, 30));
		Assert.Equal(0, launcher.GetAmmo());
		Assert.False(launcher.HaveAllGrenadesExploded());
		Run(2.0f);
		Assert.True(launcher.HaveAllGrenadesExploded());
		Assert.True(near.GetComponent<Health>().GetHealth() < 1.0f);
		Assert.True(dying.GetComponent<Health>().IsDead());
		Assert.Equal(1.0f, far.GetComponent<Health>().GetHealth());
		// out of grenades: the next throw is refused
		launcher.ShootGrenade(new Vector3(0, 0, 30));
		Assert.True(launcher.HaveAllGrenadesExploded());
		Assert.Equal(1.0f, far.GetComponent<Health>().GetHealth());

		// a cluster grenade throws four more grenades where it blows up
		launcher.GetComponent<GrenadeManager>().enabled = false;
		// The cluster grenade is instanced and thrown directly, because the launcher's
		// GrenadeManager is turned off. Its plain prefab is the one the launcher used.
		GameObject cluster = (GameObject)Object.Instantiate(GrenadePrefab("Test/ClusterGrenade", plain));
		// The throw aims at z = 42, 3 m from far, which the first blast at z = 30 left untouched.
		cluster.GetComponent<Grenade>().Shoot(launcher.transform.position, new Vector3(0, 0, 42), 1.0f, 1.0f);
		Run(1.7f);
		Assert.True(far.GetComponent<Health>().GetHealth() < 1.0f);
		Assert.Equal(4, CountClusterGrenades());
		Run(2.0f);
		Assert.Equal(0, CountClusterGrenades());
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
