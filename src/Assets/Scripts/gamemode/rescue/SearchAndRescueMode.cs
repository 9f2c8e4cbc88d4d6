/*
 * Runs the rescue mission, in which the player finds stranded civilians and gets them extracted.
 * Awake adds the extraction and game-state components. The Start coroutine waits for the local
 * player, spawns the landing osprey with an intro message sized to the level's civilian count, and
 * then enables the extraction area in the first player spawn block. Once the osprey lands, Update
 * checks the end conditions, reports civilian deaths and refreshes the objective widget. When a
 * timer is present, it also gives the 30-second warning and calls for extraction. After finishing,
 * it counts down before submitting civilians saved against the level's count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game logic for the Search And Rescue game mode.
/// </summary>
public class SearchAndRescueMode : MonoBehaviour
{
    /// <summary>
    /// Every timer-driven check in Update is guarded by a null test on this field.
    /// </summary>
    private GameModeTimer m_timer;
    private GameModeExtractionLogic m_extractionLogic;
    private GameState m_gameState;
    private OspreyDropOff m_dropOffSetPiece;
    private LevelSpec m_levelSpec;
    private PlayerScore m_playerScore;
    private Health m_playerHealth;
    private float m_resultsTimer;
    private bool m_finished;
    /// <summary>
    /// Last reported number of civilian deaths, used so that each change is announced once.
    /// </summary>
    private int m_numCiviliansKilled;
    private bool m_helicopterTriggered;
    /// <summary>
    /// Starts at -1, which a packed value of non-negative counts never equals, so the first widget
    /// update always writes.
    /// </summary>
    private int m_lastPrimaryGoalValue = -1;

	private void Awake() 
    {
        m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState = gameObject.AddComponent<GameState>();
	}

    private IEnumerator Start() 
    {
        while (LocalPlayer.Instance() == null) { yield return 0; }
        LocalPlayer player = LocalPlayer.Instance();
        
        m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;


        // Set up the drop-off
        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
        GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
        m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
        // The singular intro is used for exactly one civilian. The second argument is true for the
        // first two plays.
        if (m_levelSpec.m_numCivilians == 1)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Rescue_Single"), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage("Find the stranded Scientist and get him back here to be extracted", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
            }
        }
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(string.Format(Localization.instance.Get("TEXT_Intro_Rescue_Multi"), m_levelSpec.m_numCivilians), PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage(m_levelSpec.m_numCivilians + " Scientists are stranded in the area, find them and get them back safely", PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 2);
            }
        }
        
        m_playerHealth = player.gameObject.GetComponent<Health>();
        
        // The extraction area is looked up under the first player spawn block and polled once per
        // frame until it appears. Rescue mode tells it to take civilians to the safe point.
        ExtractionArea extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>();
        while (extractionArea == null) { yield return 0; extractionArea = WorldGrid.Instance().m_playerSpawnBlocks[0].GetComponentInChildren<ExtractionArea>(); }
        extractionArea.m_takeCiviliansToSafePoint = true;
        extractionArea.gameObject.SetActiveRecursively(true);

        m_playerScore = PlayerScore.Instance();

        ObjectiveWidget.Instance().SetIcon(eMode.RESCUE);
	}

	private void Update() 
    {
        if (!m_gameState.HasStarted())
        {
            if (m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            else
            {
                return;
            }
        }
        if (m_finished)
        {
            if ( m_resultsTimer < 0f )
            {
                // Extracted players wait until the helicopter has been airborne for more than 2.5
                // seconds. Otherwise results follow once the timer drops below 0.
                if ( !m_extractionLogic.IsPlayerExtracted() || ( m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f ) ) 
                {
                    // Give the drone time to fly away before bringing up the results screen.
                    CurrentMissionResults results = CurrentMissionResults.Instance();
                    // Civilians saved come from the extraction logic and are scored against the
                    // level's configured total.
                    RescueResults rescueResults = new RescueResults(m_extractionLogic.GetCiviliansSaved(), m_levelSpec.m_numCivilians);
                    results.MissionFinished(rescueResults, m_extractionLogic.IsPlayerExtracted());
                    FlowController.Instance().LoadResultsScreen();
                    this.enabled = false;
                }
            }
            m_resultsTimer -= Time.deltaTime;
            return;
        }

        if ( LocalSoldierController.Instance().AreAllDeadAndNotRevivable() )
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_All_Soldiers_Killed"), 3.0f);
            }
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage("ALL YOUR SOLDIERS HAVE BEEN KILLED!", 3.0f);
            }
            m_finished = true;
            m_resultsTimer = 3f;
        }

        // Everyone aboard ends the mission with a 6-second delay and marks the game finished.
        if (m_extractionLogic.IsEveryoneInChopper())
        {
            m_finished = true;
            m_resultsTimer = 6f;
            m_gameState.SetFinished();
        }

        if (m_timer != null && m_timer.GetTimeToExtraction() < 0f)
        {
            // At time-up the mission only continues if the player is in the area and extraction
            // has been called. Otherwise it ends with a 5-second delay.
            if (!m_extractionLogic.IsPlayerInArea() 
                || !m_extractionLogic.IsExtractionCalled() )
            {
                m_extractionLogic.OnTimeUp();
                m_finished = true;
                m_resultsTimer = 5f;
            }
        }

        if (!m_finished)
        {
            int initialCiviliansCount = CivilianController.Instance().GetNumCivilians();
            // Killed is the initial count minus those alive. For example, 4 initial with 3 alive
            // gives 1, and with 0 alive gives 4, which triggers the all-killed message. Two deaths
            // in one frame produce a single message.
            int numCiviliansKilled = initialCiviliansCount - CivilianController.Instance().GetNumCiviliansAlive();
            if (numCiviliansKilled != m_numCiviliansKilled)
            {
                if (initialCiviliansCount == numCiviliansKilled)
                {
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_They_Have_All_Been_Killed"), 3.0f);
                    }
                    else
                    {
                        MessageManager2d.Instance().AddPrimaryMessage("THEY HAVE ALL BEEN KILLED!", 3.0f);
                    }
                }
                else
                {
                    if (BuildSettings.UseLocalisedStrings())
                    {
                        MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_A_Client_Killed"), 3.0f);
                    }
                    else
                    {
                        MessageManager2d.Instance().AddPrimaryMessage("A CLIENT HAS BEEN KILLED!", 3.0f);
                    }
                }
                m_numCiviliansKilled = numCiviliansKilled;
            }
        }

        UpdateObjectiveWidget();

        if (m_timer != null)
        {
            float timeToExtraction = m_timer.GetTimeToExtraction();
            // Fires only on the frame whose time step crosses 30 seconds. For example, 30.01 minus
            // 0.016 is about 29.99.
            if (timeToExtraction > 30f && timeToExtraction - Time.deltaTime <= 30f)
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Extraction_In_30_Seconds"), 3.0f);
                }
                else
                {
                    MessageManager2d.Instance().AddPrimaryMessage("Extraction in 30s!", 3.0f);
                }
            }
            if (timeToExtraction < 30f && !m_helicopterTriggered)
            {
                m_extractionLogic.CallForExtraction( false, false );
            }
        }
    }

    /// <summary>
    /// Update the mission objective widget showing how many civies have been saved.
    /// </summary>
    private void UpdateObjectiveWidget()
    {
        // Packs both counts into one number, following + alive × 1000, so that a change in either
        // redraws the text once. For example, 2 following with 5 alive gives 5002. Counts stay
        // distinct while fewer than 1000 are following.
        int civiliansFollowing = CivilianController.Instance().GetNumFollowingCivilians();
        int civiliansAlive = CivilianController.Instance().GetNumCiviliansAlive();

        int newGoalValue = civiliansFollowing + civiliansAlive * 1000;

        if (newGoalValue != m_lastPrimaryGoalValue)
        {
            ObjectiveWidget.Instance().SetPrimaryText(civiliansFollowing + "/" + CivilianController.Instance().GetNumCiviliansAlive());
            m_lastPrimaryGoalValue = newGoalValue;
        }
    }

}
