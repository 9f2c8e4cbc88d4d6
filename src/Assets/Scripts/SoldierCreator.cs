using UnityEngine;

/// <summary>
/// This is a factory class that creates a GameObject to represent a soldier in the world.
/// </summary>
public class SoldierCreator : MonoBehaviour
{
	public GameObject[] m_character1Prefabs;
	public GameObject[] m_character2Prefabs;
	public GameObject[] m_character3Prefabs;
	public GameObject[] m_character4Prefabs;
	public GameObject[] m_character5Prefabs;
	public GameObject[] m_character6Prefabs;
	public GameObject[] m_character7Prefabs;
	public GameObject[] m_character8Prefabs;

	public NormalisedAnimationCurve m_armourStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_meleeStatCurve = new NormalisedAnimationCurve();
	public NormalisedAnimationCurve m_speedStatCurve = new NormalisedAnimationCurve();

	/// <summary>
	/// Factory function for creating the most appropriate GameObject for representing the given soldier data.
	/// </summary>
	public GameObject CreateSoldier(SoldierData data, Vector3 spawnPosition, Quaternion spawnRotation)
	{
		// Create the base soldier GameObject
		GameObject soldierPrefab = Resources.Load("Gameplay/LocalPlayer", typeof(GameObject)) as GameObject;
		GameObject soldier = Instantiate(soldierPrefab, spawnPosition, spawnRotation) as GameObject;
		soldier.name = "PlayerSoldier " + data.GetName();

		// Disable all children in case they are active.
		for (int childIndex = soldier.transform.childCount - 1; childIndex >= 0; --childIndex)
		{
			soldier.transform.GetChild(childIndex).gameObject.SetActiveRecursively(false);
		}

		// Create the sub-models (to be animated and attack) by copying the prefabs
		GameObject model = null;
		switch (data.GetModelID())
		{
			case 1:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character1Prefabs.Length) - 1;
				model = Instantiate(m_character1Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 2:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character2Prefabs.Length) - 1;
				model = Instantiate(m_character2Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 3:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character3Prefabs.Length) - 1;
				model = Instantiate(m_character3Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 4:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character4Prefabs.Length) - 1;
				model = Instantiate(m_character4Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 5:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character5Prefabs.Length) - 1;
				model = Instantiate(m_character5Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 6:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character6Prefabs.Length) - 1;
				model = Instantiate(m_character6Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 7:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character7Prefabs.Length) - 1;
				model = Instantiate(m_character7Prefabs[modelLevel]) as GameObject;
				break;
			}
			case 8:
			{
				int modelLevel = Mathf.Min(data.GetModelLevel(), m_character8Prefabs.Length) - 1;
				model = Instantiate(m_character8Prefabs[modelLevel]) as GameObject;
				break;
			}
			default:
			{
				Debug.LogError("Invalid soldier model ID");
				break;
			}
		}

		// Ensure model is in the correct spatial position.
		model.transform.parent = soldier.transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.Euler(0, 180, 0);

		Player soldierPlayer = soldier.GetComponent<Player>();
		soldierPlayer.m_playerName = "Local Player";

		// Evaluate the normalised curves to determine the level of the stats
		float armourStatNorm = ((float)data.GetStatLevel(eSoldierStat.SOLDIER_STAT_ArmorStat)) / ((float)data.GetMaxStatLevel(eSoldierStat.SOLDIER_STAT_ArmorStat));
		float speedStatNorm = ((float)data.GetStatLevel(eSoldierStat.SOLDIER_STAT_SpeedStat)) / ((float)data.GetMaxStatLevel(eSoldierStat.SOLDIER_STAT_SpeedStat));
		float meleeStatNorm = ((float)data.GetStatLevel(eSoldierStat.SOLDIER_STAT_MeleeStat)) / ((float)data.GetMaxStatLevel(eSoldierStat.SOLDIER_STAT_MeleeStat));
		float gunSkillNorm = ((float)data.GetStatLevel(eSoldierStat.SOLDIER_STAT_GunSkillStat)) / ((float)data.GetMaxStatLevel(eSoldierStat.SOLDIER_STAT_GunSkillStat));
		float strengthStatNorm = ((float)data.GetStatLevel(eSoldierStat.SOLDIER_STAT_StrengthStat)) / ((float)data.GetMaxStatLevel(eSoldierStat.SOLDIER_STAT_StrengthStat));

		// Modify the stats by a factor of strength
		armourStatNorm = armourStatNorm * 0.9f + strengthStatNorm * 0.1f;
		meleeStatNorm = meleeStatNorm * 0.7f + strengthStatNorm * 0.3f;
		speedStatNorm = speedStatNorm * 0.8f + strengthStatNorm * 0.2f;
		gunSkillNorm = gunSkillNorm * 0.9f + strengthStatNorm * 0.1f;

		// Apply armour level to scale incoming damage.
		float armorScale = m_armourStatCurve.Evaluate(armourStatNorm);

		// Modify soldier
		CanBeAttackedByEnemy soldierAttackedByEnemy = soldier.GetComponentInChildren<CanBeAttackedByEnemy>();
		soldierAttackedByEnemy.m_damageScale = armorScale;
		CanBeDamagedByExplosion soldierDamagedByExplosion = soldier.GetComponentInChildren<CanBeDamagedByExplosion>();
		soldierDamagedByExplosion.m_damagedByEnemyScale *= armorScale;
		soldierDamagedByExplosion.m_damagedByPlayerScale *= armorScale;

		// Apply speed stats
		LocalPlayerMovement movement = soldier.GetComponentInChildren<LocalPlayerMovement>();
		movement.m_runSpeed = m_speedStatCurve.Evaluate(speedStatNorm);

		// Apply melee stat
		LocalPlayerMelee melee = soldier.GetComponentInChildren<LocalPlayerMelee>();
		melee.m_damage = m_meleeStatCurve.Evaluate(meleeStatNorm);

		// Apply saved health
		Health health = soldier.GetComponent<Health>();
		health.SetHealth(data.GetHealth());

		// Create the appropriate guns
		PlayerAnimator animator = soldier.GetComponent<PlayerAnimator>();
		animator.SetAnimatedChild(model.GetComponentInChildren<Animation>());

		PlayerGunManager gunManager = soldier.GetComponent<PlayerGunManager>();
		Equipment primaryGun = EquipmentDatabase.Instance().FindEquipment(data.GetPrimaryWeapon());
		if (primaryGun != null)
		{
			GameObject primaryGunGO = AddGun(soldier, primaryGun, gunSkillNorm);
			gunManager.SetPrimary(primaryGunGO, primaryGun.GetNiceName());
		}

		Equipment secondaryGun = EquipmentDatabase.Instance().FindEquipment(data.GetSecondaryWeapon());
		if (secondaryGun != null)
		{
			GameObject secondaryGunGO = AddGun(soldier, secondaryGun, gunSkillNorm);
			gunManager.SetSecondary(secondaryGunGO, secondaryGun.GetNiceName());
		}

		// Create grenade launchers
		GameObject launcherPrefab = Resources.Load("Weapons/GrenadeLauncher", typeof(GameObject)) as GameObject;
		GameObject launcher = Instantiate(launcherPrefab) as GameObject;
		launcher.transform.parent = soldier.transform;
		launcher.transform.localPosition = new Vector3(0.4f, 0.6f, 0.2f);

		// Add specified amount of grenades
		LocalGrenadeLauncher grenadeController = launcher.GetComponent<LocalGrenadeLauncher>();
		grenadeController.SetAmmo(data.GetNumGrenades());

		return soldier;
	}

	/// <summary>
	/// Create the best appropriate gun representation for the given data.
	/// </summary>
	private GameObject AddGun(GameObject playerGO, Equipment equipment, float gunSkillFactor)
	{
		// Make copy of the gun from the resources folder
		GameObject gunPrefab = Resources.Load("Weapons/" + equipment.name, typeof(GameObject)) as GameObject;
		GameObject gun = Instantiate(gunPrefab, Vector3.zero, Quaternion.identity) as GameObject;

		// Configure gun to be the child of the gun bone
		Transform gunBoneTransform = GameObjectUtils.FindChildTransform(playerGO.transform, "GunBone");
		gun.transform.parent = gunBoneTransform;
		gun.transform.localPosition = Vector3.zero;
		gun.transform.localRotation = Quaternion.identity;
		gun.name = playerGO.name + gunPrefab.name;

		// Upgrade gun according to data.
		GunStats gunStats = equipment.GetComponent<GunStats>();
		gunStats.ApplyUpgrades(gun, equipment, gunSkillFactor);

		return gun;
	}
}
