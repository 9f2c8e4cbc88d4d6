/*
 * Acts as a scene singleton that tracks every registered Equipment, the owned subset, and the
 * Researchables that are currently running. In Awake it collects the ResearchTree15 components
 * below it. In Start it walks the trees recursively and gives each Researchable its cost, duration
 * and index from ResearchParams and CalbemexParams. Profile callbacks rebuild ownership, and
 * OnApplyTimeLapse advances active research and drops entries that have finished. Query methods
 * feed UI lists, and WriteValues writes balance totals to a CSV log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipmentDatabase : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Instance() returns null before Awake or after the
    /// object is destroyed.
    /// </summary>
    private static EquipmentDatabase g_instance = null;

    /// <summary>
    /// Kept free of duplicates by MakeOwned and by OnLoadProfile; it holds references into
    /// m_equipment.
    /// </summary>
    private List<Equipment> m_owned = new List<Equipment>(128);
    private List<Equipment> m_equipment = new List<Equipment>(128);
    /// <summary>
    /// Filled by Researchable.StartResearch and OnLoadProfile, and pruned in OnApplyTimeLapse.
    /// </summary>
    private List<Researchable> m_activeResearch = new List<Researchable>(64);

    private int m_totalNumUnlocks;
    private int m_totalNumResearchables;
    private int m_totalResearchPoints;
    /// <summary>
    /// The deepest upgrade index reached while walking the trees in Start; WriteValues uses it as
    /// the length of the fastest path.
    /// </summary>
    private int m_fastestPathNumResearchables;
    private ResearchTree15[] m_researchTrees;
    private int m_numTotalNumResearchFinished;


    public static EquipmentDatabase Instance()
    {
        return g_instance;
    }

    // Methods

    // Use this for initialization
    private void Awake()
    {
        g_instance = this;

        // Runs before any Start, so the trees are known by the time Start walks them.
        m_researchTrees = this.gameObject.GetComponentsInChildren<ResearchTree15>();
    }

    private void OnDestroy()
    {
        g_instance = null;
    }

	// Use this for initialization
	private void Start () 
    {
        m_totalNumUnlocks = 0;
        m_totalNumResearchables = 0;
            
        // Set the research available
        foreach( ResearchTree15 researchTree in m_researchTrees )
        {
            Equipment equip = researchTree.GetEquipment();
            // Only trees whose equipment is free or available from the start are walked from the
            // root; the other trees are reached through the recursion, via the weapon-unlock nodes
            // that lead into them.
            if( equip.m_researchPointCost == 0 || equip.m_unlockFromStart )
            {
                ResurseInitialiseResearchables(researchTree.transform, 0, 0);
            }
        }
	}
        
    /// <summary>
    /// Walks the children of parentTransform depth first. weaponNumber counts how many nested trees
    /// were entered and unlockNumber counts upgrade depth. Example: a root upgrade node is set up
    /// with Init(0, upgrade cost 0) and its children are walked with unlock 1. A weapon node below
    /// it gets Init(1, weapon cost 0), and its nested tree is walked with weapon 1 and unlock 1.
    /// </summary>
    private void ResurseInitialiseResearchables( Transform parentTransform, int weaponNumber, int unlockNumber )
    {
        ResearchParams researchParams = ResearchParams.Instance();
        CalbemexParams calbemexParams = CalbemexParams.Instance();
        
        for( int i=0; i<parentTransform.childCount; i++ )
        {
            Transform childTransform = parentTransform.GetChild(i);
            
            Researchable researchable = childTransform.GetComponent<Researchable>();
            // A child with no Researchable is skipped together with all of its descendants.
            if( researchable == null )
            {
                continue;
            }
            
            if( researchable.m_itemToResearch != null )
            {
                // Is a weapon or upgrade - leads off to another research tree of upgrades
                ++m_totalNumResearchables;
                
                // A nested ResearchTree15 below the researched item marks a weapon unlock rather
                // than a plain upgrade.
                ResearchTree15 nextLevelResearch = researchable.m_itemToResearch.GetComponentInChildren<ResearchTree15>();
                if( nextLevelResearch != null )
                {
                    ++m_totalNumUnlocks;
                    int researchPoints = researchParams.GetResearchPointsForWeaponUnlock(weaponNumber);
                    int minutesToResearch = researchParams.GetMinutesForWeaponUnlock(weaponNumber);
                    int zomberries = calbemexParams.GetUnlockWeaponCost(weaponNumber);
                    // The researchable index is the upgrade depth, but the costs are looked up by
                    // weapon count.
                    researchable.Init( unlockNumber, researchPoints, minutesToResearch, zomberries );
                    m_totalResearchPoints += researchPoints;
                    
                    // The walk continues in the nested tree and not under childTransform, so
                    // children of this node's own transform are not visited on this path.
                    ResurseInitialiseResearchables( nextLevelResearch.transform, weaponNumber+1, unlockNumber );
                }
                else
                {
                    // An upgrade
                    int researchPoints = researchParams.GetResearchPointsForUpgrade(unlockNumber);
                    int minutesToResearch = researchParams.GetMinutesForUpgrade(unlockNumber);
                    int zomberries = calbemexParams.GetUpgradeEquipmentCost(unlockNumber);
                    researchable.Init( unlockNumber, researchPoints, minutesToResearch, zomberries );
                    m_totalResearchPoints += researchPoints;
                    
                    // Each upgrade pushes its children one step deeper, so their costs come from
                    // the next unlockNumber.
                    ResurseInitialiseResearchables( childTransform, weaponNumber, unlockNumber+1 );
                }
                
            }
            else
            {
                // A node with no item to research gets no Init, and its children are walked at the
                // same indices.
                ResurseInitialiseResearchables( childTransform, weaponNumber, unlockNumber );
            }
        }
        
        // Runs at the end of every call, including leaves, so the deepest unlockNumber visited is
        // kept.
        m_fastestPathNumResearchables = Mathf.Max( m_fastestPathNumResearchables, unlockNumber );
    }
    
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Ownership is rebuilt from the flags on each Equipment: free items and items unlocked from
    /// the start become owned again.
    /// </summary>
    private void OnResetProfile()
    {
        m_owned.Clear();
        m_activeResearch.Clear();

        m_numTotalNumResearchFinished = 0;

        foreach ( Equipment equip in m_equipment )
        {
            equip.OnResetProfile();

            if ( equip.m_researchPointCost == 0 || equip.m_unlockFromStart )
            {
                MakeOwned( equip );
            }
        }
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        // The count includes null entries, but no key is written for them, so loading looks up
        // those indices and finds nothing there.
        profile.AddValue("numOwned", m_owned.Count, typeof(int));
        for (int i = 0; i < m_owned.Count; ++i)
        {
            if (m_owned[i] != null)
            {
                profile.AddValue("owned" + i, m_owned[i].name, typeof(string));
            }
        }

        // Serialise the number of research items finished
        profile.SerialiseValue<int>("m_numTotalNumReseachFinished", ref m_numTotalNumResearchFinished);
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        m_owned.Clear();
        int numOwned = (int)profile.GetValue("numOwned", typeof(int), (object)0);
        for (int i = 0; i < numOwned; i++)
        {
            string owned = (string)profile.GetValue("owned" + i, typeof(string));
            // Entries are matched by GameObject name; names with no match are dropped and
            // duplicates are ignored.
            Equipment equip = FindEquipment(owned);
            if (equip != null)
            {
                if (!m_owned.Contains(equip))
                {
                    m_owned.Add(equip);
                }
            }
        }

        profile.SerialiseValue<int>("m_numTotalNumReseachFinished", ref m_numTotalNumResearchFinished);
    }

    private void OnStartScenario()
    {
    }

    private void OnApplyTimeLapse(float dt)
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (int i = m_activeResearch.Count - 1; i >= 0; --i)
        {
            Researchable researchable = m_activeResearch[i];

            if (researchable.GetState() == Researchable.eState.RESEARCHING)
            {
                // An item that finishes during this update stays in the list until the next time
                // lapse, when its state is no longer RESEARCHING.
                researchable.UpdateReseaching(dt);
            }
            else
            {
                // Not researching because it has finished!
                m_activeResearch.RemoveAt(i);
            }
        }
    }

    public void AddActiveResearch(Researchable research)
    {
        if (!m_activeResearch.Contains(research))
        {
            m_activeResearch.Add(research);
        }
    }

    public void Add(Equipment equipment)
    {
        m_equipment.Add(equipment);
        // Unlike OnResetProfile, m_unlockFromStart is not checked here, so such items become owned
        // only at the next profile reset.
        if( equipment.m_researchPointCost == 0 )
        {
            MakeOwned(equipment);
        }
    }

    public int GetNumOwnedEquipment()
    {
        return m_owned.Count;
    }

    public Equipment GetOwnedEquipment(int i)
    {
        // No bounds check: the index must be below GetNumOwnedEquipment().
        return m_owned[i];
    }

    /// <summary>
    /// Linear search by GameObject name that returns the first match, or null.
    /// </summary>
    public Equipment FindEquipment(string equipName)
    {
        for (int i = 0; i < m_equipment.Count; i++)
        {

            if (m_equipment[i].name == equipName)
            {
                return m_equipment[i];
            }
        }

        return null;
    }

    public int GetNumEquipment()
    {
        return m_equipment.Count;
    }

    public Equipment GetEquipment(int i)
    {
        return m_equipment[i];
    }

    public void MakeOwned(Equipment equip)
    {
        if (!m_owned.Contains(equip))
        {
            m_owned.Add(equip);
        }
    }

    public void UpgradeFinished( Equipment equipment )
    {
        m_numTotalNumResearchFinished++;
    }

    public bool IsOwned(string equipID)
    {
        // Walks backwards so that removing expired entries during the search skips nothing.
        for (int i = m_owned.Count - 1; i >= 0; --i)
        {
            Equipment equipment = m_owned[i];
            if (equipment.HasExpired())
            {
                m_owned.RemoveAt(i);
            }
            else if (equipment.name == equipID)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsOwned(Equipment equip)
    {
        return m_owned.Contains(equip);
    }

    private void RemoveFromAllStates(Equipment equip)
    {
        m_owned.Remove(equip);
    }

    /// <summary>
    /// The results are appended to listOut, which is not cleared first.
    /// </summary>
    public void GetResearchableItems(Equipment.eType type, ref List<Equipment> listOut)
    {
        foreach (Equipment equipment in m_equipment)
        {
            if (equipment.m_type == type && equipment.IsResearchable())
            {
                listOut.Add(equipment);
            }
        }
    }

    /// <summary>
    /// Counts only in trees whose own equipment is unlocked; each tree adds how many of its
    /// RESEARCHABLE nodes the player's research points cover.
    /// </summary>
    public int GetNumUpgradableAndAffordable()
    {
        int count = 0;
        foreach (ResearchTree15 researchTree in m_researchTrees)
        {
            Equipment equipment = researchTree.GetEquipment();
            if (equipment.IsUnlocked())
            {
                count += researchTree.GetNumAffordable();
            }
        }
        
        return count;
    }

    public void GetUpgradableAndAffordableItems(Equipment.eType type, ref List<Equipment> listOut)
    {
        foreach (ResearchTree15 researchTree in m_researchTrees)
        {
            Equipment equipment = researchTree.GetEquipment();
            if (equipment.IsUnlocked() && equipment.m_type == type)
            {
                if (researchTree.IsAnythingAffordable())
                {
                    listOut.Add(equipment);
                }
            }
        }
    }

    /// <summary>
    /// Prunes expired entries while collecting, and appends matches in reverse order of ownership.
    /// </summary>
    public void GetOwnedItems(Equipment.eType type, ref List<Equipment> listOut)
    {
        for (int i = m_owned.Count - 1; i >= 0; --i)
        {
            Equipment equipment = m_owned[i];
            if (equipment.HasExpired())
            {
                m_owned.RemoveAt(i);
            }
            else
            {
                if (equipment.m_type == type)
                {
                    listOut.Add(equipment);
                }
            }
        }
    }

    /// <summary>
    /// Walks in reverse registration order, so listOut receives the items last-registered first.
    /// </summary>
    public void GetAllItems(Equipment.eType type, ref List<Equipment> listOut)
    {
        for (int i = m_equipment.Count - 1; i >= 0; --i)
        {
            Equipment equipment = m_equipment[i];
            if (equipment.m_type == type)
            {
                listOut.Add(equipment);
            }
        }
    }

    /// <summary>
    /// An ascending comparison by m_cost for List.Sort; equal costs compare as 0, so their relative
    /// order after sorting is not fixed.
    /// </summary>
    public static int SortByCost(Equipment a, Equipment b)
    {
        if (a.m_cost > b.m_cost)
        {
            return 1;
        }
        else if (a.m_cost < b.m_cost)
        {
            return -1;
        }
        return 0;
    }

    public void WriteValues(CSVLogger logger)
    {
        // Integer division: 5 unlocks gives 2.
        int numWeaponUnlocks = m_totalNumUnlocks / 2;   // Assume two trees
        
        logger.WriteLine("");
        logger.WriteLine("Total Num Weapon Unlocks, " + m_totalNumUnlocks);
        logger.WriteLine("Total Num Upgrades, " + m_totalNumResearchables);
        logger.WriteLine("Total Required RP, " + m_totalResearchPoints);
        logger.WriteLine("Fastest Path (Per Tree), " + (m_fastestPathNumResearchables + numWeaponUnlocks));

        int totalUpgradeRP = 0;
        // Sums the cost curves for indices 0 up to the path length minus one, truncating each
        // value to int before adding it.
        for( int i=0; i<m_fastestPathNumResearchables; ++i )
        {
            totalUpgradeRP += (int)ResearchParams.Instance().m_researchPointsPerUpgrade.Evaluate(i);
        }
        for( int i=0; i<numWeaponUnlocks; ++i )
        {
            totalUpgradeRP += (int)ResearchParams.Instance().m_researchPointsPerWeaponUnlock.Evaluate(i);
        }
        logger.WriteLine("RP for Fastest Path (Per Tree), " + totalUpgradeRP);

        int totalUpgradeTime = 0;
        for( int i=0; i<m_fastestPathNumResearchables; ++i )
        {
            totalUpgradeTime += (int)ResearchParams.Instance().m_minutesToUpgrade.Evaluate(i);
        }
        for( int i=0; i<numWeaponUnlocks; ++i )
        {
            totalUpgradeTime += (int)ResearchParams.Instance().m_minutesToWeaponUnlock.Evaluate(i);
        }
        logger.WriteLine("Minutes upgrading for Fastest Path (Per Tree), " + totalUpgradeTime);
        
        
        int totalGold = 0;
        for( int i=0; i<m_fastestPathNumResearchables; ++i )
        {
            totalGold += (int)CalbemexParams.Instance().m_upgradeEquipmentPerUnlock.Evaluate(i);
        }
        for( int i=0; i<numWeaponUnlocks; ++i )
        {
            totalGold += (int)CalbemexParams.Instance().m_unlockCostPerWeapon.Evaluate(i);
        }
        logger.WriteLine("Gold for Fastest Path (Per Tree), " + totalGold);
    }

    public int GetNumActiveResearchables()
    {
        return m_activeResearch.Count;
    }
    
    public Researchable GetResearchable( int index )
    {
        // An index at or above the count returns null; a negative index is not checked by this
        // test.
        if( index < m_activeResearch.Count )
        {
            return m_activeResearch[index];
        }
        return null;
    }
}
