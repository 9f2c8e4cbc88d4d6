/*
 * Cycles the globe camera through all helicopters in index order, one per click, and posts a
 * ticker notice naming the squad. Unlike the ground team quick link, it applies no filter. Its
 * counter is set only on enable.
 */
using UnityEngine;

class HelicopterQuickLinkWidget : MonoBehaviour
{
    private UILabel m_numMessagesLabel;
    private HelicopterDataController m_helicopterController;
    private int m_currentIndex;

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        m_helicopterController = HelicopterDataController.Instance();
    }

    void OnEnable()
    {
        // Re-enabling restarts the cycle from the first helicopter.
        m_currentIndex = 0;
        m_numMessagesLabel.text = string.Empty + m_helicopterController.GetNumHelicopters();
    }

    void OnClick()
    {
        if (m_helicopterController.GetNumHelicopters() == 0)
        {
            return;
        }

        // Wraps to 0 past the last index, including when helicopters were removed since the last
        // click. For example, with two helicopters, clicks visit 0 and 1, then 0 again.
        if (m_currentIndex >= m_helicopterController.GetNumHelicopters())
        {
            m_currentIndex = 0;
        }

        HelicopterData heli = m_helicopterController.GetHelicopterByIndex(m_currentIndex);
        ++m_currentIndex;
        GlobeController.Instance().SetTarget(heli.GetCurrentCoords(), 0.1f);
        BattleLogWidget.Instance().ShowTickerText(heli.GetSquadName() + ".", heli);
    }
}
