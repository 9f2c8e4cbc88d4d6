/*
 * Runs the front-end menus as a set of screen objects, one of which is current. Start finds every
 * screen, deactivates them all and opens one chosen from the game state. Later navigation goes
 * through TransitionToNewScreen, PushScreen and PopScreen, which keep a stack of earlier screens
 * and send each screen its transition messages in a fixed order. The class also holds the player's
 * current selections and forwards globe selection events to the current screen. StartMission turns
 * the selected helicopter and its location into a mission setup, logs it to analytics and loads
 * the mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrontEndStateController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns null until then, and the last instance to wake replaces
	/// any earlier one.
	/// </summary>
	private static FrontEndStateController g_instance = null;

    static public FrontEndStateController Instance()
    {
        return g_instance;
    }

	void Awake()
	{
		g_instance = this;
	}

	void Start()
	{
		// FindObjectsOfType returns only active objects, so a screen that is inactive when the
		// scene starts is never found by FindScreen.
		m_screens = FindObjectsOfType( typeof( FrontEndScreen ) ) as FrontEndScreen[];

		// turn everything off
		foreach( FrontEndScreen screen in m_screens )
		{
			screen.gameObject.SetActiveRecursively( false );
		}

		// load the appropriate screen
		if ( GameStateDataController.Instance().IsStageInProgress() )
		{
			// If a stage is in progress and time is left, the special offer screen opens when the
			// game is not in the tutorial, more missions have been played than the offer
			// threshold, and an offer is waiting; otherwise the mission screen opens. If a stage
			// is in progress but time has run out, the doomsday screen opens. If no stage is in
			// progress, the location search screen opens.
			if ( TimeData.Instance().GetTimeRemaining() > 0.0f )
			{
                if ( !GameStateDataController.Instance().IsTutorial() &&
					 InGameProgressionData.Instance().GetNumMissionsPlayed() > SpecialOfferData.Instance().m_missionsToShowStarterPack &&
                     SpecialOfferData.Instance().IsOfferWaiting() )
                {
                    // Show special offer instead of Mission Screen
                    m_currentScreen = FindScreen( "SpecialOfferScreen" );
                    m_currentScreen.gameObject.SetActiveRecursively( true );
                }
                else
                {
				    m_currentScreen = FindScreen( "MissionScreen" );
				    m_currentScreen.gameObject.SetActiveRecursively( true );
                }
			}
			else
			{
				m_currentScreen = FindScreen( "DoomsdayScreen" );
				m_currentScreen.gameObject.SetActiveRecursively( true );
			}
		}
		else
		{
			m_currentScreen = FindScreen( "LocationSearchScreen" );
			m_currentScreen.gameObject.SetActiveRecursively( true );
		}

		// Sending both messages back to back gives the first screen the same start-then-finish
		// sequence as one reached through navigation.
		m_currentScreen.TransitionToScreenStarted();
		m_currentScreen.TransitionToScreenFinished();

        // The score is uploaded only when the player's points are flagged as changed.
        if ( PlayerData15.Instance().GetPointsDirty() )
        {
            LeaderboardData.Instance().UploadNewScore( PlayerData15.Instance().GetPoints() );
        }
	}

	/// <summary>
	/// Loops forever until stopped, and every five seconds saves the profile if the mission screen
	/// is current.
	/// </summary>
	System.Collections.IEnumerator DebugTestLoadSave()
	{
		while( true )
		{
			yield return new WaitForSeconds(5.0f);

			if( IsAtScreen( "MissionScreen" ) )
			{
				ProfileManager.Instance().Save( true );
			}
		}
	}

	/// <summary>
	/// Linear search by GameObject name in which the first match wins. If nothing matches, it logs
	/// an error and returns null, so callers that dereference the result throw.
	/// </summary>
	public FrontEndScreen FindScreen( string screenName )
	{
		foreach( FrontEndScreen screen in m_screens )
		{
			if ( screenName == screen.name )
			{
				return screen;
			}
		}

		Debug.LogError( "Couldn't find screen " + screenName );

		return null;
	}

	public bool IsAtScreen( string screenName )
	{
		// Screens are compared by object name, which is the same key FindScreen uses.
		return m_currentScreen.name == screenName;
	}

	public SoldierData	GetSelectedSoldier()
	{
		return m_selectedSoldier;
	}

	public void			SetSelectedSoldier( SoldierData soldier )
	{
		m_selectedSoldier = soldier;
	}

	public HelicopterData	GetSelectedHelicopter()
	{
		return m_selectedHelicopter;
	}

	public void			SetSelectedHelicopter( HelicopterData helicopter )
	{
		m_selectedHelicopter = helicopter;
	}

	public void			SetSelectedLocation( int locationID )
	{
		m_selectedLocationID = locationID;
	}

	public GlobeTowerData	GetSelectedTower()
	{
		return m_selectedTower;
	}

	public void				SetSelectedTower( GlobeTowerData tower )
	{
		m_selectedTower = tower;
	}

	public void				SetSelectedEquipment( Equipment equip )
	{
		m_selectedEquipment = equip;
	}

	public Equipment		GetSelectedEquipment()
	{
		return m_selectedEquipment;
	}

	public void				SendCurrentScreenMessage( string message, Object param )
	{
		// SendMessage reaches only the current screen's own object, not its children, unlike
		// FrontEndScreen's broadcast. Objects with no handler are skipped silently.
		m_currentScreen.gameObject.SendMessage( message, param, SendMessageOptions.DontRequireReceiver );
	}

	public void OnOutpostNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnOutpostNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnInfectedNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnInfectedNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnProtectedNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnProtectedNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnSideMissionNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnSideMissionNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnHelicopterSelected( HelicopterData helicopterData )
	{
		m_currentScreen.gameObject.SendMessage( "OnHelicopterSelected", helicopterData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnDamagedTowerSelected( GlobeTowerData towerData )
	{
		m_currentScreen.gameObject.SendMessage( "OnDamagedTowerSelected", towerData, SendMessageOptions.DontRequireReceiver );
	}

	public void OnBuyTowerNodeSelected( GlobeLocationData locationData )
	{
		m_currentScreen.gameObject.SendMessage( "OnBuyTowerNodeSelected", locationData, SendMessageOptions.DontRequireReceiver );
	}

	public void			ClearScreenStack()
	{
		// Clearing the stack leaves the current screen unchanged.
		m_screenStack.Clear();
	}

	public int			GetStackSize()
	{
		return m_screenStack.Count;
	}

	public void			PushScreen( string screenName )
	{
		// The current screen is pushed before the switch so that PopScreen can return to it.
		m_screenStack.Add( m_currentScreen );

		FrontEndScreen newScreen = FindScreen( screenName );
		// An overlay is activated on top while the current screen stays active; any other screen
		// replaces the current one through InterpolateCamera.
		if ( newScreen.m_isOverlay )
		{
			PushScreenAsOverlay( newScreen );
		}
		else
		{
			StartCoroutine( InterpolateCamera( newScreen ) );
		}
	}

    private void         PushScreenAsOverlay( FrontEndScreen newScreen )
    {
        newScreen.gameObject.SetActiveRecursively( true );
        newScreen.TransitionToScreenStarted();
        newScreen.TransitionToScreenFinished();
        m_currentScreen = newScreen;
    }

	public void			PopScreen()
	{
		// Requires a non-empty stack. With no entries the index is -1 and the list access throws.
		FrontEndScreen nextScene = m_screenStack[m_screenStack.Count - 1];
		m_screenStack.RemoveAt( m_screenStack.Count - 1 );

		// Whether this is an overlay pop depends on the screen being left, not on the screen being
		// returned to.
		if ( m_currentScreen.m_isOverlay )
		{
			PopScreenAsOverlay( nextScene );
		}
		else
		{
			StartCoroutine( InterpolateCamera( nextScene ) );
		}
	}

    private void         PopScreenAsOverlay( FrontEndScreen previousScreen )
    {
        // The screen underneath stayed active the whole time, so it gets OnScreenResumed rather
        // than the transition-to messages.
        m_currentScreen.TransitionAwayFromScreenStarted();
        m_currentScreen.TransitionAwayFromScreenFinished();
        previousScreen.ScreenResumed();
        m_currentScreen.gameObject.SetActiveRecursively( false );
        m_currentScreen = previousScreen;
    }

	/// <summary>
	/// Changes the current screen without touching the stack, so earlier pushes stay in place.
	/// </summary>
	public void			TransitionToNewScreen( string screenName )
	{
		// don't show the same scene twice
		if ( m_currentScreen.name == screenName )
		{
			return;
		}

		FrontEndScreen nextScene = FindScreen( screenName );

		StartCoroutine( InterpolateCamera( nextScene ) );
	}

	/// <summary>
	/// Activates the new screen and interleaves the messages (old away-started, new to-started, old
	/// away-finished, new to-finished). It then deactivates the old screen and makes the new one
	/// current, all before the first yield, so the switch completes in the same frame that
	/// StartCoroutine is called.
	/// </summary>
	System.Collections.IEnumerator InterpolateCamera( FrontEndScreen newScreen )
	{
		newScreen.gameObject.SetActiveRecursively( true );

		m_currentScreen.TransitionAwayFromScreenStarted();
		newScreen.TransitionToScreenStarted();

		m_currentScreen.TransitionAwayFromScreenFinished();
		newScreen.TransitionToScreenFinished();

		m_currentScreen.gameObject.SetActiveRecursively( false );

		m_currentScreen = newScreen;

		yield return 0;
	}

	/// <summary>
	/// Requires a selected helicopter. Each roster soldier assigned to it is added to the mission,
	/// and its stats are logged under keys numbered from 1 in roster order.
	/// </summary>
	public void	StartMission()
	{
		HelicopterData helicopterData = Instance().GetSelectedHelicopter();

		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();

		// Dictionary.Add throws on a duplicate key, so each key may be added only once per call.
		parameters.Add( "CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString() );
		parameters.Add( "Helicopter", helicopterData.GetEquipmentID() );

		int				soldierIndex = 1;
		SoldierRoster	roster = SoldierRoster.Instance();

		foreach( SoldierData soldierData in roster.m_soldiers )
		{
			if ( soldierData.IsAssignedToHelicopter( helicopterData.GetID() ) )
			{
				CurrentMissionSetup.Instance().AddSoldier( soldierData );

				parameters.Add( "Soldier " + soldierIndex + " Level",				soldierData.GetLevel().ToString() );
				parameters.Add( "Soldier " + soldierIndex + " Health",				soldierData.GetHealth().ToString() );
				parameters.Add( "Soldier " + soldierIndex + " Primary Weapon",		soldierData.GetPrimaryWeapon() );
				parameters.Add( "Soldier " + soldierIndex + " Secondary Weapon",	soldierData.GetSecondaryWeapon() );
				parameters.Add( "Soldier " + soldierIndex + " Grenades",			soldierData.GetNumGrenades().ToString() );

				++soldierIndex;
			}
		}

		GlobeLocationData	locationData = GlobeDataController.Instance().GetLocationData( helicopterData.GetLocationID() );

		// The mission type comes from the helicopter's location: an active side mission uses its
		// own spec, otherwise a repair mission runs if one is available, otherwise an exterminate
		// mission.
		if ( locationData.IsSideMissionActive() )
		{
			GlobeSideMissionData	locData = GlobeSideMissionDataController.Instance().GetMissionSpec( locationData.GetSideMissionID() );

			float	ourDifficulty = InGameProgressionData.Instance().GetDifficulty();
			float	infectionLevel = DifficultySettings.Instance().m_sideMissionInfectionLevel.Evaluate( ourDifficulty );

			// Takes the larger of the side mission's own level and the difficulty curve value. For
			// example, a side mission at 0.4 with a curve value of 0.6 yields 0.6.
			infectionLevel = Mathf.Max( locData.m_infectionLevel, infectionLevel );

			CurrentMissionSetup.Instance().Init( helicopterData.GetLocationID(), helicopterData.GetID(), locData.m_locale, locData.m_mode, locData.m_timeOfDay,
                                                 MissionSpecController.Instance().GetSpecForMode( locData.m_mode ), infectionLevel, locData.gameObject, locData.m_rewards );
			parameters.Add( "Location", helicopterData.GetLocationID().ToString() );
			parameters.Add( "Locale", locData.m_locale.ToString() );
			parameters.Add( "Mode", locData.m_mode.ToString() );
			parameters.Add( "TimeOfDay", locData.m_timeOfDay.ToString() );
			parameters.Add( "Infection Level", infectionLevel.ToString() );
		}
		else if ( locationData.IsRepairMissionAvailable() )
		{
			// The integer Random.Range excludes its upper bound, so only the first two eTimeOfDay
			// values can be picked.
			eTimeOfDay		timeOfDay = (eTimeOfDay)Random.Range( 0, 2 );

			CurrentMissionSetup.Instance().Init( helicopterData.GetLocationID(), helicopterData.GetID(), locationData.GetLocale(), eMode.REPAIR,
                                                timeOfDay, MissionSpecController.Instance().GetSpecForMode( eMode.REPAIR ), locationData.GetInfectionLevel(),
                                                null, null );
			parameters.Add( "Location", helicopterData.GetLocationID().ToString() );
			parameters.Add( "Locale", locationData.GetLocale().ToString() );
			parameters.Add( "Mode", "REPAIR" );
			parameters.Add( "TimeOfDay", timeOfDay.ToString() );
			parameters.Add( "Infection Level", locationData.GetInfectionLevel().ToString() );
		}
		else
		{
			eTimeOfDay		timeOfDay = (eTimeOfDay)Random.Range( 0, 2 );
			float			infectionLevel = locationData.GetInfectionLevel();

			if ( locationData.IsZompod() )
			{
				// For a zompod location, the level is raised to at least the non-pod target level.
				infectionLevel = Mathf.Max( infectionLevel, locationData.GetNonPodTargetInfectionLevel() );
			}

			CurrentMissionSetup.Instance().Init( helicopterData.GetLocationID(), helicopterData.GetID(), locationData.GetLocale(), eMode.EXTERMINATE,
                                                 timeOfDay, MissionSpecController.Instance().GetSpecForMode( eMode.EXTERMINATE ), infectionLevel,
                                                 null, null );
			parameters.Add( "Location", helicopterData.GetLocationID().ToString() );
			parameters.Add( "Locale", locationData.GetLocale().ToString() );
			parameters.Add( "Mode", "EXTERMINATE" );
			parameters.Add( "TimeOfDay", timeOfDay.ToString() );
			// The logged infection level is the location's own level, not the possibly raised
			// value passed to Init.
			parameters.Add( "Infection Level", locationData.GetInfectionLevel().ToString() );

			if ( locationData.IsZompod() )
			{
				OutbreakDataController	outbreakData = OutbreakDataController.Instance();
				LevelSpec				levelSpec = CurrentMissionSetup.Instance().GetLevelSpec();

				levelSpec.m_maxNumRespawns = 1000;	//enemies never run out
				// The spec from the mission setup is adjusted after Init. Respawn time is scaled
				// by a curve over infection level, coverage is increased, and the pod count is
				// raised, each driven by the location's infection level.
				levelSpec.m_timeBetweenRespawns *= outbreakData.m_zompodLevelToEnemyRespawnFactor.Evaluate( locationData.GetInfectionLevel() );
				levelSpec.m_enemyCoverage += outbreakData.m_zompodLevelToExtraEnemyCoverage.Evaluate( locationData.GetInfectionLevel() );
				// Example: a coverage of 1.2 plus 0.5 extra gives 1.7, which is capped to 1.5.
				levelSpec.m_enemyCoverage = Mathf.Min( levelSpec.m_enemyCoverage, 1.50f ); //dont' spawn behind the player's camera.
				// The cast truncates the curve value, so 2.9 extra pods adds 2.
				levelSpec.m_numPodsToSpawn += (int)outbreakData.m_zompodLevelToExtraNumPods.Evaluate( locationData.GetInfectionLevel() );
				levelSpec.m_numPodsToSpawn = Mathf.Min( levelSpec.m_numPodsToSpawn, 20 ); //ever more spawning pods will overload the system even at 60 FPS on PC.

				parameters.Add( "Time Between Respawns", levelSpec.m_timeBetweenRespawns.ToString() );
				parameters.Add( "Enemy Coverage", levelSpec.m_enemyCoverage.ToString() );
				parameters.Add( "Num Pods To Spawn", levelSpec.m_numPodsToSpawn.ToString() );
			}
		}

		AnalyticsTracker.Instance().LogEvent( "Start Mission", parameters );

		// Time acceleration is stopped before the mission signal is sent and the mission loads.
		TimeData.Instance().StopTimeAcceleration();

		SigslotController.SendSignal( "OnMissionStarted" );

		FlowController.Instance().LoadMission();
	}

	public int			GetSelectedLocation()
	{
		return m_selectedLocationID;
	}

	/// <summary>
	/// Filled once in Start and not refreshed, so screens created later are never found.
	/// </summary>
	FrontEndScreen[]			m_screens;
	FrontEndScreen				m_currentScreen;
	/// <summary>
	/// Holds the screens to return to, with the last entry being the most recent. The 16 is only
	/// the initial capacity.
	/// </summary>
	List<FrontEndScreen>		m_screenStack = new List<FrontEndScreen>( 16 );

	SoldierData					m_selectedSoldier;
	HelicopterData				m_selectedHelicopter;
	Equipment					m_selectedEquipment;
	GlobeTowerData				m_selectedTower;
	/// <summary>
	/// -1 until SetSelectedLocation is called.
	/// </summary>
	int							m_selectedLocationID = -1;
}
