/*
 * Configures a gun from the player's upgrade levels. Five EquipmentStat children give the levels
 * for accuracy, ammo, damage, fire rate and range, and ApplyUpgrades uses them to index per-level
 * tables and write the results into the gun's AutomaticGunSpec. Levels past the end of a table
 * reuse its last entry, and the accuracy settings are blended by the player's gun skill. The gun
 * is then sent ApplySpec to take up the new values.
 */
using UnityEngine;

public class GunStats : MonoBehaviour 
{
    public bool m_primaryWeapon = true;

    enum eStat
    {
        Accuracy,
        Ammo,
        Damage,
        Firerate,
        Range,
        /// <summary>
        /// Not a stat; its value sizes m_stats.
        /// </summary>
        NUM_STATS
    }
    
    /// <summary>
    /// Filled in Awake from children named exactly after the eStat members.
    /// </summary>
    private EquipmentStat[] m_stats = new EquipmentStat[(int)eStat.NUM_STATS];
	
    /// <summary>
    /// Per-level tables indexed by upgrade level; each min/max-skill pair gives the values at gun
    /// skill 0 and at gun skill 1.
    /// </summary>
    public float[] m_damageUpgrades = new float[]{( 0.25f)};
    public float[] m_rangeUpgrades = new float[]{ ( 30)};

    public int[] m_clipSizeUpgrades = new int[]{( 30)};
    public int[] m_startAmmoUpgrades = new int[]{( 200)};

    public int[] m_bulletsToForceAccurateUpgrades = new int[]{( 3)};

    public float[] m_minSkillSkillShotThresholdUpgrades = new float[]{( 0.05f)};
    public float[] m_maxSkillSkillShotThresholdUpgrades = new float[]{( 0.1f)};

    public float[] m_minSkillSprayDistanceUpgrades = new float[]{( 1f)};
    public float[] m_maxSkillSprayDistanceUpgrades = new float[]{( 0.5f)};

	public float[] m_firePattern = new float[]{(0.25f)};
	public float[] m_fireRateUpgrades = new float[]{(1f)};
	public int m_bulletsUsedPerFire = 1;

	private void Awake()
	{
        m_stats[(int)eStat.Accuracy] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Accuracy.ToString());
        m_stats[(int)eStat.Ammo] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Ammo.ToString());
        m_stats[(int)eStat.Damage] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Damage.ToString());
        m_stats[(int)eStat.Firerate] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Firerate.ToString());
        m_stats[(int)eStat.Range] = GameObjectUtils.GetChildComponent<EquipmentStat>(transform, eStat.Range.ToString());
	}

    public void ApplyUpgrades(GameObject gunGameObject, Equipment gunEquipment, float playerGunSkill)
    {
        int accLevel = m_stats[(int)eStat.Accuracy].GetLevel();
        int ammoLevel = m_stats[(int)eStat.Ammo].GetLevel();
        int damageLevel = m_stats[(int)eStat.Damage].GetLevel();
        int firerateLevel = m_stats[(int)eStat.Firerate].GetLevel();
        int rangeLevel = m_stats[(int)eStat.Range].GetLevel();

        // Clamping lets a table be shorter than the number of levels: damage level 3 with two
        // entries uses index 1.
        damageLevel = Mathf.Min(damageLevel, m_damageUpgrades.Length - 1);
        rangeLevel = Mathf.Min(rangeLevel, m_rangeUpgrades.Length - 1);
        firerateLevel = Mathf.Min(firerateLevel, m_fireRateUpgrades.Length - 1);

        AutomaticGunSpec spec = gunGameObject.GetComponent<AutomaticGunSpec>();

        spec.m_damage = m_damageUpgrades[damageLevel];
        spec.m_range = m_rangeUpgrades[rangeLevel];

        spec.m_clipSize = m_clipSizeUpgrades[Mathf.Min(ammoLevel, m_clipSizeUpgrades.Length - 1)];
        spec.m_startAmmo = m_startAmmoUpgrades[Mathf.Min(ammoLevel, m_startAmmoUpgrades.Length - 1)];
        spec.m_bulletsUsedPerFire = m_bulletsUsedPerFire;

        // Clip size ends up as the Ammo stat's display value cast to int, replacing the table
        // value assigned above.
        spec.m_clipSize = (int)m_stats[(int)eStat.Ammo].GetDisplayValue();

        spec.m_firePattern = new float[m_firePattern.Length];
        for (int i = 0; i < m_firePattern.Length; ++i)
        {
            // Each step of the fire pattern is scaled by the fire-rate factor: 0.25 times 1 stays
            // 0.25, and times 0.8 it would be 0.2.
            spec.m_firePattern[i] = m_firePattern[i] * m_fireRateUpgrades[firerateLevel];
        }

        // Only the min table's length bounds the index, so each max table must be at least as long
        // as its min table.
        int level = Mathf.Min(accLevel, m_minSkillSprayDistanceUpgrades.Length - 1);

        // Mathf.Lerp clamps the skill to 0 to 1: spray 1 at skill 0 and 0.5 at skill 1 give 0.75
        // at skill 0.5.
        spec.m_bulletSprayRange = Mathf.Lerp(m_minSkillSprayDistanceUpgrades[level],
                                             m_maxSkillSprayDistanceUpgrades[level],
                                             playerGunSkill);

        level = Mathf.Min(accLevel, m_bulletsToForceAccurateUpgrades.Length - 1);
        spec.m_bulletsFiredToForceAccurateShot = m_bulletsToForceAccurateUpgrades[level];

        level = Mathf.Min(accLevel, m_minSkillSkillShotThresholdUpgrades.Length - 1);

        spec.m_skillShotThreshold = Mathf.Lerp(m_minSkillSkillShotThresholdUpgrades[level],
                                               m_maxSkillSkillShotThresholdUpgrades[level],
                                               playerGunSkill);

        // ApplySpec receivers on the gun object take up the values written above.
        gunGameObject.SendMessage("ApplySpec");
    }
}
