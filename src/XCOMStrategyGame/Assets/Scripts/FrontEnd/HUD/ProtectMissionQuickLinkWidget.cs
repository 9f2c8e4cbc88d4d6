/*
 * Shows the number of active protection missions and, on each click, centres the globe on the next
 * mission's location. Clicking also posts a ticker line whose wording depends on whether that
 * location is infected and on whether localised strings are enabled. The label is rewritten only
 * when the polled mission count changes.
 */
using UnityEngine;

class ProtectMissionQuickLinkWidget : MonoBehaviour
{
    UILabel m_numMessagesLabel;
    GlobeProtectionMissionDataController m_missionController;
    /// <summary>
    /// Starts at -1 so the first Update always writes the label, since no mission count can be
    /// negative.
    /// </summary>
    int m_currentNumMissions = -1;
    int m_currentIndex = 0;

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        m_missionController = GlobeProtectionMissionDataController.Instance();
    }

    void Update()
    {
        if (m_currentNumMissions != m_missionController.GetNumActiveMissions())
        {
            m_currentNumMissions = m_missionController.GetNumActiveMissions();
            m_numMessagesLabel.text = "" + m_currentNumMissions;
        }
    }

    void OnClick()
    {
        // Returning on zero also keeps the index wrap below from reading an empty list.
        if (m_missionController.GetNumActiveMissions() == 0)
        {
            return;
        }

        m_currentIndex++;

        // Wraps to the first mission and also covers a list that shrank since the last click, e.g.
        // index 5 with 2 missions becomes 0.
        if (m_currentIndex >= m_missionController.GetNumActiveMissions())
        {
            m_currentIndex = 0;
        }

        GlobeLocationData location = m_missionController.GetActiveMission(m_currentIndex);

        GlobeController.Instance().SetTarget(location.GetCoords(), 0.1f);

        // Four message variants follow: infected or not, each either localised or in literal
        // English, and all of them name the location.
        if (location.IsInfected())
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Strategic_Infected"), location.GetLocationName()), location);
            }
            else
            {
                BattleLogWidget.Instance().ShowTickerText("Strategic Location " + location.GetLocationName() + ". Clear the infection.", location);
            }
        }
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Strategic_Uninfected"), location.GetLocationName()), location);
            }
            else
            {
                BattleLogWidget.Instance().ShowTickerText("Strategic Location " + location.GetLocationName() + ". Keep uninfected.", location);
            }
        }
    }
}
