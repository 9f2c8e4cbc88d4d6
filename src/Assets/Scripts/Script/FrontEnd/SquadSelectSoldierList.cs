/*
 * Fills a sorted grid with an item for each roster soldier whose outpost ID is -1 or matches the
 * selected outpost. It then adds a recruit entry for each available level, the premium recruits,
 * and at most one random elite recruit not yet in the roster. Reset runs on each screen
 * transition: it destroys the previous items first and ends by broadcasting the helicopter's full
 * or has-space state to every child. Items are ordered by SoldierListTools.SoldierComparison.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


class SquadSelectSoldierList : MonoBehaviour
{
    /// <summary>
    /// Prefab for soldier rows. Recruit entries also receive it, so they can spawn a soldier row
    /// after recruiting.
    /// </summary>
    public GameObject m_soldierItem = null;
    public GameObject m_soldierRecruitItem = null;
    /// <summary>
    /// Candidate elite recruits; each Reset offers one whose name is not already in the roster.
    /// </summary>
    public IAPEliteSoldierData[] m_specialRecruitItems = null;
    SRUIGrid m_grid = null;

    void Awake()
    {
        m_grid = gameObject.GetComponent<SRUIGrid>();
        m_grid.SetSortFunction(SoldierListTools.SoldierComparison);
        m_grid.sorted = true; 
    }

    void OnTransitionToScreenStarted()
    {
        Reset();
    }

    public void Reset()
    {
        m_grid.DestroyItems();
        HelicopterData helicopterData = FrontEndStateController.Instance().GetSelectedHelicopter();

        int outpostID = FrontEndStateController.Instance().GetSelectedTower().GetLocationID();

        SoldierRoster roster = SoldierRoster.Instance();
        foreach (SoldierData soldier in roster.m_soldiers)
        {
            // With outpost 4 selected, soldiers at -1 or 4 are listed and a soldier at 7 is not.
            if (soldier.GetOutpostLocationID() == -1 || soldier.GetOutpostLocationID() == outpostID) 
            {
                GameObject soldierItem = Instantiate(m_soldierItem, transform.position, transform.rotation) as GameObject;
                soldierItem.name = soldier.GetName();
                m_grid.AddItem(soldierItem.transform);

                SquadSelectSoldierItem item = soldierItem.GetComponent<SquadSelectSoldierItem>();
                item.Init(soldier, helicopterData, SoldierListTools.ScoreSoldier(soldier));
            }
        }

        List<int> recruits = SoldierRoster.Instance().GetAvailableRecruits();
        foreach (int soldierLevel in recruits)
        {
            GameObject soldierItem = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
            soldierItem.name = "Recruit " + soldierLevel;

            m_grid.AddItem(soldierItem.transform);

            SquadSelectRecruitItem item = soldierItem.GetComponent<SquadSelectRecruitItem>();
            item.Init(m_soldierItem, soldierLevel, SoldierRoster.Instance().GetCostToRecruitLevel(soldierLevel), false, helicopterData);
        }

        List<int> premiumRecruits = SoldierRoster.Instance().GetAvailablePremiumRecruits();
        for (int recruitIdx = 0; recruitIdx < premiumRecruits.Count; recruitIdx++)        
        {
            int soldierLevel = premiumRecruits[recruitIdx];
            GameObject soldierItem = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
            soldierItem.name = "Recruit " + soldierLevel;

            m_grid.AddItem(soldierItem.transform);

            SquadSelectRecruitItem item = soldierItem.GetComponent<SquadSelectRecruitItem>();
            // The premium cost takes the list position as well as the level, so two premium
            // recruits at the same level can be priced differently.
            item.Init(m_soldierItem, soldierLevel, CalbemexParams.Instance().GetPremiumRecruitCost(recruitIdx, soldierLevel), true, helicopterData);
        }

        // The capacity equals the candidate count, the most that can pass the name filter.
        List<IAPEliteSoldierData> specialRecruits = new List<IAPEliteSoldierData>(m_specialRecruitItems.Length);
        for (int i = 0; i < m_specialRecruitItems.Length; i++ )
        {
            if (SoldierRoster.Instance().FindSoldierByName(m_specialRecruitItems[i].m_soldierName) == null)
            {
                specialRecruits.Add(m_specialRecruitItems[i]);
            }
        }

        if (specialRecruits.Count > 0)
        {
            // The integer Range excludes its maximum, so the index is always valid; for example,
            // three candidates give 0, 1 or 2.
            int specialRecruitIndex = UnityEngine.Random.Range(0, specialRecruits.Count);
            // The elite prefab itself is cloned, so it must carry both the elite data and a
            // SquadSelectRecruitItem.
            GameObject soldierItem = Instantiate(specialRecruits[specialRecruitIndex].gameObject, transform.position, transform.rotation) as GameObject;
            soldierItem.name = "Recruit " + specialRecruits[specialRecruitIndex].name;

            m_grid.AddItem(soldierItem.transform);

            SquadSelectRecruitItem item = soldierItem.GetComponent<SquadSelectRecruitItem>();
            item.InitIAPRecruit(m_soldierItem, helicopterData);
            
        }
        // helicopterData is dereferenced here, so Reset needs a selected helicopter, just as it
        // needs a selected tower above.
        int numSoldiersOnHelicopter = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(helicopterData.GetID());
        // A count at or above capacity counts as full.
        if (numSoldiersOnHelicopter < helicopterData.m_capacity)
        {
            OnHelicopterHasSpace();
        }
        else
        {
            OnHelicopterFull();
        }
        // Asks the grid to lay out all the newly added items.
        m_grid.repositionNow = true;
    }

    public void OnHelicopterFull()
    {
        GameObjectUtils.SendMessageToChildren(transform, "OnHelicopterFull", false);
    }

    public void OnHelicopterHasSpace()
    {
        GameObjectUtils.SendMessageToChildren(transform, "OnHelicopterHasSpace", false);
    }
}
