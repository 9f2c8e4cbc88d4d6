/*
 * Init must be called before anything else, since it caches the labels and the two state objects,
 * hands the soldier to the child widgets and draws the first view. Until then m_soldier is null,
 * so Update and OnClick do nothing. Update checks the assignment every frame and redraws only when
 * it differs from what is shown, so an assignment changed by any code appears on the next frame.
 * The helicopter full or has-space messages set a flag that blocks new assignments but never
 * removals.
 */
using UnityEngine;

// A soldier on the squad select list: name, level and health (the soldier's widgets below get OnSetSoldier).
// Pressing it assigns the soldier to the selected helicopter, or takes them off it again.
class SquadSelectSoldierItem : MonoBehaviour
{
    SoldierData m_soldier;
    HelicopterData m_helicopterData;
    /// <summary>
    /// Only stored here and returned unchanged by GetOrderScore.
    /// </summary>
    int m_orderScore;
    /// <summary>
    /// Changed only by OnHelicopterFull and OnHelicopterHasSpace; it is checked by CanAssign alone,
    /// so a full helicopter still lets a soldier be taken off.
    /// </summary>
    bool m_helicopterFull = false;

    UILabel m_nameLabel;
    UILabel m_levelLabel;
    GameObject m_assignedState;
    GameObject m_unassignedState;
    /// <summary>
    /// The assignment the state objects currently show; Update compares against it so the view is
    /// redrawn only on a change.
    /// </summary>
    bool m_showingAssigned;

    /// <summary>
    /// The soldier must not be null, since it is used straight away; with a null helicopterData the
    /// item always shows unassigned and a click can never assign.
    /// </summary>
    public void Init(SoldierData soldier, HelicopterData helicopterData, int orderScore)
    {
        m_soldier = soldier;
        m_helicopterData = helicopterData;
        m_orderScore = orderScore;

        m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
        m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LevelLabel");
        m_assignedState = GameObjectUtils.FindChildGameObject(transform, "AssignedState");
        m_unassignedState = GameObjectUtils.FindChildGameObject(transform, "UnAssignedState");

        if (m_nameLabel != null)
        {
            m_nameLabel.text = m_soldier.GetName();
        }
        if (m_levelLabel != null)
        {
            m_levelLabel.text = m_soldier.GetLevel().ToString();
        }

        // includeInactive is true, so widgets under switched-off children (such as a hidden state
        // object) also get the soldier.
        GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);
        UpdateView();
    }

    public int GetOrderScore()
    {
        return m_orderScore;
    }

    bool IsAssigned()
    {
        return m_helicopterData != null && m_soldier.IsAssignedToHelicopter(m_helicopterData.GetID());
    }

    // Soldiers waiting at the base or at HQ can join while there is room
    bool CanAssign()
    {
        eSoldierLocation location = m_soldier.GetLocation();
        return m_helicopterData != null && !m_helicopterFull && !m_soldier.IsDead() &&
               (location == eSoldierLocation.AT_BASE || location == eSoldierLocation.AT_HQ);
    }

    void Update()
    {
        if (m_soldier != null && IsAssigned() != m_showingAssigned)
        {
            UpdateView();
        }
    }

    void UpdateView()
    {
        m_showingAssigned = IsAssigned();
        if (m_assignedState != null)
        {
            // SetActiveRecursively switches the whole subtree, so everything under a state object
            // follows it.
            m_assignedState.SetActiveRecursively(m_showingAssigned);
        }
        if (m_unassignedState != null)
        {
            m_unassignedState.SetActiveRecursively(!m_showingAssigned);
        }
    }

    void OnClick()
    {
        if (m_soldier == null)
        {
            return;
        }

        if (IsAssigned())
        {
            // A soldier on a mission stays assigned; the click then only redraws.
            if (!m_soldier.IsOnMission())
            {
                m_soldier.RemoveFromHelicopter();
            }
        }
        else if (CanAssign())
        {
            m_soldier.AssignToHelicopter(m_helicopterData.GetID());
        }
        // Redraw at once rather than waiting for Update to notice the change.
        UpdateView();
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
