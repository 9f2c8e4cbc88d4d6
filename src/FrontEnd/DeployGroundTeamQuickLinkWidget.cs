/*
 * Counts helicopters whose squads can start a ground mission and cycles the globe camera through
 * them on each click. Every frame the list is rebuilt from all helicopters. A helicopter is kept
 * only if it reports ready for a ground mission and its current location accepts a ground team.
 * The counter label shows the list size. Each click centres the globe on the next helicopter and
 * posts a ticker notice tied to it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

class DeployGroundTeamQuickLinkWidget : MonoBehaviour
{
    private UILabel m_numMessagesLabel;
    private HelicopterDataController m_helicopterController;
    private int m_currentIndex;

    /// <summary>
    /// Reused and cleared every frame rather than reallocated.
    /// </summary>
    private List<HelicopterData> m_helicopters = new List<HelicopterData>(32);

    void Awake()
    {
        m_numMessagesLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageCounterLabel");
        m_helicopterController = HelicopterDataController.Instance();
    }

    void OnEnable()
    {
        m_currentIndex = 0;
        // Shows the total helicopter count until the first Update replaces it with the filtered
        // count.
        m_numMessagesLabel.text = string.Empty + m_helicopterController.GetNumHelicopters();
    }

    void Update()
    {
        m_helicopters.Clear();
        for (int i = 0; i < m_helicopterController.GetNumHelicopters(); i++)
        {
            HelicopterData heli = m_helicopterController.GetHelicopterByIndex(i);
            if (heli.IsReadyForGroundMission())
            {
                GlobeLocationData location = GlobeDataController.Instance().GetLocationData(heli.GetLocationID());
                if (location.CanAGroundTeamGoIn())
                {
                    m_helicopters.Add(heli);
                }
            }
        }

        m_numMessagesLabel.text = string.Empty + m_helicopters.Count;
    }

    /// <summary>
    /// Does nothing when no helicopter qualifies.
    /// </summary>
    void OnClick()
    {
        if (m_helicopters.Count == 0)
        {
            return;
        }

        // Wraps the cursor, which also covers a list that shrank since the last click. With three
        // entries, clicks visit 0, 1 and 2, then 3 ≥ 3 resets the cursor to 0.
        if (m_currentIndex >= m_helicopters.Count)
        {
            m_currentIndex = 0;
        }

        HelicopterData heli = m_helicopters[m_currentIndex];
        ++m_currentIndex;
        GlobeController.Instance().SetTarget(heli.GetCurrentCoords(), 0.1f);

        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowTickerText(string.Format(Localization.instance.Get("TEXT_Squad_Ready_For_Mission"), heli.GetSquadName()), heli);
        }
        else
        {
            BattleLogWidget.Instance().ShowTickerText(heli.GetSquadName() + " ready for ground mission.", heli);
        }
    }
}
