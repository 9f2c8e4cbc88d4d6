/*
 * Displays the selected soldier's name, level and state, and redraws when the soldier's location
 * changes. OnTransitionToScreenStarted reads the selected soldier from the front-end state
 * controller, caches the labels, broadcasts OnSetSoldier to the children and draws the first view.
 * Update then checks the location every frame.
 */
using UnityEngine;


class SoldierInfoScreen : MonoBehaviour
{
    SoldierData m_soldier = null;

    UILabel m_nameLabel;
    UILabel m_levelLabel;
    UILabel m_StateLabel;

    /// <summary>
    /// Starts at AT_BASE, so Update redraws only once the location differs from the last one seen;
    /// the transition handler draws the first view itself.
    /// </summary>
    eSoldierLocation m_lastState = eSoldierLocation.AT_BASE;

    void Update()
    {
        // The null check keeps Update idle until a transition has supplied a soldier.
        if (m_soldier != null && m_lastState != m_soldier.GetLocation())
        {
            m_lastState = m_soldier.GetLocation();
            UpdateView();
        }

    }

    void OnTransitionToScreenStarted()
    {
        m_soldier = FrontEndStateController.Instance().GetSelectedSoldier();

        m_nameLabel = GameObjectUtils.FindChildTransform(transform, "Name").GetComponentInChildren<UILabel>();
        m_levelLabel = GameObjectUtils.FindChildTransform(transform, "Level").GetComponentInChildren<UILabel>();
        m_StateLabel = GameObjectUtils.FindChildTransform(transform, "State").GetComponentInChildren<UILabel>();

        GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier);
        UpdateView();

    }

    void UpdateView()
    {
        m_nameLabel.text = m_soldier.GetName();
        m_levelLabel.text = m_soldier.GetLevel().ToString();
        m_StateLabel.text = m_soldier.GetDisplayState();
    }

    void OnTrainClicked()
    {
        FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
        FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
    }

    void OnBackClicked()
    {
        FrontEndStateController.Instance().PushScreen("SoldierRosterScreen");
    }

}
