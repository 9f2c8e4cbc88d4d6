/*
 * Runs a scripted front-end tutorial as a chain of coroutines. OnStartMetaGameTutorial starts
 * UpdatePotentialOutbreak once. That step ends by starting UpdateBuildOutpost, which starts
 * UpdatePayGoldToFinishBuild, which starts UpdateOutbreak. Awake switches off the colliders of
 * several screens and hides their cancel buttons, and keeps chosen collider arrays in fields so
 * each step can switch back on only what the player should press next. Later steps read the
 * outbreak location, the outpost location and the bought helicopter from fields that earlier steps
 * set. Slots registered while enabled tune the ground mission and start UpdateFinish, which loads
 * the next stage; steps are reported to analytics through LogTutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialState : MonoBehaviour 
{
	/// <summary>
	/// Set by SetupPotentialOutbreak and read by every later step and by UpdateFinish, so it has to
	/// be assigned before UpdateBuildOutpost starts.
	/// </summary>
	GlobeLocationData		m_outbreakLocation;
	/// <summary>
	/// Taken from the build location when UpdatePayGoldToFinishBuild starts, while the outpost
	/// built in the previous step is still under construction.
	/// </summary>
	GlobeTowerLocationData	m_outpostLocation;
	/// <summary>
	/// Assigned once the outpost owns a helicopter; UpdateOutbreak polls its location and readiness
	/// to decide when to move on.
	/// </summary>
	HelicopterData			m_helicopter;
	
	/// <summary>
	/// Guards OnStartMetaGameTutorial so a repeated call cannot start a second coroutine chain.
	/// </summary>
	bool					m_started = false;

	/// <summary>
	/// Hidden in Awake and shown again only after the helicopter has been sent to the outbreak.
	/// </summary>
	UISprite	m_outpostScreenCloseButton;

	/// <summary>
	/// Each array below is a subset of a screen's colliders whose owner was switched off in Awake;
	/// steps turn them back on with EnableColliders when the tutorial reaches them.
	/// </summary>
	Collider[] 	m_missionScreenBuildButtons;
	Collider[] 	m_missionScreenCalbemexButtons;
	Collider[] 	m_timeAcceleratorButtons;
	Collider[] 	m_squadSelectButtons;
	Collider[] 	m_startMissionButtons;
	/// <summary>
	/// Holds every collider on the outpost control screen, returned by DisableAllScreenColliders,
	/// so UpdateOutbreak can reopen the whole screen in one call.
	/// </summary>
	Collider[] 	m_outpostButtons;
	
	/// <summary>
	/// Single pointer instance, re-parented onto whatever the player should tap and parked hidden
	/// under this object otherwise.
	/// </summary>
	GameObject	m_arrowObject;
	
	//----------------------------------------------------------------------------------------------
	public StartPotentialOutbreakParams m_startPotentialOutbreak = new StartPotentialOutbreakParams();

	//----------------------------------------------------------------------------------------------
	void Awake()
	{
		// With no front-end controller there are no screens to look up, so setup is skipped;
		// UpdatePotentialOutbreak calls Awake again later, once its waits are over.
		if ( FrontEndStateController.Instance() == null )
		{
			return;
		}

		FrontEndScreen	messageScreen = FrontEndStateController.Instance().FindScreen( "MissionScreen" );
		// The true argument includes inactive children, so colliders on hidden widgets are
		// switched off too and stay off when those widgets appear.
		Collider[]		colliders = messageScreen.GetComponentsInChildren<Collider>(true);
		EnableColliders( colliders, false );
		
		// These lookups collect subsets of the mission screen that were just switched off, so
		// later steps can enable exactly the build, gold or accelerator controls.
		GameObject buildButtonsObject = GameObjectUtils.FindChildGameObject(messageScreen.transform, "BuildButtons");
		m_missionScreenBuildButtons = buildButtonsObject.GetComponentsInChildren<Collider>(true);

		GameObject calbemexButtonsObject = GameObjectUtils.FindChildGameObject(messageScreen.transform, "ZomberriesButton");
		m_missionScreenCalbemexButtons = calbemexButtonsObject.GetComponentsInChildren<Collider>(true);

		GameObject accelWidgetObject = GameObjectUtils.FindChildGameObject(messageScreen.transform, "TimeAcceleratorWidget" );
		m_timeAcceleratorButtons = accelWidgetObject.GetComponentsInChildren<Collider>(true);

		FrontEndScreen	squadSelectScreen = FrontEndStateController.Instance().FindScreen( "SquadSelectScreen" );
		m_squadSelectButtons = squadSelectScreen.GetComponentsInChildren<Collider>(true);

		// The outpost screen
		FrontEndScreen	outpostScreen = FrontEndStateController.Instance().FindScreen( "OutPostControlScreen" );
		

		GameObject startMissionButtonsObject = GameObjectUtils.FindChildGameObject(outpostScreen.transform, "StartMissionButton");
		m_startMissionButtons = startMissionButtonsObject.GetComponentsInChildren<Collider>(true);
		
		GameObject closeButtonObject = GameObjectUtils.FindChildGameObject(outpostScreen.transform, "CancelButton");
		// Only the first UISprite found under the cancel button is turned off; the same pattern
		// repeats for the build, tower purchase and helicopter select screens below.
		m_outpostScreenCloseButton = closeButtonObject.GetComponentsInChildren<UISprite>(true)[0];
		m_outpostScreenCloseButton.enabled = false;

		// Build Screen
		FrontEndScreen	buildScreen = FrontEndStateController.Instance().FindScreen( "BuildScreen" );
		closeButtonObject = GameObjectUtils.FindChildGameObject(buildScreen.transform, "CancelButton");
		UISprite closeButton = closeButtonObject.GetComponentsInChildren<UISprite>(true)[0];
		closeButton.enabled = false;

		// Tower purchase screen
		FrontEndScreen	towerPurchaseScreen = FrontEndStateController.Instance().FindScreen( "TowerPurchaseScreen" );
		closeButtonObject = GameObjectUtils.FindChildGameObject(towerPurchaseScreen.transform, "CancelButton");
		closeButton = closeButtonObject.GetComponentsInChildren<UISprite>(true)[0];
		closeButton.enabled = false;

		// Helicopter select screen
		FrontEndScreen	helicopterSelectScreen = FrontEndStateController.Instance().FindScreen( "HelicopterSelectScreen" );
		closeButtonObject = GameObjectUtils.FindChildGameObject(helicopterSelectScreen.transform, "CancelButton");
		closeButton = closeButtonObject.GetComponentsInChildren<UISprite>(true)[0];
		closeButton.enabled = false;
		
		// The returned arrays are dropped for every screen except the outpost control screen,
		// whose colliders are reopened in UpdateOutbreak.
		DisableAllScreenColliders("TowerPurchaseScreen" );
		m_outpostButtons = DisableAllScreenColliders( "OutPostControlScreen" );
		DisableAllScreenColliders( "HelicopterSelectScreen" );
		DisableAllScreenColliders( "BuildScreen" );
		
		// Loads the arrow prefab from a Resources folder and instantiates it once; DisableArrow
		// then parks it under this object.
		GameObject gameObject = Resources.Load("Frontend15/MapObjects/ArrowMapObject") as GameObject;
		m_arrowObject = Instantiate(gameObject) as GameObject;
		
		DisableArrow();
	}

	//----------------------------------------------------------------------------------------------
	void OnEnable()
	{
		// Slots are registered by method name, so renaming OnMissionStarted or OnMissionFinished
		// without updating these strings breaks the link.
		SigslotController.RegisterSlot( this, "OnMissionStarted" );
		SigslotController.RegisterSlot( this, "OnMissionFinished" );
	}
	
	//----------------------------------------------------------------------------------------------
	void OnDisable()
	{
		if ( FENarrativeDirector.Instance() != null )
		{
			// Switches back on the narrative director that UpdatePotentialOutbreak turned off, so
			// it does not stay off once the tutorial component is disabled.
			FENarrativeDirector.Instance().enabled = true;
		}
		
		SigslotController.UnRegisterSlot(this, "OnMissionStarted");
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");
	}
	
	//----------------------------------------------------------------------------------------------
	Collider[] DisableAllScreenColliders(string screenName)
	{
		// Turns off every collider of the named screen, inactive ones included, and returns them
		// so the caller can re-enable the same set later.
		FrontEndScreen	messageScreen = FrontEndStateController.Instance().FindScreen( screenName );
		Collider[] 	colliders = messageScreen.GetComponentsInChildren<Collider>(true);
		EnableColliders( colliders, false );	
		return colliders;
	}
	
	//----------------------------------------------------------------------------------------------
	void EnableColliders(Collider[] colliders, bool toggle)
	{
		// Sets every collider to the given state; an empty array does nothing.
		foreach ( Collider collider in colliders )
		{
			collider.enabled = toggle;
		}
	}

	//----------------------------------------------------------------------------------------------
	void EnableArrow(Transform target)
	{
		// Parenting to the target and resetting the local position, rotation and scale puts the
		// arrow at the target's origin and makes it follow the target.
		m_arrowObject.transform.parent = target;
		m_arrowObject.transform.localPosition = Vector3.zero;
		m_arrowObject.transform.localRotation = Quaternion.identity;
		m_arrowObject.transform.localScale = Vector3.one;
		
		Globe.Instance().SetOnGlobe( m_arrowObject.transform.position, m_arrowObject.transform );

		// SetActiveRecursively shows the arrow together with all of its children.
		m_arrowObject.SetActiveRecursively( true );
	}

	//----------------------------------------------------------------------------------------------
	void DisableArrow()
	{
		// Re-parents the arrow back under this object before hiding it, so it stays alive when the
		// object it pointed at goes away.
		m_arrowObject.transform.parent = transform;
		m_arrowObject.SetActiveRecursively( false );
	}

	//----------------------------------------------------------------------------------------------		
	void OnMissionStarted()
	{
		// Writes the tutorial's fixed, easy values into the current mission's setup and level spec
		// when the ground mission starts.
		CurrentMissionSetup.Instance().SetInfectionLevel( 0.1f );
		
		LevelSpec levelSpec = CurrentMissionSetup.Instance().GetLevelSpec();
		levelSpec.m_enemyCoverage = 0.05f;
		levelSpec.m_maxNumRespawns = 50;
		levelSpec.m_timeBetweenRespawns = 120;
		
		LogTutorial( "Mission Started" );
	}

	//----------------------------------------------------------------------------------------------		
	void OnMissionFinished( GlobeLocationData location )
	{
		// Hands the wrap-up to UpdateFinish, which first waits for the front end to exist again.
		StartCoroutine(UpdateFinish());		
		LogTutorial( "Mission Finished" );
	}

	//----------------------------------------------------------------------------------------------
	IEnumerator UpdatePotentialOutbreak()
	{
		// Wait for the dialog manager to be ready
		while ( DialogManager.Instance() == null )
		{
			// yield return 0 resumes on the next frame, so each of these loops polls once per
			// frame until its singleton exists.
			yield return 0;
		}

		while ( FENarrativeDirector.Instance() == null )
		{
			yield return 0;
		}

		// The narrative director stays off for the whole tutorial; OnDisable turns it back on.
		FENarrativeDirector.Instance().enabled = false;

		while ( BattleLogWidget.Instance() == null )
		{
			yield return 0;
		}

		BattleLogWidget.Instance().Disable();
		
		// Re-runs the screen setup, which was skipped if the front end did not exist when the
		// component first woke.
		Awake();
		
		// Waits five frames before creating the outbreak and its turrets.
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		yield return 0;
		
		// The outbreak must exist before SetupProtectingTowers, which reads its links and
		// position.
		SetupPotentialOutbreak();
		
		SetupProtectingTowers();

		GlobeController.Instance().SetTarget( GlobeDataController.Instance().GetBaseCoords(), 0.65f, 0.1f );

		yield return new WaitForSeconds(2);

		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Welcome_Back" ), true, 10 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Welcome back Sir!\nWe've updated our systems to provide you with a tactical view of the globe.\nIt should only take a few moments to cover the basics, so let's get you up to speed.", true, 10 );
		}
		
		// Holds the sequence until the player dismisses or times out the character dialog.
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		GlobeController.Instance().SetTarget( m_outbreakLocation.GetCoords(), 0.6f, 0.1f );

		yield return new WaitForSeconds(1);
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( string.Format(Localization.instance.Get( "TEXT_Reports_Of_Virus" ), m_outbreakLocation.GetLocationName()), true, 10 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "There have been reports of the virus in " + m_outbreakLocation.GetLocationName() + ". \nWe have already setup defense turrets around the City to prevent it from spreading too far in the case of an outbreak.", true, 10 );
		}
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}

		yield return new WaitForSeconds(2);
		
		// The next step runs as its own coroutine, and this one ends here.
		StartCoroutine(UpdateBuildOutpost());		
	}

	//----------------------------------------------------------------------------------------------
	IEnumerator UpdateBuildOutpost()
	{
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Assemble_Team" ), true, 0 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "We don't have any teams in the area so let's assemble one.\nThe first things we need to do is build an outpost. Press the build button.", true, 0 );
		}
		
		// Only the build buttons come back on; the rest of the mission screen stays switched off.
		EnableColliders(m_missionScreenBuildButtons, true);
		
		// Wait until the player goes to the build screen and close the message
		while ( DialogManager.Instance().IsShowing() && !FrontEndStateController.Instance().IsAtScreen("BuildScreen" ) )
		{
			yield return 0;
		}
		
		// Clears the dialog in case the player reached the build screen while it was still
		// showing.
		DialogManager.Instance().CloseAll();

		// NOTE Can't use InFeelf dialogue here due to limitations in the templating system
		// so using a button to pop up the message instead
		yield return new WaitForSeconds(0.5f);

		Transform buildButton = GameObjectUtils.FindChildTransform(FrontEndStateController.Instance().FindScreen("MissionScreen").transform, "BuildButton_Available");

		if (BuildSettings.UseLocalisedStrings())
		{
			HelpManager.Instance().ShowOneOffMessage( Localization.instance.Get( "TEXT_Press_Build_Button" ), buildButton.position);
		}
		else
		{
			HelpManager.Instance().ShowOneOffMessage( "Press the Build button to build an Outpost.", buildButton.position);
		}
		
		// The help bubble stays up until the player is actually on the build screen.
		while ( FrontEndStateController.Instance().IsAtScreen( "BuildScreen" ) == false )
		{
			yield return 0;
		}
		
		HelpManager.Instance().Close();

		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( string.Format(Localization.instance.Get( "TEXT_Green_Markers" ), m_outbreakLocation.GetLocationName()), true, 0 );
		}
		else
		{
            DialogManager.Instance().ShowCharacter("The green markers show locations available for installations. Choose one close to " + m_outbreakLocation.GetLocationName() + ".", true, 0);
		}
		
		Equipment outpostEquip = EquipmentDatabase.Instance().FindEquipment("OutpostTower");
		
		EnableColliders(m_missionScreenCalbemexButtons, false);

		// A negative balance is brought to zero first, e.g. -30 credits gets an award of 30.
		if ( PlayerData15.Instance().GetNumCredits() < 0 )
		{
			PlayerData15.Instance().AwardCredits( -PlayerData15.Instance().GetNumCredits() );			
		}

		int previousCredits = PlayerData15.Instance().GetNumCredits();
		// Wait until we're building a tower

		TowerLocationDataController towerController = TowerLocationDataController.Instance();
		// Picks the free tower spot closest to the outbreak for the arrow; the player may still
		// choose another spot, which the distance check below judges.
		GlobeTowerLocationData bestOutpostLocation = towerController.FindClosestFreeTower( m_outbreakLocation );
		
		EnableArrow(bestOutpostLocation.transform);
		
		// Repeats until an outpost is building close enough to the outbreak; each failed attempt
		// is cancelled and loops back here.
		while ( true )
		{
			// Tops up credits so the outpost is always affordable, e.g. cost 500 with 200 held
			// awards 300.
			if ( PlayerData15.Instance().GetNumCredits() < outpostEquip.m_cost )
			{				
				PlayerData15.Instance().AwardCredits( outpostEquip.m_cost - PlayerData15.Instance().GetNumCredits() );
			}
			
			// A reminder fires every 7 seconds while the player is neither on the purchase screen
			// nor building.
			float timeOut = Time.time + 7;
			while ( FrontEndStateController.Instance().IsAtScreen( "TowerPurchaseScreen" ) == false &&
					TowerLocationDataController.Instance().IsBuilding() == false )
			{
				if ( Time.time > timeOut )
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Select_Location_Reminder" ), true, 0 );
					}
					else
					{
						DialogManager.Instance().ShowCharacter( "Sir, select a location for the Outpost.", true, 0 );
					}
					// Wait until the player is at screen so we do not block them at screen if they are already there
					while ( DialogManager.Instance().IsShowing() || FrontEndStateController.Instance().IsAtScreen( "TowerPurchaseScreen" ) )
					{
						yield return 0;
					}	

					DialogManager.Instance().CloseAll();
					timeOut = Time.time + 7;
				}
				yield return 0;
			}			
			
			DisableArrow();
			
			// Lets the player finish on the purchase screen before the result is judged.
			while ( FrontEndStateController.Instance().IsAtScreen( "TowerPurchaseScreen" ) )
			{
				yield return 0;
			}
			
			// After leaving the purchase screen and 3 seconds, the build state decides the branch:
			// nothing building, wrong equipment, or an outpost that needs the distance check.
			yield return new WaitForSeconds(3);
			
			if ( TowerLocationDataController.Instance().IsBuilding() == false )
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Select_Location_Reminder" ), true, 0 );
				}
				else
				{
					DialogManager.Instance().ShowCharacter( "Sir, select a location for the Outpost.", true, 0 );
				}
				while ( DialogManager.Instance().IsShowing() )
				{
					yield return 0;
				}
			}
			else
			{
				Equipment buildingTower = TowerLocationDataController.Instance().GetBuildingTower();
				
				// Compares equipment references, so only the exact entry returned by
				// FindEquipment("OutpostTower") passes.
				if ( buildingTower != outpostEquip )
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Wrong_Tower_Built" ), true, 0 );
					}
					else
					{
						DialogManager.Instance().ShowCharacter( "Sir, we need to build an Outpost to get a squad ready. I'll cancel the current build.", true, 0 );
					}
					TowerLocationDataController.Instance().CancelBuilding();
					FrontEndStateController.Instance().TransitionToNewScreen( "BuildScreen" );
					while ( DialogManager.Instance().IsShowing() )
					{
						yield return 0;
					}
					LogTutorial( "Created wrong type of tower" );
				}
				else
				{
					GlobeTowerLocationData towerLocationData = TowerLocationDataController.Instance().GetBuildLocation();
					GlobeLocation towerLocation = GlobeLocationRenderer.Instance().GetLocation(towerLocationData.GetLocationID() );
					GlobeLocationData towerLocationLogic = towerLocation.GetData();
									
					// Vector3.Angle measures between the two world positions as seen from the
					// world origin; for example (1,0,0) and (0,1,0) give 90 degrees and are
					// rejected, while anything up to 45 is accepted.
					float angle = Vector3.Angle( towerLocationLogic.transform.position, m_outbreakLocation.transform.position );
					if ( angle > 45 )
					{
						if (BuildSettings.UseLocalisedStrings())
						{
							DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Tower_Too_Far" ), true, 0 );
						}
						else
						{
							DialogManager.Instance().ShowCharacter( "Sir, we need to build an Outpost closer to the outbreak. I'll cancel the current build.", true, 0 );
						}
						TowerLocationDataController.Instance().CancelBuilding();
						FrontEndStateController.Instance().TransitionToNewScreen( "BuildScreen" );
						while ( DialogManager.Instance().IsShowing() )
						{
							yield return 0;
						}
					}
					else
					{
						// The build buttons go back off before the loop ends, so the player cannot
						// start another build during the next steps.
						EnableColliders(m_missionScreenBuildButtons, false);				
						break;
					}
					// Reached only for the too-far case, because the accepted branch breaks out of
					// the loop first.
					LogTutorial( "Created outpost too far from outbreak" );
				}
			}
		}
		
		LogTutorial( "First outpost created" );		
		StartCoroutine(UpdatePayGoldToFinishBuild());
	}

	//----------------------------------------------------------------------------------------------
	void SetupPotentialOutbreak()
	{
		// Uses the inspector-set parameters in m_startPotentialOutbreak to create the outbreak
		// location.
		m_outbreakLocation = m_startPotentialOutbreak.CreatePotentialOutbreak();
	}

	//----------------------------------------------------------------------------------------------
	void SetupProtectingTowers()
	{
		// The initial capacities only presize the lists; both grow as needed.
		List<GlobeLocationLinkData> locationLinks = new List<GlobeLocationLinkData>(8);
		
		List<GlobeTowerLocationData> freeTowerLocations = new List<GlobeTowerLocationData>(32);		
		TowerLocationDataController controller = TowerLocationDataController.Instance();

		string turretID = "GunTurretL1Tower";		
		Equipment turret = EquipmentDatabase.Instance().FindEquipment( turretID );
       
		// Fills locationLinks with the outbreak's links, and one turret is placed per link that
		// has no tower yet.
		m_outbreakLocation.AddLinksToList(ref locationLinks);
		
		foreach ( GlobeLocationLinkData locationLink in locationLinks )
		{
			if ( !controller.IsATowerOnLink(locationLink) )
			{
				// The list is reused across links, so it is cleared before each search.
				freeTowerLocations.Clear();
				controller.FindFreeTowersProtectingLink( locationLink, ref freeTowerLocations );
				if ( freeTowerLocations.Count > 0 )
				{
					// Closest to the outbreak first
					freeTowerLocations.Sort( ( GlobeTowerLocationData lhs, GlobeTowerLocationData rhs ) =>
					{
						float lhsDistance = ( lhs.transform.position - m_outbreakLocation.transform.position ).sqrMagnitude;
						float rhsDistance = ( rhs.transform.position - m_outbreakLocation.transform.position ).sqrMagnitude;
						if ( lhsDistance < rhsDistance )
						{
							return -1;
						}
						if ( lhsDistance > rhsDistance )
						{
							return 1;
						}
						return 0;
					} );
					// Built instantly with the level 1 gun turret; the returned component is not
					// used here.
					CreateTower( freeTowerLocations[0], turret );
				}
			}
		}
	}

	//----------------------------------------------------------------------------------------------
	GlobeGunTurretTowerData CreateTower(GlobeTowerLocationData location, Equipment towerEquip )
	{
		// Builds immediately at the location's ID and returns its gun turret component, or null if
		// the tower has none, since GetComponent returns null when the component is missing.
		GlobeTowerData tower = TowerLocationDataController.Instance().InstantBuildTower( location.GetLocationID(), towerEquip );
		return tower.GetComponent<GlobeGunTurretTowerData>();
	}

	//----------------------------------------------------------------------------------------------
	IEnumerator UpdatePayGoldToFinishBuild()
	{
		// Must run while the outpost from UpdateBuildOutpost is still the current build, because
		// the build location is read here.
		m_outpostLocation = TowerLocationDataController.Instance().GetBuildLocation();
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Outpost_Building" ), true, 7 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Well done! The new Outpost is building.", true, 7 );
		}
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(2);
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Outpost_Speed_Up" ), true, 7 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Let's finish the build with some gold so we can get the team together straight away.", true, 7 );
		}

		// Same top-up pattern as credits: a negative gold balance is zeroed, then raised to
		// exactly the tower speed-up cost.
		if ( PlayerData15.Instance().GetNumZomberries() < 0 )
		{
			PlayerData15.Instance().AwardIAPZomberries( -PlayerData15.Instance().GetNumZomberries(), Purchases.eProduct.NUM_PRODUCTS);			
		}

		if ( PlayerData15.Instance().GetNumZomberries() < CalbemexParams.Instance().GetTowerBuildCost() )
		{
			PlayerData15.Instance().AwardIAPZomberries( CalbemexParams.Instance().GetTowerBuildCost() - PlayerData15.Instance().GetNumZomberries(), Purchases.eProduct.NUM_PRODUCTS);			
		}

		// The gold buttons were switched off during the build step and come back on so the player
		// can pay to finish.
		EnableColliders(m_missionScreenCalbemexButtons, true);
		Transform towerBuildingBar = GameObjectUtils.FindChildTransform(FrontEndStateController.Instance().FindScreen("MissionScreen").transform, "TowerBuildingBar");

		// Wait until the player goes to the helicopter select screen or the message closes
		while ( DialogManager.Instance().IsShowing() && FrontEndStateController.Instance().IsAtScreen( "HelicopterSelectScreen" ) == false )
		{
			yield return 0;
		}
		
		// Don't show the gold button message this if at the helicopter select screen
		if ( !FrontEndStateController.Instance().IsAtScreen( "HelicopterSelectScreen" ) )
		{
			yield return new WaitForSeconds(0.5f);
			Transform goldButton = GameObjectUtils.FindChildTransform(towerBuildingBar, "ZomberriesButton");
			
			if (BuildSettings.UseLocalisedStrings())
			{
				HelpManager.Instance().ShowOneOffMessage( Localization.instance.Get( "TEXT_Press_Gold_Button" ), goldButton.position);
			}
			else
			{
				HelpManager.Instance().ShowOneOffMessage( "Press the Gold button to finish the Outpost immediately.", goldButton.position);
			}	
		}
		
		// Waits for the outpost build to finish, whether through gold or through time.
		while ( TowerLocationDataController.Instance().IsBuilding() )
		{
			yield return 0;
		}
		
		HelpManager.Instance().Close();
		LogTutorial( "Sped up building with gold" );

		if ( !FrontEndStateController.Instance().IsAtScreen( "HelicopterSelectScreen" ) )
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Outpost_Ready" ), true, 5 );
			}
			else
			{
				DialogManager.Instance().ShowCharacter( "Excellent! We now have an Outpost ready for a team.", true, 5 );
			}
			
			while ( DialogManager.Instance().IsShowing() )
			{
				yield return 0;
			}
		}
		
		Equipment jetCopter = EquipmentDatabase.Instance().FindEquipment( "JetRanger");

		// Credits are brought to zero if negative and then up to the helicopter's cost, so the
		// purchase below is always affordable.
		if ( PlayerData15.Instance().GetNumCredits() < 0 )
		{
			PlayerData15.Instance().AwardCredits( -PlayerData15.Instance().GetNumCredits() );			
		}

		if ( PlayerData15.Instance().GetNumCredits() < jetCopter.m_cost )
		{
			PlayerData15.Instance().AwardCredits( jetCopter.m_cost - PlayerData15.Instance().GetNumCredits() );			
		}
		
		yield return new WaitForSeconds(1.5f);
		
		// The outpost tower is read through the saved location; its outpost component tells when a
		// helicopter has been bought.
		GlobeTowerData towerData = m_outpostLocation.GetTower();
		GlobeOutPostTowerData outpostData = towerData.GetComponent<GlobeOutPostTowerData>();

		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Buy_Heli" ), true, 5 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Now press the Outpost to buy a helicopter and assign a squad.", true, 5 );
		}

		EnableArrow(m_outpostLocation.transform);		

		float timeOut = Time.time + 7;
		
		// Repeats a reminder every 7 seconds until the outpost owns a helicopter.
		while ( outpostData.GetHelicopter() == null )
		{
			if ( Time.time > timeOut )
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Buy_Heli_Reminder" ), true, 0 );
				}
				else
				{
					DialogManager.Instance().ShowCharacter( "Press the Outpost to buy a helicopter.", true, 0 );
				}

				timeOut = Time.time + 7; 		

				// Stops waiting on the reminder as soon as the player reaches the helicopter
				// select screen, then clears it.
				while ( DialogManager.Instance().IsShowing()  && !FrontEndStateController.Instance().IsAtScreen( "HelicopterSelectScreen" ) )
				{
					yield return 0;
				}
				
				DialogManager.Instance().CloseAll();
			}
			yield return 0;
		}	
		
		DisableArrow();
		LogTutorial( "Bought first helicopter" );
		
		m_helicopter = outpostData.GetHelicopter();
		
		FrontEndScreen	squadSelectScreen = FrontEndStateController.Instance().FindScreen( "SquadSelectScreen" );
		// Without the true argument only active gun widgets are found, and their box colliders are
		// switched off.
		GunSelectionWidget[] guns = squadSelectScreen.gameObject.GetComponentsInChildren<GunSelectionWidget>();
		foreach ( GunSelectionWidget gun in guns )
		{
			BoxCollider collider = gun.gameObject.GetComponent<BoxCollider>();			
			collider.enabled = false;
		}

		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Assign_Both_Soldiers" ), true, 0 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Things are going to be tough on the ground so assign both soldiers to the squad.", true, 0 );
		}

		timeOut = Time.time + 10;
		
		// Runs while the squad select screen's object is active, which means until the player
		// confirms and leaves it.
		while ( squadSelectScreen.gameObject.active )
		{
			// Capacity means exactly two soldiers on this helicopter; the screen's colliders are
			// set from that value every frame.
			bool atCapacity = SoldierRoster.Instance().GetNumSoldiersOnHelicopter( m_helicopter.GetID() ) == 2;

			EnableColliders(m_squadSelectButtons, atCapacity);

			// Every 10 seconds, shows a confirm-button hint if both soldiers are assigned,
			// otherwise a reminder to assign them.
			if ( Time.time > timeOut )
			{
				if ( atCapacity )
				{
					Transform confirmButton = GameObjectUtils.FindChildTransform( squadSelectScreen.transform, "ConfirmButton" );
					if (BuildSettings.UseLocalisedStrings())
					{
						HelpManager.Instance().ShowOneOffMessage(Localization.instance.Get( "TEXT_Press_Confirm_Button" ), confirmButton.position);
					}
					else
					{
						HelpManager.Instance().ShowOneOffMessage("Now press the confirm button to confirm your selection.", confirmButton.position);
					}
				}
				else
				{
					if (BuildSettings.UseLocalisedStrings())
					{
						DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Assign_Both_Soldiers_Reminder" ), true, 0 );
					}
					else
					{
						DialogManager.Instance().ShowCharacter( "Assign both soldiers to the squad.", true, 0 );
					}
				}
				timeOut = Time.time + 10;
			}

			yield return 0;
		}
		
		LogTutorial( "Assign soldiers to helicopter" );
		

		DialogManager.Instance().CloseAll();
        yield return new WaitForSeconds(1);
		StartCoroutine(UpdateOutbreak());
	}

	//----------------------------------------------------------------------------------------------
	IEnumerator UpdateOutbreak()
	{
		// Starts the outbreak at the prepared location; it is stopped again once the helicopter
		// has been sent.
		m_outbreakLocation.StartOutbreak(4);
		
		DialogManager.Instance().CloseAll();
		yield return new WaitForSeconds(2);
		
		DialogManager.Instance().CloseAll();

		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Outbreak_Developed" ), false, 5 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Sir, an outbreak has developed. It's weak so we need to get the squad there immediately.", false, 5 );
		}
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		LogTutorial( "First outbreak developed" );
		
		// Keeps guiding until the helicopter's location ID equals the outbreak's ID.
		while ( m_helicopter.GetLocationID() != m_outbreakLocation.GetID() )
		{
			// Off the outpost screen the arrow marks the outpost; on it the arrow moves to the
			// outbreak and the prompt changes to match.
			if ( !FrontEndStateController.Instance().IsAtScreen( "OutPostControlScreen" ) )
			{
				EnableArrow(m_outpostLocation.transform);						

				if (BuildSettings.UseLocalisedStrings())
				{
					DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Tap_Outpost" ), true, 0 );
				}
				else
				{
					DialogManager.Instance().ShowCharacter( "Tap on the Outpost, then select the pod to confirm the squad's destination.", true, 0 );
				}
			}
			else
			{
				EnableArrow(m_outbreakLocation.transform);						

				if (BuildSettings.UseLocalisedStrings())
				{
					DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Tap_Pod" ), true, 0 );
				}
				else
				{
					DialogManager.Instance().ShowCharacter( "Tap the pod to send the team.", true, 0 );
				}
			}
			
			// Re-checks the screen and refreshes the prompt every 20 seconds, or sooner once the
			// helicopter is deployed.
			float timeout = Time.time + 20;
			while ( Time.time < timeout && m_helicopter.GetLocationID() != m_outbreakLocation.GetID() )
			{
				yield return 0;
			}			
		}
		
		DisableArrow();
		LogTutorial( "Helicopter deployed to outbreak" );
		
		m_outpostScreenCloseButton.enabled = true;

		DialogManager.Instance().CloseAll();
		yield return new WaitForSeconds(2);
		
		// Stops the outbreak once the helicopter is on its way.
		m_outbreakLocation.StopOutbreak();
		// Stop it confusing the player with additonal outbreaks
		m_outbreakLocation.SetNextZompodNodeTime( float.MaxValue );
		
		yield return new WaitForSeconds(1);
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Heli_Speed_Up" ), true, 0 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "The squad are en-route to the infection zone.\nYou can speed things up by pressing on the Acceleration bar.", true, 0 );
		}
		
		// From here on the accelerator and the whole outpost screen can be used.
		EnableColliders(m_timeAcceleratorButtons, true); 
		EnableColliders(m_outpostButtons, true); 
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(0.5f);
		Transform timeBar = GameObjectUtils.FindChildTransform(FrontEndStateController.Instance().FindScreen("MissionScreen").transform, "HelpNode");

		// If the player is not accelerating, shows the hint and waits until they are, closes the
		// hint, then pauses 2 seconds before checking again.
		while ( !m_helicopter.IsReadyForGroundMission() )
		{
			if ( TimeData.Instance().IsAccelerating() == false )
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					HelpManager.Instance().ShowOneOffMessage( Localization.instance.Get( "TEXT_Press_Acceleration_Bar" ), timeBar.position);
				}
				else
				{
					HelpManager.Instance().ShowOneOffMessage( "Press and hold the Acceleration bar to speed up time.", timeBar.position);
				}
				
				while ( TimeData.Instance().IsAccelerating() == false )
				{
					yield return 0;
				}
				
				HelpManager.Instance().Close();
				yield return new WaitForSeconds(2);	
			}
			
			yield return 0;
		}

		LogTutorial( "Used accelerator bar" );

		while ( m_helicopter.IsReadyForGroundMission() == false )
		{
			yield return 0;
		}
		
		LogTutorial( "Helicopter arrived at destination" );
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Squad_Arrived" ), true, 0 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "Sir, the squad has arrived.", true, 0 );
		}
				
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		yield return new WaitForSeconds(2);
		
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Give_The_Order" ), true, 0 );
		}
		else
		{
			DialogManager.Instance().ShowCharacter( "You need to give the green light to send in the team, click on the helicopter to give the order.", true, 0 );
		}
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		// Every step below depends on the front end, so it is guarded by a check that the
		// controller still exists.
		if ( FrontEndStateController.Instance() != null )
		{
			while ( FrontEndStateController.Instance().IsAtScreen( "OutPostControlScreen" ) == false )
			{
				yield return 0;
			}

			
			// The start-mission buttons are reopened only after the player is on the outpost
			// screen.
			EnableColliders(m_startMissionButtons, true); 
			yield return new WaitForSeconds(1);
			
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Click_The_Green_Button" ), true, 0 );
			}
			else
			{
				DialogManager.Instance().ShowCharacter( "Click on the green button above and they'll then land as near to the center of the infection as possible. You'll then be able to direct them on the ground using a video feed from a drone flying overhead.", true, 0 );
			}
			
			// Keeps the coroutine alive until the front-end controller is gone.
			while ( FrontEndStateController.Instance() != null )
			{
				yield return 0;
			}
		}
	}
	
	//----------------------------------------------------------------------------------------------
	IEnumerator UpdateFinish()
	{
		// Wait for the front end to be ready
		while ( FrontEndStateController.Instance() == null )
		{
			// Started by the mission-finished slot, so it first waits for the front end to exist
			// again.
			yield return 0;
		}
		
		yield return new WaitForSeconds(5);
		
		// Any infection left at the outbreak picks the partial-success message; none left picks
		// the full one.
		if ( m_outbreakLocation.GetInfectionLevel() > 0 )
		{
			LogTutorial( "Player killed some of the infection" );
			
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Well_Done_Partial" ), true, 0 );
			}
			else
			{
				DialogManager.Instance().ShowCharacter( "Well done! We now know the key to beating the infection.", true, 0 );
			}
		}
		else
		{
			LogTutorial( "Player killed all of the infection" );
			
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Well_Done_Full" ), true, 0 );
			}
			else
			{
				DialogManager.Instance().ShowCharacter( "Excellent. The infection has been eliminated! We now know the key to beating the infection.", true, 0 );
			}
		}
		
		while ( DialogManager.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		MetaGameTutorialWidget.Instance().Show(true);
		
		LogTutorial( "Showing tutorial movie" );
		// The wrap-up continues only after the tutorial widget has closed.
		while ( MetaGameTutorialWidget.Instance().IsShowing() )
		{
			yield return 0;
		}
		
		LogTutorial( "Tutorial finished" );
		
		yield return new WaitForSeconds(3);

		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowCharacter( Localization.instance.Get( "TEXT_Offline_Logic" ), true, 0 );
		}
		else
		{
            DialogManager.Instance().ShowCharacter("The Globe does not update when you're offline as you will want to be there when Outbreaks occur. This is so you can react and re-deploy your squads. \nThe Time Bar will continue to fill and your research will complete.", true, 0);
		}

		
		while ( DialogManager.Instance().IsShowing())
		{
			yield return 0;
		}

		// The remaining time is read before StageComplete and LoadNewStage run, then written back
		// through SetDoomsdayTime, so it is carried into stage 1 whatever those calls do to it.
		float hoursRemaining = MathUtils.SecondsToHours( TimeData.Instance().GetTimeRemaining() );

		ExtractionData.Instance().StageComplete();

		DialogManager.Instance().CloseAll();
		ExtractionData.Instance().LoadNewStage(1);
		TimeData.Instance().SetDoomsdayTime( hoursRemaining );

		// The intro screen is reset before the transition so it starts from its first state.
		StageIntroScreen introScreen = FrontEndStateController.Instance().FindScreen("StageIntroScreen").GetComponent<StageIntroScreen>();
		introScreen.Reset();
		
		FrontEndStateController.Instance().TransitionToNewScreen( "StageIntroScreen" );
		
		int gold = PlayerData15.Instance().GetNumZomberries();
		// Shows the reward widget for the gold shortfall, e.g. a start amount of 30 with 10 held
		// passes 20.
		if (gold < CalbemexParams.Instance().m_goldAtStart )
		{
			RandomCalbemexRewardWidget.Instance().Show( CalbemexParams.Instance().m_goldAtStart - gold );
		}

		TimeData.Instance().FillAccelerationBar();

		// Saves the profile last, after the new stage, doomsday time and acceleration bar are set.
		ProfileManager.Instance().Save(true);
	}

	//----------------------------------------------------------------------------------------------
	void OnStartScenario()
	{
		// SetDoomsdayTime takes hours, as the hour value passed in UpdateFinish shows, so 140/60
		// is 140 minutes, about 2.33 hours.
		TimeData.Instance().SetDoomsdayTime( 140.0f / 60.0f );
		LogTutorial( "Tutorial Started" );
	}
	
	//----------------------------------------------------------------------------------------------
	void OnStartMetaGameTutorial()
	{
		// Only the first call fills the acceleration bar and starts the coroutine chain; every
		// call is still logged.
		if ( !m_started )
		{
			TimeData.Instance().FillAccelerationBar();
			m_started = true;
			StartCoroutine( UpdatePotentialOutbreak() );
		}

		LogTutorial( "Meta Game Tutorial Started" );		
	}

	//----------------------------------------------------------------------------------------------
	void LogTutorial(string action)
	{		
		// Dictionary.Add throws if a key is already present, so GetParamsDictionary must return a
		// dictionary without these two keys.
		Dictionary<string,string> logParams = AnalyticsTracker.Instance().GetParamsDictionary();
		
		logParams.Add( "TutorialEvent", action );
		// Concatenating with string.Empty turns the minute count into text for the string-valued
		// parameter.
		logParams.Add( "TimeInMinutes", string.Empty + TimeData.Instance().GetTotalMinutesPlayed() );
		AnalyticsTracker.Instance().LogEvent( "TutorialSteps", logParams );
	}
}
