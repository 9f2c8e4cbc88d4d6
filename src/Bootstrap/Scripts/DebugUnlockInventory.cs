/*
 * In marketing builds only, a coroutine started on scenario start rebuilds the soldier roster from
 * configured levels, unlocks the listed equipment, and pushes debug play-time and side-mission
 * counts into their controllers.
 */
using System.Collections;
using UnityEngine;

public class DebugUnlockInventory : MonoBehaviour
{
    private void OnStartScenario()
    {
        if (BuildSettings.IsMarketingBuild())
        {
            StartCoroutine(CreateStuff());
        }
    }

    IEnumerator CreateStuff()
    {
        // The roster is emptied first, so the result holds only the soldiers created from
        // m_levelSoldiers, one per entry.
        SoldierRoster.Instance().ClearRoster();
        foreach (int level in m_levelSoldiers)
        {
            SoldierRoster.Instance().CreateNewSoldier(level, -1);
        }

        yield return 0;
        yield return 0;

        foreach (string equipName in m_ownedEquipment)
        {
            if (!EquipmentDatabase.Instance().IsOwned(equipName))
            {
                Equipment equip = EquipmentDatabase.Instance().FindEquipment(equipName);
                // Researchable equipment is unlocked by starting its research and finishing it at
                // once; any other equipment is marked owned directly.
                if (equip.GetResearchable() != null)
                {
                    equip.GetResearchable().SendMessage("MakeResearchable");
                    equip.GetResearchable().StartResearch();
                    equip.GetResearchable().InstantFinish();
                }
                else
                {
                    EquipmentDatabase.Instance().MakeOwned(equip);
                }
            }
        }

        // Both sample pots receive the same total played stage time.
        ResearchPot.Instance().DebugSetSampleTime(m_totalPlayedStageTime);
        CalbemexPot.Instance().DebugSetSampleTime(m_totalPlayedStageTime);
        GlobeSideMissionDataController.Instance().DebugSetNumPlayedMissions(m_numPlayedSideMissions);
    }

    public int[] m_levelSoldiers;
    public string[] m_ownedEquipment;
    public float m_totalPlayedStageTime;
    public int m_numPlayedSideMissions;
};
