/*
 * Handles one recruit entry in the squad-select or roster grid, paid for either with credits or
 * with zomberries. Init sets the level, the cost and which purchase button shows. InitIAPRecruit
 * first finds the elite-soldier data in its own hierarchy and then calls Init. A credit click
 * whose spend succeeds, or the OnZomberriesPaid message, runs RecruitSoldier. That method creates
 * the soldier and spawns a soldier item beside this entry. In squad select it also assigns the
 * soldier to the helicopter unless the list has reported the helicopter full.
 */
using UnityEngine;

class SquadSelectRecruitItem : MonoBehaviour
{
    GameObject m_soldierItemPrefab;
    HelicopterData m_helicopterData;

    int m_numRecruits = 0;
    int m_soldierLevel;
    int m_cost;
    /// <summary>
    /// Toggled by the OnHelicopterFull and OnHelicopterHasSpace messages that the soldier list
    /// broadcasts. It starts false, so recruits join the helicopter until the list says otherwise.
    /// </summary>
    bool m_helicopterFull = false;

    /// <summary>
    /// Non-null only after InitIAPRecruit. It selects the elite creation path and the purchase
    /// label, so it must be set before Init runs.
    /// </summary>
    IAPEliteSoldierData m_eliteSoldierData;

    public void InitIAPRecruit(GameObject soldierItem, HelicopterData helicopterData)
    {
        m_eliteSoldierData = gameObject.GetComponentInChildren<IAPEliteSoldierData>();

        UILabel numMissionsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NumMissionsLabel");
        int numMissions = m_eliteSoldierData.GetNumMissions();
        if (BuildSettings.UseLocalisedStrings()) {
                numMissionsLabel.text = string.Format(Localization.instance.Get("TEXT_Duration_Missions"), numMissions);
            } else {
                numMissionsLabel.text = numMissions.ToString() + " Missions";
            }
        // Level -1 shows as 1 if a level label exists, and the elite entry always takes the
        // premium path.
        Init(soldierItem, -1, m_eliteSoldierData.GetGoldCost(), true, helicopterData);                
    }
    public void Init(GameObject soldierItem, int soldierLevel, int cost, bool premium, HelicopterData helicopterData)
    {
        m_soldierLevel =soldierLevel;
        m_cost = cost;

        m_soldierItemPrefab = soldierItem;
        m_helicopterData = helicopterData;
        UILabel levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
        if (levelLabel != null)
        {
            // Shows the level plus one; for example, level 2 reads 3.
            levelLabel.text = string.Empty + (soldierLevel + 1);
        }

        GameObject creditsButton = GameObjectUtils.FindChildGameObject(transform, "CreditsButton");
        GameObject zomberriesButton = GameObjectUtils.FindChildGameObject(transform, "ZomberriesButton");

        if (premium)
        {
            creditsButton.SetActiveRecursively(false);
            zomberriesButton.SetActiveRecursively(true);
            ZomberriesButton button = zomberriesButton.GetComponent<ZomberriesButton>();
            if (m_eliteSoldierData == null)
            {
                button.SetNumZomberriesNeeded(cost, "New Recruit");
            }
            else
            {
                button.SetNumZomberriesNeeded(cost, "Roster Screen " + m_eliteSoldierData.m_soldierName);
            }
        }
        else
        {
            creditsButton.SetActiveRecursively(true);
            zomberriesButton.SetActiveRecursively(false);
            UILabel creditsLabel = creditsButton.GetComponentInChildren<UILabel>();
            creditsLabel.text = NGUIUtils.GetNiceCredits(cost);
        }
       
    }

	public int GetLevel()
	{
		return m_soldierLevel;
	}

    void OnRecruitClicked()
    {
        // Recruits only when SpendCredits reports success; a failed spend leaves the entry
        // unchanged.
        if (GameCurrencyController.Instance().SpendCredits(m_cost, "Recruit new soldier"))
        {
            RecruitSoldier();
        }
        
    }

    void OnZomberriesPaid()
    {
        RecruitSoldier();
    }

    void RecruitSoldier()
    {
        SoldierData newSoldier;
        if (m_eliteSoldierData == null)
        {
            newSoldier = SoldierRoster.Instance().CreateNewSoldier(m_soldierLevel, FrontEndStateController.Instance().GetSelectedLocation());
        }
        else
        {
            newSoldier = m_eliteSoldierData.Create(FrontEndStateController.Instance().GetSelectedLocation());
            // Elite entries are removed after one purchase. Destroy takes effect at the end of the
            // frame, so the rest of this method still runs.
            Destroy(gameObject);
        }
        // Flags a recruit above the highest trained level; for example, a level-5 recruit is
        // flagged when the maximum trained level is 3.
        if (m_soldierLevel > SoldierRoster.Instance().GetMaxTrainedSoldierLevel())
        {
            newSoldier.SetHigherLevelledRecruit();
        }

        GameObject soldierItem = Instantiate(m_soldierItemPrefab, transform.position, transform.rotation) as GameObject;
        soldierItem.name = newSoldier.GetName();
        // Parenting to this entry's parent places the new item in the same grid. Changing the
        // parent keeps the world scale, so the local scale is forced back to one.
        soldierItem.transform.parent = transform.parent;
        soldierItem.transform.localScale = Vector3.one;
        
        SquadSelectSoldierItem squadSelectSoldierItem = soldierItem.GetComponent<SquadSelectSoldierItem>();
        // For Soldier View in squad selection
        if (squadSelectSoldierItem != null)
        {
            m_numRecruits++;
            if (!m_helicopterFull)
            {
                newSoldier.AssignToHelicopter(m_helicopterData.GetID());
            }
            squadSelectSoldierItem.Init(newSoldier, m_helicopterData, newSoldier.GetID());
        }
        else
        {
            // For Soldier Roster View
            SoldierRosterListItem rosterListItem = soldierItem.GetComponent<SoldierRosterListItem>();
            // Without a squad item, the prefab must carry SoldierRosterListItem, or this throws.
            rosterListItem.Init(newSoldier, newSoldier.GetID());        

        }
        
    }

    void OnHelicopterFull()
    {
        m_helicopterFull = true;
    }

    void OnHelicopterHasSpace()
    {
        m_helicopterFull = false;
    }
    

}
