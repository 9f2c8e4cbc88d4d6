/*
 * Keeps the missile drone's upgrade levels: counters for damage, blast radius and ammo index the
 * matching curves, and capacity is a plain count starting at 1. OnUpgradePurchased raises one
 * counter by the stat name it receives, and OnApplyUpgrades copies the current curve values and
 * capacity into a drone instance. The profile handlers save, load and reset the four values under
 * keys prefixed with this object's name.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class MissileDroneStats : MonoBehaviour 
{
    /// <summary>
    /// The counters are used directly as curve indices, so each must stay below the length of its
    /// curve.
    /// </summary>
    private int m_upgradedDamageStat = 0;
    private int m_upgradedBlastRadiusStat = 0;
    private int m_upgradedAmmoStat = 0;

    public float[] m_damageCurve = new float[3];
    public int[] m_blastRadiusCurve = new int[3];
    public int[] m_ammoCurve = new int[3];

    private int m_capacity = 1;

	void Awake () 
    {
	}

    public float GetStatsBarDamageValue()
    {
        // Damage as a fraction of the last curve entry: a curve of 10, 20, 40 at level 1 gives
        // 0.5.
        return m_damageCurve[m_upgradedDamageStat]/m_damageCurve[m_damageCurve.Length - 1];
    }

    public float GetStatsBarBlastRadiusValue()
    {
        // Cast to float before dividing so integer division does not truncate: radii of 2, 4, 8 at
        // level 1 give 0.5.
        return (float)m_blastRadiusCurve[m_upgradedBlastRadiusStat] / m_blastRadiusCurve[m_blastRadiusCurve.Length - 1];
    }

    public int GetCapacity()
    {
        return m_capacity;
    }

    public int GetAmmo()
    {
        return m_ammoCurve[m_upgradedAmmoStat];
    }

    public int GetDamageStat()
    {
        return m_upgradedDamageStat;
    }

    public int GetAmmoStat()
    {
        return m_upgradedAmmoStat;
    }

    public void OnEquipmentPurchased()
    {
        // Buying the drone places it in the third special slot, which marks it new if that slot
        // was empty.
        GameData.GetInventory().SetSpecial3("MissileDrone");
    }

    void OnUpgradePurchased(string statName)
    {
        // update the relevant stat
        if(statName == "Damage")
        {
            // Each message raises one level; a name matched by none of these branches changes
            // nothing.
            m_upgradedDamageStat++;
        }
        else if(statName == "Ammo")
        {
            m_upgradedAmmoStat++;
        }
        else if(statName == "BlastRadius")
        {
            m_upgradedBlastRadiusStat++;
        }
        else if(statName == "Capacity")
        {
            m_capacity++;
        }
    }

    private void OnApplyUpgrades(GameObject droneGameObject)
    {    
        MissileDrone d = droneGameObject.GetComponentInChildren<MissileDrone>();                
        // Values come from the curves at the current levels; capacity goes to the
        // DroneSpecialWeapon that Inventory reads as starting ammo.
        d.m_ammo = m_ammoCurve[m_upgradedAmmoStat];
        d.m_damage = m_damageCurve[m_upgradedDamageStat];
        d.m_explosionRadius = m_blastRadiusCurve[m_upgradedBlastRadiusStat];

        DroneSpecialWeapon w = droneGameObject.GetComponentInChildren<DroneSpecialWeapon>();
        w.m_capacity = m_capacity;
    }    
    
    public void OnLoadProfile(SerializationInfo info)
    {
        // Keys are the object's name plus the stat, e.g. "MissileDroneDamage" for an object named
        // MissileDrone.
        m_upgradedDamageStat = (int)info.GetValue(name + "Damage", typeof(int));
        m_upgradedAmmoStat = (int)info.GetValue(name + "Ammo", typeof(int));
        m_upgradedBlastRadiusStat = (int)info.GetValue(name + "BlastRadius", typeof(int));
        m_capacity = (int)info.GetValue(name + "Capacity", typeof(int));
    }

    public void OnSaveProfile(SerializationInfo info)
    {
        info.AddValue(name + "Damage", m_upgradedDamageStat);
        info.AddValue(name + "Ammo", m_upgradedAmmoStat);
        info.AddValue(name + "BlastRadius", m_upgradedBlastRadiusStat);
        info.AddValue(name + "Capacity", m_capacity);
    }

    public void OnResetProfile()
    {
        m_upgradedDamageStat = 0;
        m_upgradedBlastRadiusStat = 0;
        m_upgradedAmmoStat = 0;
        m_capacity = 1;
    }

    public void DebugMaxOut(float scale)
    {
        // Scale picks a fraction of the top level, rounded down: scale 0.5 with three entries
        // gives level 1, and scale 1 gives level 2.
        m_upgradedDamageStat = Mathf.FloorToInt(scale * (m_damageCurve.Length - 1));
        m_upgradedBlastRadiusStat = Mathf.FloorToInt(scale * (m_blastRadiusCurve.Length - 1));
        m_upgradedAmmoStat = Mathf.FloorToInt(scale * (m_ammoCurve.Length - 1));
        // Capacity is set to 2 whatever the scale.
        m_capacity = 2;
    }
}
