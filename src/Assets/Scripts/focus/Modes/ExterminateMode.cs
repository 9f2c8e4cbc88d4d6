/*
 * Runs an extermination round. It spawns the landing helicopter at the local player and waits for
 * it to land before starting the game state. From then on, each frame it mirrors the remaining pod
 * count on the objective widget and shows progress messages. The round ends when every soldier is
 * dead and not revivable, when the player is extracted, or when a set timer passes zero. A results
 * countdown then runs before the mission results are recorded and the results screen loads;
 * extraction and game state come from components added to this object in Awake.
 */
using System.Collections;
using UnityEngine;

public class ExterminateMode : MonoBehaviour
{
	private GameModeTimer m_timer;
	private GameModeExtractionLogic m_extractionLogic;

	private GameState m_gameState;

	private OspreyDropOff m_dropOffSetPiece;

	private const float TARGET_PERCENTAGE = 0.1f;
	private const float SUCCESS_TARGET_PERCENTAGE = 0.3f;

	private PlayerScore m_playerScore;
	
	private ZomPodController m_zomPodController;
	
	/// <summary>
	/// Seconds left before results may be recorded once m_finished is set; it keeps counting down
	/// below zero.
	/// </summary>
	private float m_resultsTimer;
	
	private bool m_finished;
	
	private int m_numPodsRemaining = -1; //Force refresh on first frame

	private bool m_fiveRemainingMessageShown;
	private bool m_completeMessageShown;
	private bool m_helicopterTriggered;

	void Awake()
	{
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
	}
	
	/// <summary>
	/// Runs as a coroutine that polls once per frame until the local player exists, so the fields
	/// it sets stay null for those frames.
	/// </summary>
	IEnumerator Start()
	{
		while (LocalPlayer.Instance() == null)
		{
			yield return 0;
		}
		
		LocalPlayer player = LocalPlayer.Instance();
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = GameObject.Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();

		m_zomPodController = ZomPodController.Instance();
		
		// Ten or more pods picks the heavy-infection intro and passes true to the drop-off; fewer
		// picks the weak intro with false.
		if (m_zomPodController.GetTotalNumZomPods() >= 10)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Extermination_Heavy"),true); 
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage("The area is heavily infected. Try and kill as many Pods as you can but don't push too far if things get too much.",true);
			}
		}
		else
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Extermination_Weak"),false); 
			}
			else
			{
				m_dropOffSetPiece.SetIntroMessage("Let's kill as many Pods as we can.",false);
			}
		}
		
		m_fiveRemainingMessageShown = m_zomPodController.GetTotalNumZomPods() <= 7; //Skip last message if there are 7 or less to start with

		m_playerScore = PlayerScore.Instance();
		
		ObjectiveWidget.Instance().SetIcon(eMode.EXTERMINATE);
		ResetObjectiveWidget();
	}
	
	void ResetObjectiveWidget()
	{
		// Only pushes text to the widget when the count has changed since the last call.
		if(m_numPodsRemaining != m_zomPodController.GetNumZomPodsRemaining())
		{
			m_numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();
			ObjectiveWidget.Instance().SetPrimaryText(m_numPodsRemaining.ToString());
		}
	}
	
	void Update()
	{	
		// Nothing below runs until the drop-off reports it has landed. m_dropOffSetPiece stays
		// null until Start gets past its wait, which also keeps Update from reading the pod
		// controller too early.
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
		
		int numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();	
		ResetObjectiveWidget();
		
		if (m_finished)
		{
			// Results wait for the countdown. If the player was extracted, they also wait until
			// the helicopter has been airborne more than 2.5 seconds; otherwise they go out at
			// once.
			if (m_resultsTimer < 0)
			{
				if (!m_extractionLogic.IsPlayerExtracted() || (m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f))
				{					
					// The fraction of pods left scales the mission's infection level, e.g. 3 of 12
					// left at infection level 0.8 gives 0.25 × 0.8 = 0.2.
					float remainingPercentage = (float)numPodsRemaining/(float)m_zomPodController.GetTotalNumZomPods();
					ExterminationResults results = new ExterminationResults(CurrentMissionSetup.Instance().GetInfectionLevel(),
					                                                 remainingPercentage*CurrentMissionSetup.Instance().GetInfectionLevel());
					
					CurrentMissionResults missionResults = CurrentMissionResults.Instance();
					missionResults.MissionFinished(results, m_extractionLogic.IsPlayerExtracted());
				
					FlowController.Instance().LoadResultsScreen();
					// Disabling the component stops Update, so results are recorded and the screen
					// is loaded only once.
					enabled = false;
				}
			}
		
			m_resultsTimer -= Time.deltaTime;
			
			return;
		}

		// These end checks all run in the same frame, so a later one overwrites the countdown set
		// by an earlier one: extraction's 7 seconds wins over death's 3.
		if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_You_Are_Dead"),3.0f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!",3.0f);
			}
			
			m_finished = true;
			m_resultsTimer = 3.0f;
		}
		
		if (m_extractionLogic.IsPlayerExtracted())
		{
			m_finished = true;
			m_resultsTimer = 7.0f; //Allow time for chopper to take off (plus bit)
			m_gameState.SetFinished();
		}

		if (m_timer != null && m_timer.GetTimeToExtraction() < 0.0f)
		{
			m_extractionLogic.OnTimeUp();
			m_finished = true;
			m_resultsTimer = 5.0f;
		}
		
		if (m_timer != null)
		{
		    float timeToExtraction = m_timer.GetTimeToExtraction();
			
			// Fires only on the frame whose step crosses 30 seconds, e.g. 30.01 left with a 0.02
			// step.
			if (timeToExtraction > 30.0f && timeToExtraction - Time.deltaTime <= 30.0f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Extraction_In_30_Seconds"),3.0f);
				}
				else
				{
					MessageManager2d.Instance().AddPrimaryMessage("Extraction in 30s!",3.0f);
				}
			}
			
			if (timeToExtraction < 30.0f && !m_helicopterTriggered)
			{
				m_extractionLogic.CallForExtraction(false,false);
			}
		}
		
		// Each flag lets its message show once; the test is for exactly 5 pods here and exactly 0
		// below.
		if (!m_fiveRemainingMessageShown && numPodsRemaining == 5)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_5_Pods_Remaining"),5.0f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("Only 5 left! Keep going!",5.0f);
			}
			
			m_fiveRemainingMessageShown = true;
		}
		
		if (!m_completeMessageShown && numPodsRemaining == 0)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Return_To_Heli"),7.0f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("That's it! Get back to the Helicopter.",7.0f);
			}
			
			m_completeMessageShown = true;
		}
	}
}
