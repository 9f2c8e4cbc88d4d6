/*
 * Holds the player's loadout: a primary gun, a secondary gun and four special weapon slots, each
 * an UnlockableEquipment looked up by id from the equipment data. Each special slot also has a
 * flag marking a weapon the player has not used yet. Equipment names serve as ids, so the profile
 * stores names and loading passes them back through the setters. SetupLocalPlayer and
 * GiveSentryGun turn the loadout into scene objects: they load prefabs named after the equipment
 * from Resources, instantiate them and send OnApplyUpgrades so each equipment can write its
 * upgrades into the new object. Profile reset returns to the guns assigned in the inspector and
 * empties the special slots.
 */
using System.Runtime.Serialization;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    public UnlockableEquipment m_primary;
    public UnlockableEquipment m_secondary;
    /// <summary>
    /// Names of the inspector-assigned guns, captured in Awake and used by OnResetProfile as ids.
    /// </summary>
    private string m_defaultPrimaryName;
    private string m_defaultSecondaryName;

    public UnlockableEquipment[] m_specials = new UnlockableEquipment[4];

    /// <summary>
    /// One flag per slot in m_specials; a flag is set when its slot goes from empty to filled and
    /// cleared by SetSpecialWeaponUsed.
    /// </summary>
    private bool[] m_newSpecialWeapon = new bool[4];

    void Awake()
    {
        m_defaultPrimaryName = m_primary.name;
        m_defaultSecondaryName = m_secondary.name;
    }

    public void SetPrimaryGun(string id)
    {
        m_primary = GameData.GetEquipmentData().GetEquipment(id);
    }

    public void SetSecondaryGun(string id)
    {
        m_secondary = GameData.GetEquipmentData().GetEquipment(id);
    }

    public void SetSpecial1(string id)
    {
        // The flag is raised only when an empty slot is given a non-empty id; replacing one weapon
        // with another leaves it unchanged.
        if (m_specials[0] == null && id.Length > 0)
        {
            m_newSpecialWeapon[0] = true;
        }
        
        // An empty id clears the slot instead of looking up equipment.
        m_specials[0] = id.Length > 0 ? GameData.GetEquipmentData().GetEquipment(id) : null;
    }

    public void SetSpecial2(string id)
    {
        if (m_specials[1] == null && id.Length > 0)
        {
            m_newSpecialWeapon[1] = true;
        }

        m_specials[1] = id.Length > 0 ? GameData.GetEquipmentData().GetEquipment(id) : null;
    }

    public void SetSpecial3(string id)
    {
        if (m_specials[2] == null && id.Length > 0)
        {
            m_newSpecialWeapon[2] = true;
        }

        m_specials[2] = id.Length > 0 ? GameData.GetEquipmentData().GetEquipment(id) : null;
    }

    public void SetSpecial4(string id)
    {
        if (m_specials[3] == null && id.Length > 0)
        {
            m_newSpecialWeapon[3] = true;
        }

        m_specials[3] = id.Length > 0 ? GameData.GetEquipmentData().GetEquipment(id) : null;
    }

    public UnlockableEquipment GetPrimaryGun()
    {
        return m_primary;
    }

    public UnlockableEquipment GetSecondaryGun()
    {
        return m_secondary;
    }

    public UnlockableEquipment GetSpecial1()
    {
        return m_specials[0];
    }

    public UnlockableEquipment GetSpecial2()
    {
        return m_specials[1];
    }

    public UnlockableEquipment GetSpecial3()
    {
        return m_specials[2];
    }

    public UnlockableEquipment GetSpecial4()
    {
        return m_specials[3];
    }

    public void SetupLocalPlayer(GameObject playerGO)
    {
        Debug.LogError("LEGACY");

        PlayerGunManager gunManager = playerGO.GetComponent<PlayerGunManager>();
        if(m_secondary != null)
        {
            // Both guns are parented to the player's GunBone by AddGun; the secondary is set up
            // first.
            GameObject secondaryGun = AddGun(playerGO, m_secondary);
            gunManager.SetSecondary(secondaryGun, "Old");
        }

        if(m_primary != null)
        {
            GameObject primaryGun = AddGun(playerGO, m_primary);
            gunManager.SetPrimary(primaryGun, "Old");
        }


        // Setup grenade launcher
        GameObject glGO = Resources.Load("Weapons/GrenadeLauncher", typeof(GameObject)) as GameObject;
        GameObject gl = Object.Instantiate(glGO) as GameObject;
        gl.transform.parent = playerGO.transform;
        // The grenade launcher is attached to the player at a fixed local offset.
        gl.transform.localPosition = new Vector3(0.4f, 0.6f, 0.2f);


        //Drone
        GameObject drone = Resources.Load("SpecialWeapons/Drone", typeof(GameObject)) as GameObject;
        // The drone spawns at a fixed world offset from the player: 30 units along x and z, and 15
        // up.
        GameObject droneGO = Object.Instantiate(drone, playerGO.transform.position + new Vector3(30, 15, 30), Quaternion.identity) as GameObject;
        Drone d = droneGO.GetComponent<Drone>();

        // Setup the drones special weapons
        for(int i = 0; i < m_specials.Length; ++i)
        {
            if(m_specials[i] != null)
            {
                // Each filled slot gets an inactive instance; its starting ammo comes from the
                // DroneSpecialWeapon capacity that OnApplyUpgrades has just set.
                d.m_specialWeapons[i] = CreateSpecialWeapon(m_specials[i]);
                DroneSpecialWeapon spec = d.m_specialWeapons[i].GetComponent<DroneSpecialWeapon>();
                d.m_specialWeaponAmmo[i] = spec.m_capacity;
            }
            else
            {
                // Empty slots are set to null so the drone holds no weapon there.
                d.m_specialWeapons[i] = null;
            }
        }
    }

    private GameObject AddGun(GameObject playerGO, UnlockableEquipment equipment)
    {
        // The prefab is loaded from Resources under Weapons by the equipment's name, so a prefab
        // with the same name as each gun has to exist there.
        GameObject gunGO = Resources.Load("Weapons/" + equipment.name, typeof(GameObject)) as GameObject;
        GameObject gun = Object.Instantiate(gunGO, Vector3.zero, Quaternion.identity) as GameObject;
        Transform gunBone = GameObjectUtils.FindChildTransform(playerGO.transform, "GunBone");
        gun.transform.parent = gunBone;
        gun.transform.localPosition = Vector3.zero;
        gun.transform.localRotation = Quaternion.identity;

        // The instance name joins the player's name and the prefab's name.
        gun.name = playerGO.name + gunGO.name;

        // The equipment receives the new gun so a handler such as
        // MissileDroneStats.OnApplyUpgrades can write upgrade values into it.
        equipment.SendMessage("OnApplyUpgrades", gun);

        return gun;
    }

    private GameObject CreateSpecialWeapon(UnlockableEquipment equipment)
    {
        GameObject specialGO = Resources.Load("SpecialWeapons/" + equipment.name, typeof(GameObject)) as GameObject;
        GameObject specialGun = Object.Instantiate(specialGO) as GameObject;
        equipment.SendMessage("OnApplyUpgrades", specialGun);
        // Special weapons start inactive, and are deactivated only after the upgrades are applied.
        specialGun.SetActiveRecursively(false);
        return specialGun;
    }

    public void GiveSentryGun()
    {
        // Uses the first Drone found in the scene and overwrites its first slot with a single
        // sentry gun charge.
        Drone d = Object.FindObjectOfType(typeof (Drone)) as Drone;

        d.m_specialWeapons[0] = CreateSpecialWeapon(GameData.GetEquipmentData().GetEquipment("SentryGun"));
        d.m_specialWeaponAmmo[0] = 1;
    }

    public void OnLoadProfile(SerializationInfo info)
    {
        // Each saved name goes through the setters, which resolve it to equipment.
        string value = (string)info.GetValue("PrimaryWeapon", typeof(string));
        SetPrimaryGun(value);

        value = (string)info.GetValue("SecondaryWeapon", typeof(string));
        SetSecondaryGun(value);

        value = (string)info.GetValue("SpecialWeapon1", typeof(string));
        SetSpecial1(value);
        
        value = (string)info.GetValue("SpecialWeapon2", typeof(string));
        SetSpecial2(value);
        
        value = (string)info.GetValue("SpecialWeapon3", typeof(string));
        SetSpecial3(value);
        
        value = (string)info.GetValue("SpecialWeapon4", typeof(string));
        SetSpecial4(value);

        // Flags are read after the slots because the setters above can raise them while filling
        // empty slots; these reads replace those values with the saved ones.
        m_newSpecialWeapon[0] = (bool)info.GetValue("NewSpecialWeapon1", typeof(bool));
        m_newSpecialWeapon[1] = (bool)info.GetValue("NewSpecialWeapon2", typeof(bool));
        m_newSpecialWeapon[2] = (bool)info.GetValue("NewSpecialWeapon3", typeof(bool));
        m_newSpecialWeapon[3] = (bool)info.GetValue("NewSpecialWeapon4", typeof(bool));
    }

    public void OnSaveProfile(SerializationInfo info)
    {
        // Primary and secondary are saved by name with no check. Special slots rely on Unity's
        // object-to-bool test and save an empty string for an empty slot, which SetSpecial treats
        // as clearing the slot.
        info.AddValue("PrimaryWeapon", m_primary.name);
        info.AddValue("SecondaryWeapon", m_secondary.name);

        info.AddValue("SpecialWeapon1", m_specials[0] ? m_specials[0].name : string.Empty);
        info.AddValue("SpecialWeapon2", m_specials[1] ? m_specials[1].name : string.Empty);
        info.AddValue("SpecialWeapon3", m_specials[2] ? m_specials[2].name : string.Empty);
        info.AddValue("SpecialWeapon4", m_specials[3] ? m_specials[3].name : string.Empty);

        info.AddValue("NewSpecialWeapon1", m_newSpecialWeapon[0]);
        info.AddValue("NewSpecialWeapon2", m_newSpecialWeapon[1]);
        info.AddValue("NewSpecialWeapon3", m_newSpecialWeapon[2]);
        info.AddValue("NewSpecialWeapon4", m_newSpecialWeapon[3]);
    }

    public void OnResetProfile()
    {
        // The default guns are looked up again by the names captured in Awake.
        SetPrimaryGun(m_defaultPrimaryName);
        SetSecondaryGun(m_defaultSecondaryName);

        m_specials[0] = null;
        m_specials[1] = null;
        m_specials[2] = null;
        m_specials[3] = null;

        m_newSpecialWeapon[0] = m_newSpecialWeapon[1] = m_newSpecialWeapon[2] = m_newSpecialWeapon[3] = false;
    }

    public bool IsSpecialWeaponNew(int index)
    {
        // The index runs from 0 to 3, matching m_specials.
        return m_newSpecialWeapon[index];
    }

    public void SetSpecialWeaponUsed(int index)
    {
        m_newSpecialWeapon[index] = false;
    }
}
