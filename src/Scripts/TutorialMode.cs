/*
 * Runs a scripted tutorial mission from landing to extraction. Start waits for the player and HUD,
 * spawns a landing osprey and disables the extraction area. Update starts the game once the osprey
 * has landed, then watches for death or extraction and ends the mission after a results delay.
 * UpdateTutorial walks the player through prompts, starts the move, shoot and combined tutorials,
 * and re-enables extraction once no pods remain. Each control tutorial freezes Time.timeScale and
 * mutes audio while its widget shows. The shared m_lastTutorialTime spaces popups apart, and
 * m_moveShown and m_shootShown gate the later hints.
 */
using UnityEngine;
using System.Collections;

public class TutorialMode : MonoBehaviour {
	private const float TARGET_PERCENTAGE = 0.1f;
	private const float SUCCESS_TARGET_PERCENTAGE = 0.3f;
	
	private GameModeTimer m_timer;
	private GameModeExtractionLogic m_extractionLogic;
	private GameState m_gameState;
	private OspreyDropOff m_dropOffSetPiece;
	private PlayerScore m_playerScore;
	private ZomPodController m_zomPodController;
	private TutorialWidget m_tutorials;

	private int m_numPodsRemaining = -1;
	
	private float m_resultsTimer = 0.0f;
	private bool m_finished = false;
	private bool m_completeMessageShown = false;
	private bool m_helicopterTriggered = false;
	private bool m_firstZomPodKilled = false;
	
	public float TIME_SCALE_FADE_IN = 0.3f;
	public float TIME_SCALE_START_FADE_IN = 0.3f;
	
	/// <summary>
	/// The components are added here so that Start and the first Update can already read them.
	/// </summary>
	private void Awake() {
		m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
		m_gameState = gameObject.AddComponent<GameState>();
	}
	
	/// <summary>
	/// Runs as a coroutine so it can poll frame by frame until the player, the HUD and the
	/// extraction area exist.
	/// </summary>
	private IEnumerator Start() {
		while (LocalPlayer.Instance() == null) {
			yield return 0;
		}
		LocalPlayer player = LocalPlayer.Instance();
		
		GameObject landingOspreyPrefab = (Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject);
		// The osprey is placed at the player's position and rotation, and its OspreyDropOff
		// decides when Update starts the game.
		GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();
		m_dropOffSetPiece.SetIntroMessage(string.Empty, false);
		
		m_playerScore = PlayerScore.Instance();
		m_zomPodController = ZomPodController.Instance();
		
		ObjectiveWidget.Instance().SetIcon(eMode.TUTORIAL);
		ResetObjectiveWidget();
		
		
		while (HUDPanelController.Instance() == null) {
			yield return 0;
		}
		// Passing true includes inactive children, and only the first TutorialWidget found is
		// used.
		m_tutorials = HUDPanelController.Instance().GetComponentsInChildren<TutorialWidget>(true)[0];
		
		// Disable the extraction area
		while (m_extractionLogic.GetExtractionArea() == null) {
			yield return 0;
		}
		// UpdateTutorial turns the area back on only after no pods remain, so IsPlayerInArea
		// reports false until then.
		m_extractionLogic.GetExtractionArea().enabled = false;
		
		Hints hints = LocalSoldierController.Instance().GetComponent<Hints>();
		hints.UseTheBoss();
		
		// The map hint timer begins here, before the osprey has landed.
		StartCoroutine(UpdateMapTutorial());
	}
	
	private void ResetObjectiveWidget() {
		
	}
	
	private void Update() {
		if (!m_gameState.HasStarted()) {
			// The null check covers frames before Start has spawned the osprey, and Update returns
			// early until the landing is reported.
			if (m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded()) {
				StartCoroutine(UpdateTutorial());
				m_gameState.SetStarted();
			} else {
				return;
			}
		}
		// Read every frame but only used by the first-pod hint at the end.
		int numPodsRemaining = m_zomPodController.GetNumZomPodsRemaining();
		ResetObjectiveWidget();
				
		if (m_finished) {
			// The countdown starts at 3 seconds after death or 7 after extraction, and the ending
			// is only considered once it goes below zero.
			if (m_resultsTimer < 0.0f) {
				if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable()) {
					Application.LoadLevel(Application.loadedLevelName);
				} else if (!m_extractionLogic.IsPlayerExtracted()
				  	   || (m_extractionLogic.HasHelicopterTakenOff() 
					  && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f)) {
					// Reached when the player was not extracted, or when the helicopter left more
					// than 2.5 seconds ago, so the takeoff can be seen before the story loads.
					Debug.Log("KILLING");
					for (int i = 0; i <  CurrentMissionSetup.Instance().GetNumSoldiers(); i++) {
						SoldierData soldier = CurrentMissionSetup.Instance().GetSoldier(i);
						Debug.Log("Killed " + soldier.name);
						SoldierRoster.Instance().SoldierKilled(soldier);
					}
					CurrentMissionSetup.Instance().Finish();
			
					// Tell the flow controller we're done
					FlowController.Instance().LoadPostMissionStory();
					
					// Disabling the component stops Update, so the ending runs only once.
					enabled = false;
				}
			}
			m_resultsTimer -= Time.deltaTime;
			return;
		}
		
		if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable()) {
			if ( BuildSettings.UseLocalisedStrings() ) 
			{
				MessageManager2d.Instance().AddPrimaryMessage( Localization.instance.Get("TEXT_Hud_Msg_You_Are_Dead") , 3.0f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!" , 3.0f);
			}
			m_finished = true;
			m_resultsTimer = 3.0f;
			// Stopping the coroutines keeps any further tutorial popup or time freeze from
			// starting after death.
			StopAllCoroutines();
		}
		
		if (m_extractionLogic.IsPlayerExtracted()) { 
			m_finished = true;
			// If death and extraction both hold in the same frame, this 7-second value overwrites
			// the 3-second one because it is set last.
			m_resultsTimer = 7.0f; // Allow for the dustoff (countdown starts at 6 seconds)
			m_gameState.SetFinished();
		}
		
		// This fires on the first pod kill only. For example, with 5 pods in total, it fires when
		// 4 remain.
		if(!m_firstZomPodKilled && numPodsRemaining == m_zomPodController.GetTotalNumZomPods() - 1)
		{
			m_firstZomPodKilled = true;
			if ( BuildSettings.UseLocalisedStrings() ) 
			{
				HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Pods_Infection"), 8.0f);			
			}
			else
			{
				HintBar.Instance().ShowHelp("The pods appear to be where the infection is spawning from",  8.0f);			
			}
		}
	}
	
	
	/// <summary>
	/// Holds the scaled Time.time at which a control tutorial last froze the game. Time.time does
	/// not advance while timeScale is 0, so the 5-second gaps measured from it count only unpaused
	/// play.
	/// </summary>
	private float m_lastTutorialTime = 0.0f;
	
	/// <summary>
	/// Started once from Update after landing, and the landing wait below is repeated here. It
	/// drives the main sequence: intro popup, move tutorial, map hint, control hint, first pod,
	/// combined tutorial, clearing every pod, then extraction.
	/// </summary>
	private IEnumerator UpdateTutorial() {
		while (!m_dropOffSetPiece.HasLanded()) {
			yield return 0;
		}
		
		LogTutorial("Pre-Tutorial level started");
		
		StartCoroutine(LogZompodKills());
		
		StartCoroutine(UpdateShootTutorial());
		
		yield return new WaitForSeconds(3.0f);
		
		while (true) {
			// Holds the intro popup until 5 seconds after the last tutorial, for example the shoot
			// tutorial if an enemy came close right after landing.
			if (Time.time > m_lastTutorialTime + 5.0f) {
				if ( BuildSettings.UseLocalisedStrings() ) 
				{
					HudHelpPopUp.Instance().ShowMessage( Localization.instance.Get("TEXT_Tutorial_Lets_Go"), true);			
				}
				else
				{
					HudHelpPopUp.Instance().ShowMessage( "OK, let's get in there and find out what's going on.", true );			
				}
				while (HudHelpPopUp.Instance().IsShowing()) {
					yield return 0;
				}
				break;
			}
			yield return 0;
		}
		
		yield return new WaitForSeconds(3.0f);
		
		StartCoroutine(UpdateMoveTutorial());
		
		// This could have appeared in the move tutorial but move isn't forced at all so it's better as a separate hint
		yield return new WaitForSeconds(10.0f);
		if ( BuildSettings.UseLocalisedStrings() ) 
		{
			HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Use_Map"), 8.0f);			
		}
		else
		{
			HintBar.Instance().ShowHelp("Use the map to get a clearer picture of the area.",  8.0f);
		}
		
		while(HintBar.Instance().IsShowingMessage())
		{
			yield return 0;	
		}
		
		yield return new WaitForSeconds(5.0f);
		
		// Polls every 5 seconds until both the move and the shoot tutorials have finished.
		while (!m_moveShown || !m_shootShown) {
			yield return new WaitForSeconds(5.0f);
		}
		
		if ( BuildSettings.UseLocalisedStrings() ) 
		{
			HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Control_Tutorials"), 8.0f);			
		}
		else
		{
			HintBar.Instance().ShowHelp("The control tutorials are available in the pause menu.", 8.0f);
		}
		
		// The prompt is shown only if no pod has been destroyed yet, and the sequence waits for
		// the first kill.
		if (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods()) {
			if ( BuildSettings.UseLocalisedStrings() ) 
			{
				HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Kill_First_Pod"), true);			
			}
			else
			{
				HudHelpPopUp.Instance().ShowMessage("Let's take down one of those Pods.", true);				
			}
			while (ZomPodController.Instance().GetNumZomPodsRemaining() == ZomPodController.Instance().GetTotalNumZomPods()) {
				yield return 0;
			}
			yield return new WaitForSeconds(3.0f);
		}
		
		StartCoroutine(UpdateMoveAndShootTutorial());
		
		// The compass hint first appears after 10 seconds, then repeats every 20 seconds until the
		// pod count reaches 0.
		float timeout = Time.time + 10.0f;
		while (ZomPodController.Instance().GetNumZomPodsRemaining() != 0) {
			// Map / destroyed all pods message
			if (Time.time > timeout) {
				if ( BuildSettings.UseLocalisedStrings() ) 
				{
					HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Follow_Compass"), 8.0f);			
				}
				else
				{
					HintBar.Instance().ShowHelp("Follow the compass and take out the remaining Pods.",  5.0f);
				}
				timeout = Time.time + 20.0f;
			}
			yield return 0;
		}
		
		yield return new WaitForSeconds(3.0f);
		
		LogTutorial("All zompods killed");
		
		if ( BuildSettings.UseLocalisedStrings() ) 
		{
			HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_All_Pods_Killed"), true);	
		}
		else
		{
			HudHelpPopUp.Instance().ShowMessage("Well done! There's nothing more we can do here, get back to the extraction zone.", true);	
		}
		
		// This re-enables the extraction area that Start disabled.
		m_extractionLogic.GetExtractionArea().enabled = true;
		
		m_completeMessageShown = true;
		
		while (!m_extractionLogic.IsPlayerInArea()) {
			yield return 0;
		}
		if ( BuildSettings.UseLocalisedStrings() ) 
		{
			HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Extraction_Button"), true);	
		}
		else
		{
			HudHelpPopUp.Instance().ShowMessage("Press the extraction button above to call in the chopper.", true);		
		}
	}
	
	/// <summary>
	/// All three tutorials share one pattern: open the widget, freeze time, mute audio, wait for it
	/// to close, restore the volume, wait 30 frames, then resume time. WaitForSeconds runs on
	/// scaled time and would not advance at timeScale 0, so frame yields are used while paused.
	/// </summary>
	private IEnumerator UpdateMoveAndShootTutorial() {
		LogTutorial("Showing move and shoot tutorial");
		yield return new WaitForSeconds(5.0f);
		
		m_tutorials.OnMovingTargetingClicked();
		Time.timeScale = 0.0f;
		m_lastTutorialTime = Time.time;
		AudioManager.Instance().SetMix(0.0f);
		while (m_tutorials.IsShowingTutorial()) {
			yield return 0;
		}
		AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
		for (int i = 0; i < 30; ++i) {
			yield return 0;
		}
		Time.timeScale = 1.0f;
	}
	
	private bool m_moveShown = false;
	private bool m_shootShown = false;
	
	/// <summary>
	/// Repeats the move tutorial until the player changes their move target within 10 seconds of it
	/// closing, then sets m_moveShown.
	/// </summary>
	private IEnumerator UpdateMoveTutorial() {
		PlayerControls controls = LocalSoldierController.Instance().GetComponent<PlayerControls>();
		// Captured once, so any later change from this first target counts as having moved.
		Vector3 targetPosition = controls.m_moveTarget;
		
		while (true) {
			while (Time.time < m_lastTutorialTime + 5.0f) {
				yield return 0;
			}
		
			// If the player is aiming, the tutorial waits until they stop, then 3 seconds more.
			if (LocalSoldierController.Instance().IsTargeting()) {
				while (LocalSoldierController.Instance().IsTargeting()) {
					yield return 0;
				}
				yield return new WaitForSeconds(3.0f);
			}
			
			LogTutorial("Showing move tutorial");
			
			m_tutorials.OnMovementClicked();
			Time.timeScale = 0.0f;
			m_lastTutorialTime = Time.time;
			AudioManager.Instance().SetMix(0.0f);
			while (m_tutorials.IsShowingTutorial()) {
				yield return 0;
			}
			AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
			for (int i = 0; i < 30; ++i) {
				yield return 0;
			}
			Time.timeScale = 1.0f;
			
			// If no move happens within 10 seconds, the outer loop shows the tutorial again after
			// the usual 5-second gap.
			float timeout = Time.time + 10.0f;
			while (Time.time < timeout) {
				if (targetPosition != controls.m_moveTarget) {
					m_moveShown = true;
					yield break;
				}
				yield return 0;
			}
		}
	}
	
	/// <summary>
	/// Shows the shoot tutorial once an enemy comes within 10 units, then sets m_shootShown.
	/// </summary>
	private IEnumerator UpdateShootTutorial() {
		while (true) {
			while (EnemyUpdateController.Instance().GetClosestEnemyDistance() > 10.0f) {
				yield return 0;
			}
			
			// If another tutorial has frozen time, this waits for it to resume, plus 1 second.
			if (Time.timeScale == 0.0f) {
				while (Time.timeScale == 0.0f) {
					yield return 0;
				}
				yield return new WaitForSeconds(1.0f);
			}
			
			LogTutorial("Showing shoot tutorial");
			
			m_tutorials.OnTargetingClicked();
			Time.timeScale = 0.0f;
			m_lastTutorialTime = Time.time;
			AudioManager.Instance().SetMix(0.0f);
			while (m_tutorials.IsShowingTutorial()) {
				yield return 0;
			}
			AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
			for (int i = 0; i < 30; ++i) {
				yield return 0;
			}
			Time.timeScale = 1.0f;
			
			m_shootShown = true;
			yield break;
		}
	}

	/// <summary>
	/// Logs one event each time the remaining pod count changes. For example, with 6 in total, 6 to
	/// 5 logs kill 1. Several kills within one frame give a single event numbered by the total so
	/// far.
	/// </summary>
	IEnumerator LogZompodKills() {
		int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
		
		while (zomPodsLeft > 0) {
			while (zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining()) {
				yield return 0;
			}
			zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
						
			LogTutorial("Killed Zompod " + (ZomPodController.Instance().GetTotalNumZomPods() - zomPodsLeft));
		}
	}
	    
	/// <summary>
	/// Every 45 scaled seconds, the pod count is compared. If no pod died in that window, the map
	/// hint is shown once and the loop ends.
	/// </summary>
	private IEnumerator UpdateMapTutorial() {
		while (true) {
			int zomPodsLeft = ZomPodController.Instance().GetNumZomPodsRemaining();
			yield return new WaitForSeconds(45.0f);

			if (zomPodsLeft == ZomPodController.Instance().GetNumZomPodsRemaining()) {
				
				LogTutorial("Showing map & compass tutorial");
				
				if ( BuildSettings.UseLocalisedStrings() ) 
				{
					HudHelpPopUp.Instance().ShowMessage(Localization.instance.Get("TEXT_Tutorial_Map_Button"), true );			
				}
				else
				{
					HudHelpPopUp.Instance().ShowMessage("If you get lost, follow the green arrows or press the map icon in the top-right corner.", true );
				}
				
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Adds the event name and total minutes played to the tracker's parameter dictionary, then
	/// logs it under TutorialSteps.
	/// </summary>
	private void LogTutorial( string action) {
		System.Collections.Generic.Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("TutorialEvent", action);
		paramsDictionary.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
		AnalyticsTracker.Instance().LogEvent("TutorialSteps", paramsDictionary);
	}
}
