/*
 * Counts soldiers with an available upgrade plus primary and secondary equipment that is
 * upgradable and affordable, and shows the total on the HUD label. Instead of polling, it
 * registers for five signals in Awake and removes the same five in OnDestroy. Every handler,
 * including the screen-transition and resume callbacks, rebuilds both lists from scratch. A click
 * opens a screen for the first soldier and/or the first piece of equipment found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class UpgradeQuickLinkWidget : MonoBehaviour
{
    UILabel m_numMessagesLabel;
    /// <summary>
    /// Initial capacities only; Clear keeps the capacity, so refreshes normally avoid reallocating.
    /// </summary>
    List<SoldierData> m_soldiersWithUpgrades = new List<SoldierData>(32);
    List<Equipment> m_equipmentWithUpgrades = new List<Equipment>(64);

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        SigslotController.RegisterSlot(this, "OnEquipmentResearched");
        SigslotController.RegisterSlot(this, "OnEquipmentUpgraded");
        SigslotController.RegisterSlot(this, "OnResearchPointsSpent");
        SigslotController.RegisterSlot(this, "OnSoldierLevelledUp");
        SigslotController.RegisterSlot(this, "OnProfileUpdated");
    }

    void OnDestroy()
    {
        SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
        SigslotController.UnRegisterSlot(this, "OnEquipmentUpgraded");
        SigslotController.UnRegisterSlot(this, "OnResearchPointsSpent");
        SigslotController.UnRegisterSlot(this, "OnSoldierLevelledUp");
        SigslotController.UnRegisterSlot(this, "OnProfileUpdated");
    }

    /// <summary>
    /// Yielding 0 resumes the coroutine on the next frame, so the refresh reads state after the
    /// rest of this frame's work has run.
    /// </summary>
    IEnumerator DelayFrameRefreshUnlockables()
    {
        yield return 0;
        RefreshUnlockables();
    }

    void RefreshUnlockables()
    {
        m_soldiersWithUpgrades.Clear();

        List<SoldierData> allSoldiers = SoldierRoster.Instance().m_soldiers;

        foreach (SoldierData soldier in allSoldiers)
        {
            if (soldier.HasAvailableUpgrade())
            {
                m_soldiersWithUpgrades.Add(soldier);
            }
        }

        m_equipmentWithUpgrades.Clear();
        // Both calls append into the same cleared list through ref, so it holds primary items
        // followed by secondary ones.
        EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.PRIMARY, ref m_equipmentWithUpgrades);
        EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.SECONDARY, ref m_equipmentWithUpgrades);

        // For example, 2 soldiers and 3 items show "5".
        m_numMessagesLabel.text = "" + (m_soldiersWithUpgrades.Count + m_equipmentWithUpgrades.Count);
    }

    void OnClick()
    {
        // The two blocks are independent: when both lists are non-empty, SoldierTrainingScreen is
        // pushed and then GunInfoScreen on top of it.
        if (m_soldiersWithUpgrades.Count > 0)
        {
            FrontEndStateController.Instance().SetSelectedSoldier(m_soldiersWithUpgrades[0]);
            FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
        }

        if (m_equipmentWithUpgrades.Count > 0)
        {
            FrontEndStateController.Instance().SetSelectedEquipment(m_equipmentWithUpgrades[0]);
            FrontEndStateController.Instance().PushScreen("GunInfoScreen");
        }
    }

    void OnResetScenario()
    {
        RefreshUnlockables();
    }

    void OnProfileUpdated()
    {
        RefreshUnlockables();
    }

    void OnResearchPointsSpent(int num)
    {
        // Unity cannot start a coroutine on an inactive object, so the deferred refresh is skipped
        // while the widget is hidden.
        if (gameObject.active)
        {
            StartCoroutine(DelayFrameRefreshUnlockables());
        }
    }

    /// <summary>
    /// This handler and the two below ignore their argument and rebuild both lists in full.
    /// </summary>
    void OnEquipmentResearched(Equipment equipment)
    {
        RefreshUnlockables();
    }

    void OnEquipmentUpgraded(Equipment equipment)
    {
        RefreshUnlockables();
    }

    void OnSoldierLevelledUp(SoldierData soldier)
    {
        RefreshUnlockables();
    }

    void OnTransitionToScreenStarted()
    {
        RefreshUnlockables();
    }

    void OnScreenResumed()
    {
        RefreshUnlockables();
    }
}
