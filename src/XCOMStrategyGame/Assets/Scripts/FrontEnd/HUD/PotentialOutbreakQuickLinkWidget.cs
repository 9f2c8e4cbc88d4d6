/*
 * Shows how many potential outbreak locations exist, and on each click swings the globe to the
 * next one and posts a ticker message naming it. Update polls the outbreak controller every frame
 * but rewrites the label only when the count differs from the cached value. OnEnable resets that
 * cache so the label is refreshed on the first frame after the widget is shown again.
 */
using UnityEngine;

class PotentialOutbreakQuickLinkWidget : MonoBehaviour
{
    UILabel m_numMessagesLabel;
    OutbreakDataController m_outbreakController;
    /// <summary>
    /// -1 can never equal a location count, so the first Update always writes the label.
    /// </summary>
    int m_currentNum = -1;
    /// <summary>
    /// Incremented before use, so with three locations the clicks visit indices 1, 2, 0, 1 and so
    /// on.
    /// </summary>
    int m_currentIndex = 0;

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        m_outbreakController = OutbreakDataController.Instance();
    }

    void OnEnable()
    {
        m_currentNum = -1;
    }

    void Update()
    {
        if (m_currentNum != m_outbreakController.GetNumPotentialOutbreakLocations())
        {
            m_currentNum = m_outbreakController.GetNumPotentialOutbreakLocations();
            m_numMessagesLabel.text = "" + m_currentNum;
        }
    }

    void OnClick()
    {
        if (m_outbreakController.GetNumPotentialOutbreakLocations() == 0)
        {
            return;
        }

        m_currentIndex++;

        // Also catches the list shrinking between clicks: an index of 4 with 3 locations resets to
        // 0.
        if (m_currentIndex >= m_outbreakController.GetNumPotentialOutbreakLocations())
        {
            m_currentIndex = 0;
        }

        GlobeLocationData potentialOutbreakLocation = m_outbreakController.GetPotentialOutbreakLocation(m_currentIndex);

        GlobeController.Instance().SetTarget(potentialOutbreakLocation.GetCoords(), 0.1f);

        // The localised string takes the location name as its format argument; the other branch
        // builds the English text inline.
        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Virus_Sighted"), potentialOutbreakLocation.GetLocationName()), potentialOutbreakLocation);
        }
        else
        {
            BattleLogWidget.Instance().ShowTickerText("Virus sighted in " + potentialOutbreakLocation.GetLocationName() + ".", potentialOutbreakLocation);
        }
    }
}
