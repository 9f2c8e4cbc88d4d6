/*
 * Tests for special weapons, each building its scene from hand-made components with the static
 * helpers below, advancing time with Run and then checking ammo, health, layers or HUD state. A
 * sentry gun should fire only at an enemy inside its cone and destroy itself once its ammo runs
 * out. A defectant explosion should move only enemies within its radius to the DefectedEnemy
 * layer. Dropping the fourth special weapon from the HUD should use up its ammo and show its
 * first-use prompt.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J25_SpecialWeapons : GameTest
{
	/// <summary>
	/// The sentry and defectant tests call this before building anything else.
	/// </summary>
	private static void CreateManagers()
	{
		Create<LayerManager>("LayerManager");
		Create<AudioManager>("AudioManager");
		Create<StatsData>("StatsData");
		GameObject mission = new GameObject("CurrentMission");
		mission.AddComponent<LevelSpec>();
		mission.AddComponent<CurrentMissionSetup>();
	}

	private static GameObject CreateEnemy(Vector3 position)
	{
		GameObject enemy = new GameObject("Enemy");
		// The defectant test reads this layer back to see whether the enemy changed sides.
		enemy.layer = LayerMask.NameToLayer("Enemy");
		enemy.transform.position = position;
		enemy.AddComponent<SphereCollider>().radius = 0.5f;
		enemy.AddComponent<Health>();
		enemy.AddComponent<CanBeShotByPlayer>();
		enemy.AddComponent<CanBeAttackedByEnemy>();
		Child(enemy, "Sight").AddComponent<EnemySight>();
		return enemy;
	}

	// The sentry prefab: health at the root, its sight cone (four state models) and the turning gun with muzzle and bullets.
	private static SentryGun CreateSentry(int ammo)
	{
		GameObject root = new GameObject("SentryGun");
		root.AddComponent<Health>();
		SightCone cone = Child(root, "Cone").AddComponent<SightCone>();
		// Fills model slots 0 to 3, so the cone's m_models must already have at least four
		// entries.
		for (int i = 0; i < 4; i++)
		{
			cone.m_models[i] = Child(cone.gameObject, "Model" + i);
		}
		GameObject bullet = new GameObject("Bullet");
		bullet.AddComponent<LineRenderer>();
		bullet.AddComponent<Bullet>();
		// The bullet is registered under a path and also set on the gun's BulletManager below.
		Engine.RegisterPrefab("Test/SentryBullet", bullet);
		// The gun sits under a Base child of the root, which lets the test reach the root's Health
		// through sentry.transform.root.
		return Create<SentryGun>("Gun", gun =>
		{
			gun.m_ammo = ammo;
			gun.m_damage = 0.25f;
			gun.gameObject.AddComponent<BulletManager>().m_bulletPrefab = bullet;
			Child(gun.gameObject, "Muzzle").AddComponent<Animation>().gameObject.AddComponent<Muzzle>();
		}, Child(root, "Base").transform);
	}

	[Fact]
	public void SentryShootsWhatEntersItsConeAndSelfDestructsWhenEmpty()
	{
		CreateManagers();
		SentryGun sentry = CreateSentry(6);
		// At z = -10 the enemy starts behind the sentry.
		GameObject enemy = CreateEnemy(new Vector3(0, 0, -10));

		// behind the sentry, outside its cone: nothing is fired
		Run(1.0f);
		Assert.Equal(6, sentry.GetAmmo());

		// Moved in front of the sentry, at z = 10, into its cone.
		enemy.transform.position = new Vector3(1, 0, 10);
		Run(3.0f);
		Assert.True(enemy.GetComponent<Health>().IsDead());
		Assert.Equal(0, sentry.GetAmmo());
		Assert.True(sentry.transform.root.GetComponent<Health>().IsDead());
		// No logged line may start with "Exception".
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void DefectantExplosionTurnsEnemiesInItsRadiusToThePlayersSide()
	{
		CreateManagers();
		// At distance 2 this enemy is inside the radius of 5 set below, while the one at distance
		// 20 is outside it.
		GameObject near = CreateEnemy(new Vector3(2, 0, 0));
		GameObject far = CreateEnemy(new Vector3(20, 0, 0));
		// One step is run so the enemies exist before the explosion is created.
		Run(0.1f);

		Create<DefectantExplosion>("Defectant", d => d.m_exlosionRadius = 5.0f);
		Run(0.1f);
		Assert.Equal(LayerMask.NameToLayer("DefectedEnemy"), near.layer);
		Assert.Equal(LayerMask.NameToLayer("Enemy"), far.layer);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// The fourth slot's weapon dragged off the older HUD's special-weapon bar is dropped and shows its first-use prompt.
	[Fact]
	public void FourthSpecialWeaponDroppedFromTheHudShowsItsFirstUsePrompt()
	{
		LocalPlayer soldier;
		Camera hudCamera = J34_MissionHUD.CreateHud(out soldier);
		// with only the fourth slot stocked, the special-weapon pane still offers a weapon
		Drone.Instance().m_specialWeaponAmmo[0] = 0;
		HudSpecialWeaponPane pane = Create<HudSpecialWeaponPane>("SpecialWeaponPane", p => { p.m_specialWeaponObjects = new GameObject[0]; p.m_showPaneButton = new GameObject("ShowPane"); p.m_showPaneButton.AddComponent<MeshRenderer>(); }, Hud.Instance().transform);
		Assert.True(pane.IsAvailable());
		J34_MissionHUD.Touch(hudCamera, "HudButtons/DefectantDrone", true);
		// The drop uses up slot 4's ammo, leaving 0.
		Assert.Equal(0, Drone.Instance().GetSpecialWeaponAmmo(4));
		// The prompt is checked only after a further step.
		Run(0.1f);
		Assert.True(SpecialWeaponTutorial.Instance().transform.Find("FirstUseDefectantDrone").gameObject.active);
	}
}
