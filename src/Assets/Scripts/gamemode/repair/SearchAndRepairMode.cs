/*
 * Runs the repair mission, in which an escorted engineer fixes every repairable object in the
 * level. Awake adds the extraction and game-state components and creates a camera target object.
 * The Start coroutine waits for the world, the extraction area and the local player, then spawns
 * the landing osprey and the engineer. Update does nothing until Start has finished and the osprey
 * has landed. After that it drives the engineer state machine and checks the end conditions each
 * frame. Once the mission is finished, it counts down a results timer and hands the tally to the
 * results screen. m_currentObject is shared by the state machine and UpdateCamera, and it is only
 * non-null between spotting an object and completing its repair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game logic for the Search And Repair game mode.
/// </summary>
public class SearchAndRepairMode : MonoBehaviour
{
    /// <summary>
    /// Engineer states. The cycle is FOLLOWING_PLAYER, then optionally UPDATING_FREE_SENTRY, then
    /// MOVING_TO_OBJECT, ATTACK_COUNT_DOWN and REPAIRING_OBJECT, and back to FOLLOWING_PLAYER. The
    /// switch has no case for UPDATING_FREE_SENTRY, so the machine idles while the UpdateFreeSentry
    /// coroutine runs. ENGINEER_DEAD is entered from any state and has no exit.
    /// </summary>
    private enum eEngineerState
    { 
        FOLLOWING_PLAYER,
        MOVING_TO_OBJECT,
        UPDATING_FREE_SENTRY,
        ATTACK_COUNT_DOWN,
        REPAIRING_OBJECT,
        ENGINEER_DEAD
    }

    /// <summary>
    /// Seconds one object takes to repair. Awake turns it into m_repairIncrement = 1/60 ≈ 0.0167
    /// per second, so 60 seconds of per-frame Repair calls add up to 1.
    /// </summary>
    private float m_timeToRepairObject = 60f;
    private float m_repairIncrement;
    private GameModeExtractionLogic m_extractionLogic;
    private GameState m_gameState;
    /// <summary>
    /// Filled once in Start from every RepairableObject in the scene. Its Count is the target shown
    /// on the objective widget and sent to the results.
    /// </summary>
    private List<RepairableObject> m_objectsToRepair;
    /// <summary>
    /// Incremented once per object, on the frame that REPAIRING_OBJECT sees the object report
    /// repaired.
    /// </summary>
    private int m_numRepairedObjects;
    /// <summary>
    /// A bare object created in Awake. UpdateCamera moves it and InGameCamera interpolates to it
    /// while a repair is in progress.
    /// </summary>
    private GameObject m_camera;
    private PlayerCamera m_playerCamera;
    private OspreyDropOff m_dropOffSetPiece;
    private Health m_playerHealth;
    private Health m_engineerHealth;
    private Civilian m_engineer;
    /// <summary>
    /// Starts at FOLLOWING_PLAYER, the enum's first value.
    /// </summary>
    private eEngineerState m_engineerState;
    private float m_enemyAwarenessRange = 20f;
    private RepairableObject m_currentObject;
    /// <summary>
    /// Seconds left before the attack. It is set to 9 on reaching the object and reduced by the
    /// frame time in ATTACK_COUNT_DOWN.
    /// </summary>
    private float m_attackCountDown;
    /// <summary>
    /// Delay after m_finished is set before results may be shown: 3 seconds for a death, 7 for
    /// extraction.
    /// </summary>
    private float m_resultsTimer;
    private bool m_finished;
    /// <summary>
    /// Set in Start only for single-object levels on the second play. It is cleared when
    /// UpdateFreeSentry completes.
    /// </summary>
    private bool m_giveFreeSentry;
    private bool m_helicopterTriggered;
    /// <summary>
    /// Set as the last step of Start, so Update cannot start the game before the engineer and
    /// health references exist.
    /// </summary>
    private bool m_isReady;

    /// <summary>
    /// Reused for the engineer's line-of-sight tests to each object.
    /// </summary>
    private Ray ray = new Ray();
    /// <summary>
    /// Camera height range. UpdateCamera picks a height between these by the player camera's zoom
    /// scale, for example 18 at zoom 0 and 40 at zoom 1.
    /// </summary>
    public float m_minCameraHeight = 18f;
    public float m_maxCameraHeight = 40f;
    /// <summary>
    /// Negative, so the camera sits this far on the opposite side of the object from the look-at
    /// point.
    /// </summary>
    public float m_cameraDistance = -10f;
    /// <summary>
    /// How far the look-at point sits from the object, toward the player.
    /// </summary>
    public float m_lookAtDistance = 3f;
    /// <summary>
    /// Smoothed look-at point. It persists between frames so that UpdateCamera can ease toward a
    /// new target.
    /// </summary>
    private Vector3 m_currentLookAt = Vector3.zero;
    
	/// <summary>
	/// The components are added here so that they exist before Start and Update query them.
	/// </summary>
	private void Awake() 
    {
        m_extractionLogic = gameObject.AddComponent<GameModeExtractionLogic>();
        m_gameState = gameObject.AddComponent<GameState>();
        m_repairIncrement = 1f / m_timeToRepairObject;

        // Holds only a transform and is used purely as a camera target position.
        m_camera = new GameObject("RepairObjectCamera");
	}

    /// <summary>
    /// A coroutine, because each dependency may appear a few frames late. Each `yield return 0`
    /// waits one frame and then rechecks.
    /// </summary>
    private IEnumerator Start() 
    {
        while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady()) { yield return 0; }

        ExtractionArea extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
        while (extractionArea == null) { yield return 0; extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea; }
        // Repair mode turns off taking civilians to the safe point, while rescue mode turns it on.
        extractionArea.m_takeCiviliansToSafePoint = false;
        extractionArea.gameObject.SetActiveRecursively(true);

        while (LocalPlayer.Instance() == null) { yield return 0; }
        LocalPlayer player = LocalPlayer.Instance();
        
        m_playerHealth = player.gameObject.GetComponent<Health>();
        m_playerCamera = PlayerCamera.Instance();

        // Set up the repairable objects...
        m_objectsToRepair = new List<RepairableObject>(FindObjectsOfType(typeof(RepairableObject)) as RepairableObject[]);

        // Set up the drop-off
        GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
        // The osprey is spawned on the player's pose, so the drop-off starts where the player is.
        GameObject osprey = Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
        m_dropOffSetPiece = osprey.GetComponentInChildren<OspreyDropOff>();

        // The second SetIntroMessage argument below is true while this count is 0, 1 or 2.
        int numTimesModePlayed = PlayerData15.Instance().GetNumPlays(eMode.REPAIR);
        if (m_objectsToRepair.Count > 1)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Repair_Multi"), numTimesModePlayed < 3);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage("Take the engineer to the Weapon Installations and ensure he gets them fixed", numTimesModePlayed < 3 );
            }
        }
        else
        {
            // The free sentry is only offered when the play count is exactly 1 and there is only
            // one object.
            m_giveFreeSentry = numTimesModePlayed == 1;
            if (BuildSettings.UseLocalisedStrings())
            {
                m_dropOffSetPiece.SetIntroMessage(Localization.instance.Get("TEXT_Intro_Repair_Single"), numTimesModePlayed < 3);
            }
            else
            {
                m_dropOffSetPiece.SetIntroMessage("Take the engineer to the Weapon Installation and ensure he gets it fixed", numTimesModePlayed < 3 );
            }
            
        }
        // Create the engineer
        GameObject civilianPrefab = Resources.Load("Characters/Engineer", typeof(GameObject)) as GameObject;
        GameObject engineerGO = Instantiate(civilianPrefab, player.transform.position, player.transform.rotation) as GameObject;

        // Registers the engineer with the drop-off, so it arrives with the osprey.
        m_dropOffSetPiece.AddObjectToDropOff(engineerGO);

        m_engineer = engineerGO.GetComponent<Civilian>();
        m_engineer.FollowObject(player.transform);
        
        m_engineerHealth = engineerGO.GetComponent<Health>();
        CanBeAttackedByEnemy canBeAttacked = engineerGO.GetComponent<CanBeAttackedByEnemy>();
        // Mathf.Lerp clamps progression to 0..1. The scale is kept at progression 0, cut to 0.75
        // at 0.5 and halved at 1. Hardcore mode halves it again, so full progression in hardcore
        // leaves 0.25.
        canBeAttacked.m_damageScale *= Mathf.Lerp(1f, 0.5f, InGameProgressionData.Instance().GetNormalisedProgressionLevel() );
        if (InGameProgressionData.Instance().IsHardcoreMode())
        {
            // Lower damage scales for repair hardcore mode
            canBeAttacked.m_damageScale *= 0.5f;
        }
        // Every reference Update relies on is assigned above this line.
        m_isReady = true;

        InGameMapCamera.Instance().SetMapAllViewable(true);

        ObjectiveWidget.Instance().SetIcon(eMode.REPAIR);
	}

	private void Update() 
    {
        // The game only starts once Start has finished and the osprey reports that it has landed.
        // Until then Update returns early.
        if (!m_gameState.HasStarted())
        {
            if (m_isReady && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded())
            {
                m_gameState.SetStarted();
            }
            else
            {
                return;
            }
        }

        // Once finished, the end checks and the engineer logic stop, and the timer keeps falling
        // until results can be shown.
        if (m_finished)
        {
            if ( m_resultsTimer < 0f )
            {
                // A player who is not extracted gets results as soon as the timer drops below 0.
                // An extracted player also waits until the helicopter has been gone for more than
                // 2.5 seconds.
                if ( !m_extractionLogic.IsPlayerExtracted() || ( m_extractionLogic.HasHelicopterTakenOff() && m_extractionLogic.GetTimeSinceHelicopterTakeOff() > 2.5f ) ) 
                {
                    // Give the drone time to fly away before bringing up the results screen.
                    CurrentMissionResults results = CurrentMissionResults.Instance();
                    RepairResults repairResults = new RepairResults(m_numRepairedObjects, m_objectsToRepair.Count);
                    results.MissionFinished(repairResults, m_extractionLogic.IsPlayerExtracted());
                    FlowController.Instance().LoadResultsScreen();
                    // Disabling the component stops Update, so the results are submitted and the
                    // results screen loaded only once.
                    this.enabled = false;
                }
            }
            m_resultsTimer -= Time.deltaTime;
            return;
        }

        // The engineer logic runs before the end checks, so a death this frame moves the engineer
        // to ENGINEER_DEAD first.
        UpdateEngineer();

        if ( LocalSoldierController.Instance().AreAllDeadAndNotRevivable() )
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_You_Are_Dead"), 3.0f);
            } 
            else
            {
                MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3.0f);
            }
            m_finished = true;
            m_resultsTimer = 3f;
        }

        // The unity bool test skips this check if the engineer's Health object has been destroyed.
        if ( m_engineerHealth && m_engineerHealth.IsDead() )
        {
            // If at least one object is fixed, the mission goes on so the player can extract.
            // Otherwise it ends at once.
            if (m_numRepairedObjects > 0)
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Engineer_Dead_Get_Out"), 3.0f);
                }
                else
                {
                    MessageManager2d.Instance().AddPrimaryMessage("THE ENGINEER IS DEAD! GET OUT OF THERE!", 3.0f);
                }
            }
            else
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    MessageManager2d.Instance().AddPrimaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Engineer_Dead"), 3.0f);
                } else
                { 
                    MessageManager2d.Instance().AddPrimaryMessage("THE ENGINEER IS DEAD!", 3.0f);
                }
                m_finished = true;
                m_resultsTimer = 3f;
            }
        }

        // Checked last, so on the same frame extraction overrides a death timer with 7 seconds and
        // marks the game finished.
        if (m_extractionLogic.IsPlayerExtracted())
        {
            m_finished = true;
            m_resultsTimer = 7f;
            m_gameState.SetFinished();
        }

        // Update UI
        ObjectiveWidget.Instance().SetPrimaryText(m_numRepairedObjects + "/" + m_objectsToRepair.Count);

        m_engineer.OptimiseFollowPath();
	}

    /// <summary>
    /// Started from FOLLOWING_PLAYER while the state is UPDATING_FREE_SENTRY. It waits 3 seconds,
    /// grants a sentry gun and refreshes the HUD bar. It then waits until the sentry's ammo count
    /// changes, repeating a hint every 5 seconds. After 3 more seconds it hands the engineer on to
    /// MOVING_TO_OBJECT and clears m_giveFreeSentry.
    /// </summary>
    private IEnumerator UpdateFreeSentry()
    {
        yield return new WaitForSeconds(3f);

        HudHelpPopUp.Instance().ShowMessage("Things are about to get heavy so I've given you a free sentry gun. Drag it into the world to have it dropped in", true);
        GameData.GetInventory().GiveSentryGun();

        HudSpecialWeaponBar hudBar = Hud.Instance().GetComponentInChildren<HudSpecialWeaponBar>();
        hudBar.SetupWeapons();

        int sentryIndex = -1;
        // Slots are queried 1-based, as index + 1. The first slot holding a sentry gun is used,
        // and sentryIndex stays -1 if there is none.
        for (int index = 0; index < Drone.Instance().GetNumSpecialWeaponSlots(); ++index)
        {
            if (Drone.Instance().GetSpecialWeaponType(index + 1) == DroneSpecialWeapon.eWeaponType.SENTRY_GUN)
            {
                sentryIndex = index + 1;
                break;
            }
        }

        int sentryAmmo = Drone.Instance().GetSpecialWeaponAmmo(sentryIndex);
        float timeWaiting = 0f;
        // The ammo count captured after the grant serves as a baseline. Any change from it is
        // taken as the sentry having been placed.
        while (sentryAmmo == Drone.Instance().GetSpecialWeaponAmmo(sentryIndex))
        {
            timeWaiting += Time.deltaTime;
            if (timeWaiting > 5f)
            {
                if (BuildSettings.UseLocalisedStrings())
                {
                    HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Extract_Scientist"), 4f);
                } else
                {
                    HintBar.Instance().ShowHelp("Drag the Sentry Gun into the world from the HUD", 4f);
                }
                // Resetting the accumulator repeats the 4-second hint every 5 seconds until the
                // loop ends.
                timeWaiting = 0f;
            }
            yield return 0;
        }

        HintBar.Instance().KillMessage();

        yield return new WaitForSeconds(3f);

        m_engineerState = eEngineerState.MOVING_TO_OBJECT;
        m_giveFreeSentry = false;
    }

    /// <summary>
    /// Called once per frame by Update after the game has started and before it has finished. The
    /// death check runs before the switch, so a dead engineer never runs another state.
    /// </summary>
    private void UpdateEngineer()
    {
        if (m_engineerState != eEngineerState.ENGINEER_DEAD && m_engineerHealth.IsDead())
        {
            // If the repair camera was in use, the view is handed back to the player camera.
            if (InGameCamera.Instance().GetTarget() != m_playerCamera.gameObject)
            {
                InGameCamera.Instance().InterpToNewTarget(m_playerCamera.gameObject, 1f);
            }
            m_engineerState = eEngineerState.ENGINEER_DEAD;
        }

        switch (m_engineerState)
        {
            case eEngineerState.FOLLOWING_PLAYER:
                {
                    // Quick hack to make sure the engineer is following the player
                    // if he's dead, he can't be following anything!
                    Transform followObj = m_engineer.GetFollowObject();
                    // Re-follows the current local player when the old follow target is gone or
                    // its soldier is dead.
                    if (followObj == null || followObj.GetComponent<LocalPlayer>().GetSoldierData().IsDead())
                    {
                        Debug.LogWarning("Player dead - following new player");
                        m_engineer.FollowObject(LocalPlayer.Instance().transform);
                    }
                
                    Vector3 engineerPosition = m_engineer.transform.position;
                    // Objects within 10 units of the engineer are candidates. The test compares
                    // squared lengths, so that is 100.
                    float searchRadius = 10f;
                    foreach (RepairableObject objectToRepair in m_objectsToRepair)
                    {
                        Vector3 diff = objectToRepair.transform.position - engineerPosition;
                        
                        // Exclude anything behind a corner
                        if (!objectToRepair.IsRepaired() && diff.sqrMagnitude < searchRadius * searchRadius && !Physics.CheckSphere(engineerPosition, 1f, LayerManager.m_solidWorldLayers) )
                        {

                            ray.origin = engineerPosition;
                            // Ray normalises its direction, so the dot product gives the length of
                            // diff. For example, diff (6,0,8) gives dist 10.
                            ray.direction = diff;
                            float dist = Vector3.Dot(diff, ray.direction);
                            RaycastHit hitInfo;
                            // A 0.5-radius sweep must either reach the object unobstructed or hit
                            // the object's child first.
                            if (!Physics.SphereCast(ray, 0.5f, out hitInfo, dist, LayerManager.m_solidWorldLayers) || hitInfo.transform.parent.gameObject == objectToRepair.gameObject)
                            {
                                // Check also, that we don't hit a world model that is not the object
                                if (Physics.Raycast(ray, out hitInfo, dist, LayerManager.m_solidWorldLayers) && hitInfo.transform.parent.gameObject == objectToRepair.gameObject )
                                {
                                    // The engineer is sent to a point 0.65 units out from the hit
                                    // surface along its normal.
                                    m_engineer.FixObject(objectToRepair.transform, hitInfo.point + hitInfo.normal * 0.65f);
                                    // The loop does not stop at a match. If several objects
                                    // qualify in one frame, the last in list order ends up as
                                    // m_currentObject.
                                    m_currentObject = objectToRepair;

                                    if (BuildSettings.UseLocalisedStrings())
                                    {
                                        HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Protect_Engineer"), 0.5f);
                                    } else
                                    {
                                        HintBar.Instance().ShowHelp("Here's the weapon installation. Protect the engineer.", 0.5f);
                                    }

                                    ViewObjectCamera.Instance().ViewObject(objectToRepair.gameObject);

                                    if (m_giveFreeSentry)
                                    {
                                        m_engineerState = eEngineerState.UPDATING_FREE_SENTRY;
                                        StartCoroutine(UpdateFreeSentry());
                                    }
                                    else
                                    {
                                        m_engineerState = eEngineerState.MOVING_TO_OBJECT;
                                    }
                                }
                            }
                        }
                    }
                }
                break;
            case eEngineerState.MOVING_TO_OBJECT:
                Vector3 objectDiff = m_currentObject.transform.position - m_engineer.transform.position;
                // Within 4 units of the object, since 16 is 4 squared, the engineer starts the
                // pre-attack countdown.
                if (objectDiff.sqrMagnitude < 16f)
                {
                    m_engineerState = eEngineerState.ATTACK_COUNT_DOWN;
                    m_attackCountDown = 9f;
                }
                break;
            case eEngineerState.ATTACK_COUNT_DOWN:
                {
                    // Messages are re-added every frame with a 1-second life, so they stay on
                    // screen until the countdown ends.
                    m_attackCountDown -= Time.deltaTime;
                    if (m_attackCountDown < 0f)
                    {
                        m_engineerState = eEngineerState.REPAIRING_OBJECT;

                        InGameMusicDirector.Instance().ForceHighIntensity();
                    }
                    else
                    {
                        if ( BuildSettings.UseLocalisedStrings() )
                        {
                            // Mathf.CeilToInt rounds up, so the first frame at about 8.98 shows 9
                            // and the last frame at 0.01 shows 1.
                            MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Attack_In_X_Seconds"), Mathf.CeilToInt(m_attackCountDown)), 1f);
                        } else
                        {
                            MessageManager2d.Instance().AddPrimaryMessage("Attack in " + Mathf.CeilToInt(m_attackCountDown) + " Seconds", 1f);
                        }
                     
                        if (BuildSettings.UseLocalisedStrings())
                        {
                            MessageManager2d.Instance().AddSecondaryMessage(Localization.instance.Get("TEXT_Hud_Msg_Protect_The_Engineer"), 1f);
                        } 
                        else
                        {
                            MessageManager2d.Instance().AddSecondaryMessage("Protect the Engineer", 1f);
                        }
                    }
                }
                break;
            case eEngineerState.REPAIRING_OBJECT:
                // Each frame adds the frame time divided by m_timeToRepairObject.
                m_currentObject.Repair(m_repairIncrement * Time.deltaTime);

                // Interp camera across to view destroyed building if close to player, and not if player is using the camera currently
                if ( InGameCamera.Instance().GetTarget() != m_camera && !Input.GetMouseButton(0) )
                {
                    // The player must be within 20 units, compared as 400 squared. Snapping first
                    // puts the target in place before the 1-second interpolation starts.
                    if ( (m_playerHealth.transform.position - m_currentObject.transform.position).sqrMagnitude < 20f * 20f ) 
                    {
                        UpdateCamera(true);
                        InGameCamera.Instance().InterpToNewTarget(m_camera, 1f);
                    }
                }
                // Runs every frame in this state, easing the look-at point even when the repair
                // camera is not the active target.
                UpdateCamera(false);

                // On completion the engineer rejoins the player and m_currentObject is cleared.
                // That stops MOVING_TO_OBJECT and UpdateCamera from using it until a new object is
                // spotted.
                if (m_currentObject.IsRepaired())
                {
                    m_engineerState = eEngineerState.FOLLOWING_PLAYER;
                    m_engineer.FollowObject(m_playerHealth.transform);

                    m_currentObject = null;
                    m_numRepairedObjects++;
                    InGameCamera.Instance().InterpToNewTarget(m_playerCamera.gameObject, 1f);

                    if (m_numRepairedObjects == m_objectsToRepair.Count)
                    {
                        if (BuildSettings.UseLocalisedStrings())
                        {
                            HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_All_Repaired"), 6f);
                        } else
                        {
                            HintBar.Instance().ShowHelp("Well done! That's all of them. The Chopper will be waiting for you.", 6f);
                        }
                    }
                    else
                    {
                        // For example, 3 objects with 1 repaired leaves 2.
                        int objectsLeft = (m_objectsToRepair.Count - m_numRepairedObjects);
                        if (BuildSettings.UseLocalisedStrings())
                        {
                            HintBar.Instance().ShowHelp(string.Format(Localization.instance.Get("TEXT_Repair_More"), objectsLeft), 6f);
                        } else
                        {
                            HintBar.Instance().ShowHelp("Excellent! There's " + (m_objectsToRepair.Count - m_numRepairedObjects) + " more left to repair.", 6f);
                        }
                    }

                    StatsData.Instance().OnWeaponsInstallationFixed();
                }
                
                break;
            case eEngineerState.ENGINEER_DEAD:
                break;
        }
    }

    /// <summary>
    /// Updates the camera dependent on current player/building positions.
    /// </summary>
    private void UpdateCamera( bool snap )
    {
        // Aims the repair camera from behind the object toward a point 3 units from it on the
        // player's side. For example, with the object at the origin and the player at (10,0,0),
        // the look-at point is (3,0,0) and the camera sits at (-10, h, 0), where h is 18 to 40 by
        // zoom. It needs m_currentObject to be non-null.
        Vector3 playerPosition = m_playerHealth.transform.position;
        Vector3 buildingPosition = m_currentObject.transform.position;

        float t;
        Vector3 newLookAt = buildingPosition + ( playerPosition - buildingPosition ).normalized * m_lookAtDistance;

        // Snapping jumps straight to the target so the camera does not sweep in from a stale
        // point.
        if ( snap )
        {
            m_currentLookAt = newLookAt;
            t = 1f;
        }
        else
        {
            // This is the player's distance to the current look-at point. A player within 3 units
            // gives no movement, and the rate rises to 0.75 per second at 10 or more. For example,
            // at 6.5 units the rate is 0.375 per second.
            float engineerDist = ( playerPosition - m_currentLookAt ).magnitude;
            float lerpT = Mathf.InverseLerp( 3f, 10f, engineerDist );
            t = Mathf.Lerp( 0f, 0.75f, lerpT ) * Time.deltaTime;
        }
        
        m_currentLookAt = Vector3.Lerp( m_currentLookAt, newLookAt, t );

        Vector3 positionDirection = m_currentLookAt - buildingPosition;
        // The direction from the object to the look-at point. The negative m_cameraDistance then
        // places the camera on the far side.
        positionDirection.Normalize();

        Vector3 cameraPosition = (buildingPosition + ( positionDirection * m_cameraDistance ));
        // The object's height is ignored and replaced by the zoom-driven height.
        cameraPosition.y = Mathf.Lerp( m_minCameraHeight, m_maxCameraHeight, m_playerCamera.GetZoomScale() );

        m_camera.transform.position = cameraPosition;
        m_camera.transform.rotation = Quaternion.LookRotation( m_currentLookAt - m_camera.transform.position );
    }

    /// <summary>
    /// Number of objects fully repaired so far.
    /// </summary>
    public int GetObjectsRepaired()
    {
        return m_numRepairedObjects;
    }
    
}
