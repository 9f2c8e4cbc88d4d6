/*
 * Drives in-mission hints and one-time tutorial pop-ups for the local player. Start uses the
 * number of missions played to decide which hints are still relevant. OnEnable starts a coroutine
 * that waits for the HUD, then launches whichever of the melee and grenade tutorials has not been
 * shown yet. Update waits for the help pop-up and hint bar to be free for 15 seconds, then checks
 * each hint condition and sends text through ShowHint. Flags that persist across missions live on
 * PettyData; flags that last one mission are fields here.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hints : MonoBehaviour
{
    public Hints()
    {
    }

    private SelectedTargetRotaryList m_targetList;
    /// <summary>
    /// Starts far in the past so the 15-second gap is already met if the pop-up and hint bar exist
    /// and are idle from the first frame.
    /// </summary>
    private float m_lastHintTime = -10000.0f;
    /// <summary>
    /// Damage total seen on the previous check; the keep-moving hint fires only when the current
    /// total is higher.
    /// </summary>
    private float m_lastDamageTaken = -1.0f;
    private bool m_showKeepMovingHint = true;
    private const float s_timeBetweenHints = 15.0f;
    private TutorialWidget m_tutorials;
    /// <summary>
    /// Starts at -1, which differs from any soldier index, so the first Update always records a
    /// fresh damage baseline.
    /// </summary>
    private int m_lastLeaderIndex = -1;
    private bool m_usedChaining = false;
    /// <summary>
    /// When true, ShowHint uses the help pop-up instead of the timed hint bar.
    /// </summary>
    private bool m_useTheBoss = false;

    private void Awake()
    {
    }

    void Start()
    {
        m_targetList = gameObject.GetComponent<SelectedTargetRotaryList>();
        // For example, n = 4 turns the keep-moving hint on, leaves the chaining hint pending (4 is
        // not above 5) and routes hints to the bar (4 is not below 3).
        int n = InGameProgressionData.Instance().GetNumMissionsPlayed();
        m_showKeepMovingHint = n < 10;
        m_usedChaining = n > 5;
        m_useTheBoss = n < 3;

    }

    void OnEnable()
    {
        // Tutorial pop-ups are started in every mode except the tutorial mode.
        if (CurrentMissionSetup.Instance().GetMode() != eMode.TUTORIAL)
        {
            StartCoroutine(StartTutorialMovies());
        }
    }

    IEnumerator StartTutorialMovies()
    {
        while (HUDPanelController.Instance() == null)
        {
            yield return 0;
        }

        // Passing true includes inactive children, so the widget is found even while hidden; the
        // first match is used.
        m_tutorials = HUDPanelController.Instance().GetComponentsInChildren<TutorialWidget>(true)[0];

        if (!PettyData.Instance().m_shownMeleeHint)
        {
            StartCoroutine(UpdateMeleeTutorial());
        }

        if (!PettyData.Instance().m_shownGrenadesHint)
        {
            StartCoroutine(UpdateGrenadesTutorial());
        }
    }

    public void UseTheBoss()
    {
        m_useTheBoss = true;
    }

    void Update()
    {
        
        
        
        // While either HUD element is missing or busy, the timer keeps restarting, so the 15
        // seconds count from the moment both become free.
        if(HudHelpPopUp.Instance() == null || HudHelpPopUp.Instance().IsShowing() || HintBar.Instance() == null || HintBar.Instance().IsShowingMessage())
        {
            m_lastHintTime = Time.time;
            return;
        }

        if(Time.time - m_lastHintTime < s_timeBetweenHints)
        {
            return;
        }

        if(m_targetList == null)
        {
            return;
        }

        if (PlayerScore.Instance() == null)
        {
            return;
        }

        // When leadership moves to another soldier, the damage baseline is reset to that soldier's
        // total, so its damage is not compared with the previous soldier's.
        if (m_lastLeaderIndex != LocalPlayer.Instance().GetSoldierIndex())
        {
            m_lastLeaderIndex = LocalPlayer.Instance().GetSoldierIndex();
            m_lastDamageTaken = LocalPlayer.Instance().GetTotalDamageTaken();
        }

        if(m_showKeepMovingHint)
        {
            float newDamage = LocalPlayer.Instance().GetTotalDamageTaken();
            if(m_targetList.HasTarget() && newDamage > m_lastDamageTaken)
            {
                // sqrMagnitude below 1 means the soldier moves slower than 1 unit per second.
                if(LocalPlayer.Instance().rigidbody.velocity.sqrMagnitude < 1.0f && m_targetList.GetTimeTargetLastSelected(0) > 2.0f)
                {
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        ShowHint(Localization.instance.Get("TEXT_Hint_Move_Shoot"));
                    }
                    else
                    {
                        ShowHint("Keep moving while shooting");
                    }
                    m_showKeepMovingHint = false;
                }
            }

            // Updated on every pass while this hint is pending, so only damage taken since the
            // previous pass can trigger it.
            m_lastDamageTaken = newDamage;
        }

        if(!PettyData.Instance().m_shownRubEnemiesHint && m_targetList.HasTarget() && m_targetList.GetNumRubs() > 4)
        {
            float closestDistanceSq = LocalSoldierController.Instance().GetClosestSoldierDistanceSq(m_targetList.GetTargetPosition(0));
            // 25 is a squared distance, so the hint needs the nearest soldier to be more than 5
            // units from the first target.
            if(closestDistanceSq > 25.0f)
            {
                PettyData.Instance().m_shownRubEnemiesHint = true;
                if (BuildSettings.UseLocalisedStrings())
                {
                    ShowHint(Localization.instance.Get("TEXT_Hint_Drag_Once"));
                }
                else
                {
                    ShowHint("You only need to drag over enemies once to target them.");
                }
                return;
            }
        }

        if(!m_usedChaining)
        {
            if(PlayerScore.Instance().GetNumChainBonuses() > 2)
            {
                m_usedChaining = true;
            }
            else
            {
                // For example, a maximum of 30 with 15 alive gives 15, which is above 10 and shows
                // the hint.
                int numUnspottedEnemies = EnemyUpdateController.Instance().GetMaxNumEnemies() - EnemyUpdateController.Instance().GetNumEnemiesAlive();
                if(numUnspottedEnemies > 10)
                {
                    if (BuildSettings.UseLocalisedStrings())
                    {
                            ShowHint(Localization.instance.Get("TEXT_Hint_Chain_Bonus"));
                    }
                    else
                    {
                        ShowHint("Target multiple enemies for a chain bonus");
                    }
                    m_lastHintTime = Time.time;
                    m_usedChaining = true;
                    return;
                }
            }
        }

        // This hint always goes to the help pop-up and ignores m_useTheBoss; its flag is stored on
        // PettyData, so it shows once.
        if(!PettyData.Instance().m_shownHeathPackHint && LocalSoldierController.Instance().CanApplyHealthPack() && PlayerData15.Instance().GetNumHealthPacks() > 0)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Hint_Health_Pack"), true);
            }
            else
            {
                HudHelpPopUp.Instance().ShowMessage("Press the health pack button to instantly heal all your soldiers.", true);
            }
            PettyData.Instance().m_shownHeathPackHint = true;
        }
    }

    /// <summary>
    /// Routes hint text either to the help pop-up or to the hint bar for 5 seconds, depending on
    /// m_useTheBoss.
    /// </summary>
    private void ShowHint(string message)
    {
        if(m_useTheBoss)
        {
            HudHelpPopUp.Instance().ShowMessage(message, m_useTheBoss);
        }
        else
        {
            HintBar.Instance().ShowHelp(message, 5.0f);
        }
    }

    private IEnumerator UpdateMeleeTutorial()
    {
        while(true)
        {
            // Polls once per frame until an enemy comes within 5 units.
            while(EnemyUpdateController.Instance().GetClosestEnemyDistance() > 5.0f) { yield return 0; }

            // If the game is already paused, waits for it to resume and then lets one more second
            // of play pass before pausing again.
            if (Time.timeScale == 0.0f)
            {
                while (Time.timeScale == 0.0f) { yield return 0; }
                yield return new WaitForSeconds(1.0f);
            }

            LogTutorial("Showing melee tutorial");
            m_tutorials.OnMeleeClicked();
            // Pauses the game and mutes the mix while the tutorial is open; the saved SFX volume
            // is restored after it closes.
            Time.timeScale = 0.0f;
            AudioManager.Instance().SetMix(0.0f);
            while (m_tutorials.IsShowingTutorial()) { yield return 0; }
            AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
            // Counts frames instead of using WaitForSeconds, because WaitForSeconds runs on scaled
            // time and would never finish while timeScale is 0.
            for (int i = 0; i < 30;++i )
            {
                yield return 0;
            }
            Time.timeScale = 1.0f;
            PettyData.Instance().m_shownMeleeHint = true;
            yield break;
        }
    }

    private IEnumerator UpdateGrenadesTutorial()
    {
        // Lets 10 seconds of play pass, then checks every 3 seconds until neither the pop-up nor
        // the hint bar is showing.
        yield return new WaitForSeconds(10.0f);
        while((HudHelpPopUp.Instance() != null && HudHelpPopUp.Instance().IsShowing()) || (HintBar.Instance() != null && HintBar.Instance().IsShowingMessage()))
        {
            yield return new WaitForSeconds(3.0f);
        }
        LogTutorial("Showing grenades tutorial");
        m_tutorials.OnGrenadesClicked();
        Time.timeScale = 0.0f;
        AudioManager.Instance().SetMix(0.0f);
        while (m_tutorials.IsShowingTutorial()) { yield return 0; }
        AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
        for (int i = 0; i < 30; ++i)
        {
            yield return 0;
        }
        Time.timeScale = 1.0f;
        PettyData.Instance().m_shownGrenadesHint = true;
    }

    private void LogTutorial(string action)
    {
        // Adds two tutorial fields to the tracker's parameter dictionary and logs them under the
        // TutorialSteps event.
        Dictionary<string, string> dic = AnalyticsTracker.Instance().GetParamsDictionary();
        dic.Add("TutorialEvent", action);
        dic.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
        AnalyticsTracker.Instance().LogEvent("TutorialSteps", dic);
    }
}
