/*
 * Drives the battle log ticker: a coroutine polls globe locations and the soldier roster in turn
 * and writes at most one short notice at a time, each tied to a location, soldier or helicopter
 * that the goto button can jump to. Other widgets push notices through the public ShowTickerText
 * overloads. Those notices share the same display timer as the polling loop, so any notice holds
 * the ticker for five seconds before it is cleared. The widget also shows and hides a small
 * character dialog and toggles an animated button panel. The roster scan runs once per activation,
 * while the location scan repeats forever.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class BattleLogWidget : MonoBehaviour
{
    private List<GlobeLocationData> m_locations;
    private UILabelTicker m_battleLogTicker;
    private UILabel m_timeLabel;
    private GameObject m_gotoButton;

    /// <summary>
    /// Tracks which way the button panel was last sent, so the next click plays the animation the
    /// other way.
    /// </summary>
    private bool m_isShowingButtons;

    /// <summary>
    /// At most one of these three is non-null at a time, because every ShowTickerText call and
    /// HideTicker clear all three first. OnGotoClicked picks whichever one is set.
    /// </summary>
    private GlobeLocationData m_gotoLocation;
    private SoldierData m_gotoSoldier;
    private HelicopterData m_gotoHelicopter;

    private CharacterDialog m_characterDialog;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance() returns null before the widget wakes
    /// and after it is destroyed.
    /// </summary>
    static BattleLogWidget g_instance = null;
    public static BattleLogWidget Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        m_battleLogTicker = GameObjectUtils.GetChildComponent<UILabelTicker>(transform, "BattleLogLabel");
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeLabel");
        m_gotoButton = GameObjectUtils.FindChildGameObject(transform, "ButtonView");

        m_characterDialog = gameObject.GetComponentInChildren<CharacterDialog>();
        // The dialog starts hidden and appears only through ShowSmallCharacter or
        // ShowSmallCharacterGoto.
        m_characterDialog.gameObject.SetActiveRecursively(false);

        g_instance = this;
    }

    void OnDestroy()
    {
        g_instance = null;
    }

    /// <summary>
    /// Each screen transition clears the ticker and dialog. If the widget is still enabled, it also
    /// reloads the location list and starts the polling coroutine. This is the only place the
    /// coroutine starts, so it must run before CheckLocation can index m_locations.
    /// </summary>
    void OnTransitionToScreenStarted()
    {
        HideTicker();
        m_characterDialog.gameObject.SetActiveRecursively(false);

        if (m_isEnabled)
        {
            m_locations = GlobeDataController.Instance().GetLocations();
            StartCoroutine(RoundRobinUpdate());
        }
    }

    /// <summary>
    /// Stopping coroutines here halts the polling loop. It resumes only on the next
    /// OnTransitionToScreenStarted.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Clearing m_isEnabled keeps later screen transitions from restarting the loop. It also makes
    /// ShowSmallCharacter calls do nothing.
    /// </summary>
    public void Disable()
    {
        StopAllCoroutines();
        m_isEnabled = false;
    }

    /// <summary>
    /// The same animation clip plays forward to show the buttons and backward (speed -1) to hide
    /// them.
    /// </summary>
    void OnShowClicked()
    {
        AnimationState anim = animation["FE_BattleLogButtons"];
        if (m_isShowingButtons)
        {
            anim.speed = -1.0f;
        }
        else
        {
            anim.speed = 1.0f;
        }

        // If the clip is idle, it is rewound to the matching end: to its length when reversing, to
        // zero when going forward. If the clip is mid-play, only its speed flips, so it turns
        // around from where it is.
        if (!animation.isPlaying)
        {
            if (anim.speed < 0.0f)
            {
                anim.time = anim.length;
            }
            else
            {
                anim.time = 0.0f;
            }
        }

        m_isShowingButtons = !m_isShowingButtons;
        animation.Play("FE_BattleLogButtons");
    }

    /// <summary>
    /// Round-robin cursors into the roster and location lists, plus the time gate for soldier
    /// checks. They persist across coroutine restarts.
    /// </summary>
    private int m_soldierRR;
    private float m_timeToCheckSoldier;
    private int m_locationRR;

    private bool m_isEnabled = true;

    /// <summary>
    /// Starts far in the past so the first pass through the loop does not wait.
    /// </summary>
    private float m_lastShowMessageTime = -1000.0f;

    /// <summary>
    /// One check runs per frame after a one-frame yield. After each check, the loop waits until
    /// five seconds have passed since the last notice or dialog, then clears the ticker. When
    /// nothing was shown recently, it falls straight through and clears the ticker every frame.
    /// </summary>
    IEnumerator RoundRobinUpdate()
    {
        int locationTurn = 0;

        while (m_isEnabled)
        {
            yield return 0;

            // Fifty location checks run for every soldier check. For example, turns 0 to 49 check
            // locations, turn 50 checks a soldier and resets the counter.
            if (locationTurn < 50)
            {
                CheckLocation();
                ++locationTurn;
            }
            else
            {
                CheckSoldiers();
                locationTurn = 0;
            }

            // m_lastShowMessageTime is also set by the public ShowTickerText overloads and by the
            // dialog methods, so notices from other widgets hold the loop too.
            while (Time.time - m_lastShowMessageTime < 5.0f)
            {
                yield return 0;
            }

            HideTicker();
        }
    }

    /// <summary>
    /// Looks at one soldier per call, in roster order. It returns true when it posts a notice.
    /// Upgrade notices take priority over injury notices for the same soldier.
    /// </summary>
    bool CheckSoldiers()
    {
        if (Time.time < m_timeToCheckSoldier)
        {
            return false;
        }

        List<SoldierData> soldiers = SoldierRoster.Instance().m_soldiers;

        // Once the cursor passes the end of the roster, the time gate is set to float.MaxValue.
        // This switches soldier checks off for good, because nothing resets the cursor or the
        // gate.
        if (m_soldierRR >= soldiers.Count)
        {
            m_timeToCheckSoldier = float.MaxValue;
            return false;
        }

        SoldierData soldier = soldiers[m_soldierRR];
        ++m_soldierRR;

        if (soldier.HasAvailableUpgrade())
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.instance.Get("TEXT_Soldier_To_Train"), soldier.GetName()), soldier);
            }
            else
            {
                ShowTickerText(soldier.GetName() + " is available to train.", soldier);
            }
            return true;
        }

        // An injured soldier in the field cannot be reached directly, so the notice is tied to
        // their helicopter and the goto button centres the globe on it.
        if (soldier.GetHealth() < 0.3f && soldier.IsOnMission())
        {
            HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(soldier.GetHelicopterID());
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.instance.Get("TEXT_Soldier_Seriously_Injured"), soldier.GetName()), helicopter);
            }
            else
            {
                ShowTickerText(soldier.GetName() + " is seriously injured. Medication is available at base.", helicopter);
            }
            return true;
        }

        return false;
    }

    private List<GlobeLocationData> m_infectionCloseReported = new List<GlobeLocationData>(16);
    private List<GlobeLocationData> m_civiliansEvacuatingReported = new List<GlobeLocationData>(16);
    private List<GlobeLocationData> m_civiliansKilledReported = new List<GlobeLocationData>(16);

    /// <summary>
    /// Advances to the next location and posts at most one notice, returning true when it does. The
    /// checks run in priority order: civilians killed, then trapped or evacuating, then infection
    /// close, then funds to collect. The three reported lists keep a condition from being announced
    /// again until it has cleared.
    /// </summary>
    bool CheckLocation()
    {
        // The cursor is advanced before reading, so after a fresh start the first location checked
        // is index 1. It wraps to 0 at the end of the list.
        ++m_locationRR;
        if (m_locationRR >= m_locations.Count)
        {
            m_locationRR = 0;
        }

        GlobeLocationData location = m_locations[m_locationRR];

        // The population threshold is 0.2. A location is announced once while infected above 0.01
        // with population above 0.2, and becomes eligible again after dropping out of that state.
        if (location.GetInfectionLevel() > 0.01f && location.GetCurrentPopulation() > 0.2f)
        {
            if (!m_civiliansKilledReported.Contains(location))
            {
                m_civiliansKilledReported.Add(location);
                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowTickerText(string.Format(Localization.instance.Get("TEXT_People_Being_Killed"), location.GetLocationName()), location);
                }
                else
                {
                    ShowTickerText("The people of " + location.GetLocationName() + " are being killed...", location);
                }
                return true;
            }
        }
        else
        {
            // Leaving the state removes the location, so a later return to it is reported afresh.
            m_civiliansKilledReported.Remove(location);
        }

        if (location.IsEvacuating() && location.GetCurrentPopulation() > 0.2f &&
            !location.IsInfected())
        {
            // A location is trapped when every linked neighbour is infected, for example 3
            // infected neighbours out of 3 links. This branch does not consult the reported list,
            // so it posts each time the location comes round.
            if (location.GetNumInfectedNeighbours() == location.GetNumLinks())
            {
                m_civiliansEvacuatingReported.Add(location);
                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowTickerText(string.Format(Localization.instance.Get("TEXT_People_Trapped"), location.GetLocationName()), location);
                }
                else
                {
                    ShowTickerText("The people of " + location.GetLocationName() + " are trapped!", location);
                }
                return true;
            }
            else if (!m_civiliansEvacuatingReported.Contains(location))
            {
                m_civiliansEvacuatingReported.Add(location);
                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Evacuating"), location.GetLocationName()), location);
                }
                else
                {
                    ShowTickerText(location.GetLocationName() + " is evacuating...", location);
                }
                return true;
            }
        }
        else
        {
            m_civiliansEvacuatingReported.Remove(location);
        }

        if (!location.IsInfected())
        {
            if (location.IsProtectionMission() || location.IsOutbreakWaiting())
            {
                // The location counts as threatened when its highest incoming link infection
                // exceeds 0.7. It stays reported until that value falls back to 0.7 or below while
                // the location is still uninfected and under protection or awaiting an outbreak.
                bool infectionIsClose = location.GetMaxIncomingLinkInfection() > 0.7f;
                if (!m_infectionCloseReported.Contains(location))
                {
                    if (infectionIsClose)
                    {
                        m_infectionCloseReported.Add(location);
                        if (BuildSettings.UseLocalisedStrings())
                        {
                            ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Infection_Close"), location.GetLocationName()), location);
                        }
                        else
                        {
                            ShowTickerText("The infection is getting close to  " + location.GetLocationName() + ".", location);
                        }
                        return true;
                    }
                }
                else if (!infectionIsClose)
                {
                    m_infectionCloseReported.Remove(location);
                }
            }
        }

        // No reported list is kept here, so the funds notice repeats each time the location comes
        // round while the payday is ready.
        if (!location.IsInfected() && location.IsProtectionMission() && location.IsPaydayReady())
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                ShowTickerText(string.Format(Localization.instance.Get("TEXT_City_Funds_To_Collect"), location.GetLocationName()), location);
            }
            else
            {
                ShowTickerText(location.GetLocationName() + " has funds to collect.", location);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shared body of the public overloads. It stamps the local wall-clock time (9:05 shows as
    /// "09:05"), restarts the five-second hold and shows the goto button.
    /// </summary>
    void ShowTickerText(string text)
    {
        DateTime dateTime = DateTime.Now;
        m_timeLabel.text = string.Format("{0:00}:{1:00}", dateTime.Hour, dateTime.Minute);

        m_battleLogTicker.SetText(text);

        // All goto targets are cleared here so that each overload, which runs this first, leaves
        // exactly its own target set.
        m_gotoLocation = null;
        m_gotoSoldier = null;
        m_gotoHelicopter = null;

        m_lastShowMessageTime = Time.time;

        m_gotoButton.SetActiveRecursively(true);
    }

    public void ShowTickerText(string text, GlobeLocationData location)
    {
        ShowTickerText(text);
        m_gotoLocation = location;
    }

    public void ShowTickerText(string text, SoldierData soldier)
    {
        ShowTickerText(text);
        m_gotoSoldier = soldier;
    }

    public void ShowTickerText(string text, HelicopterData helicopter)
    {
        ShowTickerText(text);
        m_gotoHelicopter = helicopter;
    }

    void HideTicker()
    {
        m_battleLogTicker.SetText(string.Empty);
        m_timeLabel.text = string.Empty;

        m_gotoLocation = null;
        m_gotoSoldier = null;
        m_gotoHelicopter = null;

        m_gotoButton.SetActiveRecursively(false);
    }

    /// <summary>
    /// The checks run in order: location, then soldier, then helicopter. A soldier opens the
    /// training screen; the other two centre the globe on their current coordinates.
    /// </summary>
    void OnGotoClicked()
    {
        if (m_gotoLocation != null)
        {
            GlobeController.Instance().SetTarget(m_gotoLocation.GetCoords(), 0.1f);
        }
        else if (m_gotoSoldier != null)
        {
            FrontEndStateController.Instance().SetSelectedSoldier(m_gotoSoldier);
            FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
        }
        else if (m_gotoHelicopter != null)
        {
            GlobeController.Instance().SetTarget(m_gotoHelicopter.GetCurrentCoords(), 0.1f);
        }
        else
        {
            Debug.LogError("No goto object set");
        }
    }

    /// <summary>
    /// Ignored while the widget's object is inactive or after Disable. Setting
    /// m_lastShowMessageTime makes the polling loop wait five seconds before posting or clearing
    /// anything.
    /// </summary>
    public void ShowSmallCharacter(string message, bool tickerText = true, float autoContinueAfterTime = 0.0f)
    {
        if (gameObject.active && m_isEnabled)
        {
            m_characterDialog.gameObject.SetActiveRecursively(true);
            m_characterDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
            m_lastShowMessageTime = Time.time;
        }
    }

    public void ShowSmallCharacterGoto(string message, string gotoText, ContinueCallback callback, 
                                       bool tickerText = true, float autoContinueAfterTime = 0.0f)
    {
        if (gameObject.active && m_isEnabled)
        {
            m_characterDialog.gameObject.SetActiveRecursively(true);
            m_characterDialog.Init(message, tickerText, autoContinueAfterTime, gotoText, callback);
            m_lastShowMessageTime = Time.time;
        }
    }

    /// <summary>
    /// Hides only the dialog; the ticker text and goto button stay as they are.
    /// </summary>
    public void CloseAll()
    {
        m_characterDialog.gameObject.SetActiveRecursively(false);
    }
}
