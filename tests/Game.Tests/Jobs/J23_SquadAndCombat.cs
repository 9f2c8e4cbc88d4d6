using UnityEngine;
using Xunit;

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
		gun.SendMessage("ApplySpec");
		GunAmmo ammo = gun.GetComponent<GunAmmo>();
		Assert.Equal(4, ammo.GetAmmo());
		Assert.Equal(196, ammo.GetSpareAmmoRemaining());

		GameObject enemy = CreateEnemy(new Vector3(0, 0, 10));
		state.m_target = enemy;
		Run(0.6f);
		Health health = enemy.GetComponent<Health>();
		Assert.True(health.GetHealth() < 1.0f);
		Assert.True(ammo.GetAmmo() < 4);

		Run(3.0f);
		Assert.True(health.IsDead());
		// the four shots emptied the clip; the automatic reload refills it from the spare ammo
		Assert.Equal(0, ammo.GetAmmo());
		Assert.True(ammo.IsReloading());
		state.m_target = null;
		Run(3.5f);
		Assert.Equal(4, ammo.GetAmmo());
		Assert.Equal(192, ammo.GetSpareAmmoRemaining());

		// a wall between the soldier and the next target stops the shooting
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerMask.NameToLayer("World");
		wall.transform.position = new Vector3(0, 0, 5);
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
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
}
