/*
 * Counts active side missions for the HUD label and, on each click, cycles to the next one, moves
 * the globe to its location and posts a contract notice. A side mission holds only a location ID,
 * so the click resolves it through GlobeDataController to get coordinates and a name. The cached
 * count is reset whenever the widget is enabled, which forces a label refresh.
 */
using UnityEngine;

class SideMissionQuickLinkWidget : MonoBehaviour
{
    UILabel m_numMessagesLabel;
    int m_currentNumMissions = -1;
    int m_currentIndex = 0;
    GlobeSideMissionDataController m_sideMissionController;

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        m_sideMissionController = GlobeSideMissionDataController.Instance();
    }

    void OnEnable()
    {
        // -1 differs from any real count, so the next Update rewrites the label.
        m_currentNumMissions = -1;
    }

    void Update()
    {
        if (m_currentNumMissions != m_sideMissionController.GetNumActiveMissions())
        {
            m_currentNumMissions = m_sideMissionController.GetNumActiveMissions();
            m_numMessagesLabel.text = "" + m_currentNumMissions;
        }
    }

    void OnClick()
    {
        if (m_sideMissionController.GetNumActiveMissions() == 0)
        {
            return;
        }

        m_currentIndex++;

        // Wraps to 0 when past the end, including after missions have been removed since the last
        // click.
        if (m_currentIndex >= m_sideMissionController.GetNumActiveMissions())
        {
            m_currentIndex = 0;
        }

        GlobeSideMissionData sideMissionData = m_sideMissionController.GetActiveMission(m_currentIndex);
        // The mission's location ID is looked up here to get both the coordinates and the display
        // name used below.
        GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(sideMissionData.GetLocationID());

        GlobeController.Instance().SetTarget(locationData.GetCoords(), 0.1f);

        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Contract_Available"), locationData.GetLocationName()), locationData);
        }
        else
        {
            BattleLogWidget.Instance().ShowTickerText("Contract in " + locationData.GetLocationName() + ".", locationData);
        }
    }
}
