/*
 * Runs the outpost control screen for one tower and its optional helicopter. On entry it turns the
 * selected location into a tower and a helicopter, makes both the current front-end selection and
 * tells the children through OnSetHelicopter or OnSetHelicopterNull. Update then shows or hides
 * the return, start-mission and destination controls every frame from the helicopter's state.
 * Node-selection messages from the globe run a chain of checks and end in a confirmation dialog,
 * whose callback sends the helicopter and its assigned soldiers out. The other handlers sell the
 * tower, push the helicopter or roster screens, or start a ground mission where the helicopter is.
 */
using UnityEngine;

/// <summary>
/// OutPostControlScreen is a screen that deals with the mechanics of controlling an open outpost and its helicopter
/// Available options including selecting a destination for the helicopter and starting the ground mission.
/// </summary>
internal class OutPostControlScreen : MonoBehaviour
{
		/// <summary>
		/// Set on every screen entry from the selected location; the outpost data, the helicopter
		/// and the sale price all come from it.
		/// </summary>
		private GlobeTowerLocationData m_towerLocationData = null;
		private GlobeOutPostTowerData m_outpostData = null;
		/// <summary>
		/// Null while the outpost has no helicopter; most handlers branch on this.
		/// </summary>
		private HelicopterData m_helicopter = null;		
		private GameObject m_returnToBaseButton = null;
		private GameObject m_startMissionButton = null;
		private GameObject m_selectDestination = null;
		private UILabel m_squadName = null;
		private HelicopterLineRenderer m_helicopterLines = null;
		/// <summary>
		/// Destination chosen in the last confirmation dialog; SendHelicopterToLocation reads it
		/// when the player confirms.
		/// </summary>
		private GlobeLocationData m_selectedDestination = null;
		/// <summary>
		/// Total refund shown in the sell dialog and paid on confirmation; it stays -1 until a sell
		/// dialog has been opened.
		/// </summary>
		private int m_salePrice 				= -1;
		
		private void Awake()
		{
				// Caches the controls that Update shows and hides every frame.
				m_returnToBaseButton = GameObjectUtils.FindChildTransform(transform, "ReturnToBaseButton").gameObject;
				m_startMissionButton = GameObjectUtils.FindChildTransform(transform, "StartMissionButton").gameObject;
				m_selectDestination = GameObjectUtils.FindChildTransform(transform, "SelectDestinationLabel").gameObject;
				m_squadName = GameObjectUtils.GetChildComponent<UILabel>(transform, "SquadName");
				m_helicopterLines = gameObject.GetComponent<HelicopterLineRenderer>();
		}
		
		/// <summary>
		/// When the screen is activated, make sure it the player's settings are correct
		/// </summary>
		private void OnTransitionToScreenStarted()
		{
				// Also called directly when another outpost or helicopter is picked, so it must
				// rebuild all state from the front-end controller's selected location.
				m_towerLocationData = TowerLocationDataController.Instance().GetTowerLocation(FrontEndStateController.Instance().GetSelectedLocation());
				m_outpostData = m_towerLocationData.GetTower().GetComponent<GlobeOutPostTowerData>();
				m_helicopter = m_outpostData.GetHelicopter();
				// Making the helicopter and tower the current selection lets pushed screens, such
				// as squad or helicopter selection, work on this outpost.
				FrontEndStateController.Instance().SetSelectedHelicopter(m_helicopter);
				FrontEndStateController.Instance().SetSelectedTower(m_towerLocationData.GetTower());
				m_squadName.text = m_outpostData.GetSquadName();
				
				// Activates every child first. The message sent next can switch parts off again;
				// the helicopter panel, for example, hides itself on OnSetHelicopterNull.
				gameObject.SetActiveRecursively(true);
				if (m_helicopter != null)
				{
						GameObjectUtils.SendMessageToChildren(transform, "OnSetHelicopter", m_helicopter, true);
						// The route lines are shown only when a helicopter exists, and they are
						// hidden again when the screen transitions away.
						m_helicopterLines.Show(m_helicopter, m_outpostData);
				}
				else
				{
						GameObjectUtils.SendMessageToChildren(transform, "OnSetHelicopterNull",  true);
				}
		}
		
		private void OnTransitionAwayFromScreenStarted()
		{
				m_helicopterLines.Hide();
		}
		
		private void Update()
		{
				// The return and start-mission controls only apply while the helicopter is away
				// from base; at base, or with no helicopter, both are hidden.
				if (m_helicopter != null && !m_helicopter.IsAtBase())
				{
						m_returnToBaseButton.SetActiveRecursively(true);
						if (!m_helicopter.IsReturningToBase())
						{
								GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_helicopter.GetLocationID());
								// Start mission appears only when the helicopter is ready for a
								// ground mission and its current location has a mission; during a
								// return trip it stays hidden.
								m_startMissionButton.SetActiveRecursively(m_helicopter.IsReadyForGroundMission() && locationData.IsMissionAvailable());
						}
						else
						{
								m_startMissionButton.SetActiveRecursively(false);
						}
				}
				else
				{		
						m_returnToBaseButton.SetActiveRecursively(false);
						m_startMissionButton.SetActiveRecursively(false);
				}
				
				// The destination hint is shown whenever a helicopter exists, wherever it is.
				m_selectDestination.SetActiveRecursively(m_helicopter != null);
				
		}
		
		// BUTTON CALLBACKS RECEIVED FROM CONTROLS ON SCREEN
		
		
		private void OnCancelClicked()
		{
				FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
		
		
		private void OnReturnToBaseClicked()
		{
				// Orders the return and then leaves for the mission screen without waiting for the
				// helicopter to arrive.
				m_helicopter.ReturnToBase();
				FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
		
		
		private void OnStartMissionClicked()
		{
				ConfirmSendInGroundTeam();
		}
		
		
		private void OnBuyHelicopterClicked()
		{
				// The selection is refreshed from the outpost before the push; it is null when no
				// helicopter has been bought.
				FrontEndStateController.Instance().SetSelectedHelicopter(m_outpostData.GetHelicopter());
				FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
		}
		
		
		private void OnRosterClicked()
		{
				FrontEndStateController.Instance().PushScreen("SquadSelectScreen");
		}
		
		
		private void OnDestroyClicked()
		{	
				// The price starts as the tower's selling price and adds the helicopter
				// equipment's selling price when a helicopter exists; a tower at 500 plus a
				// helicopter at 300 shows 800 in the dialog.
				m_salePrice = m_towerLocationData.GetTower().GetSellingPrice();
				if (m_helicopter != null)
				{
							Equipment editEquip = EquipmentDatabase.Instance().FindEquipment(m_helicopter.GetEquipmentID());
							m_salePrice += editEquip.GetSellingPrice();
							
							// Localised builds fill a text key with the credit amount; other
							// builds use the built-in English text.
							if (BuildSettings.UseLocalisedStrings())
							{
									DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Sell_Heli_Tower"),NGUIUtils.GetNiceCredits(m_salePrice)),  Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmDestroyTower);
							}
							else
							{
									DialogManager.Instance().ShowYesNo("Sell the helicopter and tower for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?\n\nThe soldiers will be returned to HQ", "YES", "NO",  OnConfirmDestroyTower);
							}
							
				}
				else
				{
							if (BuildSettings.UseLocalisedStrings())
							{
									DialogManager.Instance().ShowYesNo(string.Format(Localization.instance.Get("TEXT_Sell_Tower"),NGUIUtils.GetNiceCredits(m_salePrice)),  Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), OnConfirmDestroyTower);
							}
							else
							{	
									DialogManager.Instance().ShowYesNo("Sell this tower for $" + NGUIUtils.GetNiceCredits(m_salePrice) + "?\n\nThe soldiers will be returned to HQ.", "YES", "NO",  OnConfirmDestroyTower);
							}
				}
		}
		
		
		/// <summary>
		/// On yes, removes the helicopter before the tower, pays the m_salePrice worked out when
		/// the dialog opened and returns to the mission screen. On no, nothing changes.
		/// </summary>
		private void OnConfirmDestroyTower(bool yes)
		{
				if (yes)
				{
						if (m_helicopter != null)
						{
								HelicopterDataController.Instance().RemoveHelicopter(m_helicopter);
						}
						
						TowerLocationDataController.Instance().RemoveTower(m_towerLocationData);
						PlayerData15.Instance().AwardCredits(m_salePrice);
						FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
				}
		}
		
		
		/// <summary>
		/// Only shows a hint, for locations where the outbreak is waiting or where there is no
		/// infection; any other location gets no response here.
		/// </summary>
		private void OnLocationNodeSelected(GlobeLocationData locationData)
		{	
			if (locationData.IsOutbreakWaiting())
			{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Virus_Being_Handled"), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("The local authorities are handling the virus here.", false, 5.0f);
						}	
						return;		
			}
			else if (!locationData.IsInfected())
			{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(string.Format(Localization.instance.Get("TEXT_No_Mission"),locationData.GetLocationName()), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("There is no mission available at " + locationData.GetLocationName() , false, 5.0f);
						}
						return;
			}
		}
		
		
		/// <summary>
		/// An uninfected protected location only explains its strategic role; once infected it is
		/// handled like any other destination.
		/// </summary>
		private void OnProtectedNodeSelected(GlobeLocationData locationData)
		{	
				if (!locationData.IsInfected())
				{		
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(string.Format(Localization.instance.Get("TEXT_Strategic_Protect"), locationData.GetLocationName()), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall(locationData.GetLocationName() + " is a strategic location. We need to make sure the infection doesn't spread there.", false, 5.0f);
						}
						return;
				}
				
				OnDestinationNodeSelected(locationData);
		}
		
		
		private void OnInfectedNodeSelected(GlobeLocationData locationData)
		{
				OnDestinationNodeSelected(locationData);
		}
		
		
		/// <summary>
		/// The checks run in a fixed order, and each failure shows a message and returns, so every
		/// later check can assume the earlier ones passed. The order is: a helicopter exists, the
		/// location is not already targeted, there is enough fuel, there is firepower if the site
		/// needs it, and there are troops if the helicopter has seats. Only after all of them pass
		/// is a confirmation text chosen and the assign dialog opened.
		/// </summary>
		private void OnDestinationNodeSelected(GlobeLocationData locationData)
		{	
				if (m_helicopter == null)
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Need_Heli"), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("You need to buy a helicopter before you can send out a Squad", false, 5.0f);
						}
						return;
				}
				
				// If this helicopter is the one already heading here, tapping again once it has
				// arrived acts like selecting the helicopter. A route by another helicopter blocks
				// the request.
				if (locationData.IsHelicopterOnRoute())
				{
						if (locationData.GetHelicopterID() == m_helicopter.GetID())
						{
								if (m_helicopter.IsAtLocation())
								{
										OnHelicopterSelected(m_helicopter);
								}
								else
								{
										if (BuildSettings.UseLocalisedStrings())
										{
												DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_The_Heli_En_Route"), false, 5.0f);
										}
										else
										{
												DialogManager.Instance().ShowCharacterSmall("The Helicopter is already en route", false, 5.0f);
										}
								}
						}
						else
						{
								if (BuildSettings.UseLocalisedStrings())
								{
										DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_A_Heli_En_Route"), false, 5.0f);
								}
								else
								{
										DialogManager.Instance().ShowCharacterSmall("A Helicopter is already en route", false, 5.0f);
								}
						}
						return;
				}
			
				// Gives this method to the refuel dialog as its callback, with the location, so
				// the selection can run again from the start after refuelling.
				if (!CheckFuel(locationData, OnDestinationNodeSelected))
						return;
				
				// Can't attack unless there's a clean up chopper handling infection
				if (m_helicopter.m_maxFirepower <= 0f && locationData.IsInfected() && !locationData.IsAttachedToZomPod())
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Clean_Up_Needed"), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("A clean up team is needed to finish off the infection here.", false, 5.0f);
						}
						return;
				}
				
				// Can't attack with no troops
				int soldiers = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID());
				// A helicopter without seats skips the troop check: capacity 0 with 0 soldiers
				// continues, while capacity 4 with 0 soldiers stops.
				if (m_helicopter.m_capacity>0 && soldiers == 0)
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_No_Troops_Assigned"), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("You need to assign troops to the helicopter before heading to an infected area.", false, 5.0f);
						}
						return;
				}
				
				string confirmMessage = string.Empty;
				
                // With seats, the message depends on whether a mission is available, on infection
                // and on the lone-soldier case. Without seats, it depends only on whether a pod
                // feeds the location.
                if (m_helicopter.m_capacity > 0)
				{
                        
                        if(!locationData.IsMissionAvailable())
                        {
                                if (locationData.IsInfected())
                                {
                                		if (m_helicopter.m_maxFirepower > 0f)
										{	
												if (BuildSettings.UseLocalisedStrings())
												{
														confirmMessage = string.Format(Localization.instance.Get("TEXT_Send_Helicopter"), locationData.name);
												}
												else
												{
														confirmMessage = "Send the helicopter to " + locationData.name + "?";		
												}
										}
										else
										{
												Debug.LogError("This should now be handled above");
												if (BuildSettings.UseLocalisedStrings())
												{
														confirmMessage = Localization.instance.Get("TEXT_Send_Ground_Team_Confirm");
												}
												else
												{
														confirmMessage = "A clean up team is needed to finish off the infection here. Are you sure you want to send this ground team here?";
												}
										}
                                }
                                else
                                {
                                		if (BuildSettings.UseLocalisedStrings())
                                		{
                                			confirmMessage = Localization.instance.Get("TEXT_Send_Squad_Confirm");
                                		}
                                		else
                                		{
                                			confirmMessage = "There is no mission available at this location. Are you sure you want to send the squad here?";
                                		}
                                }
                        }
                        else if (soldiers == 1 && m_helicopter.m_capacity > 1) // one soldier sitting on helicopter with > 1 capacity
                        {
                                if (BuildSettings.UseLocalisedStrings ())
                                {
                                	confirmMessage = Localization.instance.Get("TEXT_Send_Lone_Soldier_Confirm");
                                }
                                else
                                {
                                		confirmMessage = "We only have one soldier on board.\nAre you sure he's strong enough to handle the situation alone?";
                                }
                        }
                        else
                        {
                                if (BuildSettings.UseLocalisedStrings ())
                                {
                                		confirmMessage = string.Format(Localization.instance.Get("TEXT_Send_Squad"),locationData.name);
                                }
                                else
                                {
                                		confirmMessage = "Send squad to " + locationData.name + "?";
                                }
                        }
                        
				} 
				else 
				{	
						if (locationData.IsAttachedToZomPod())
						{
								if (BuildSettings.UseLocalisedStrings ())
								{
										confirmMessage = Localization.instance.Get("TEXT_Send_Clean_Up_Confirm");
								}
								else
								{
										confirmMessage = "The location is being fed by a Pod. There's nothing this clean up chopper can do there.\nAre you sure you want us to proceed?";
								}
						}
						else 
						{
								if (BuildSettings.UseLocalisedStrings ())
								{
										confirmMessage = string.Format(Localization.instance.Get("TEXT_Send_Clean_Up"),locationData.name);
								}
								else
								{
										confirmMessage = "Send clean up team to " + locationData.name + "?";
								}
						}
				}
				
				// Stored so the confirmation callback knows where to send the helicopter.
				m_selectedDestination = locationData;
				DialogManager.Instance().ShowHelicopterAssign(confirmMessage, m_selectedDestination, OnConfirmSendSquadToLocation);
		}
		
		
		/// <summary>
		/// Picking a different helicopter, or any helicopter while none is set, moves the screen to
		/// that helicopter's outpost. Picking this screen's own helicopter reports on its current
		/// site or offers a ground mission.
		/// </summary>
		private void OnHelicopterSelected(HelicopterData helicopterData)
		{
				if (m_helicopter == null || helicopterData.GetID() != m_helicopter.GetID())
				{
						FrontEndStateController.Instance().SetSelectedLocation(helicopterData.GetOutpostLocationID());
						// Running the entry setup again reloads the tower, helicopter and child
						// widgets for the newly selected outpost.
						OnTransitionToScreenStarted();
				}			
				else
				{
						GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_helicopter.GetLocationID());
						// An infected site that no pod feeds gets a status message instead of a
						// mission offer; the text depends on whether the helicopter has firepower.
						if (locationData != null && locationData.IsInfected() && !locationData.IsAttachedToZomPod())
						{
								if (m_helicopter.m_maxFirepower > 0f)
								{								
										if (BuildSettings.UseLocalisedStrings ())
										{
												DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Clean_Up_Team_Working"), false, 5.0f);
										}
										else
										{
												DialogManager.Instance().ShowCharacterSmall("The clean up team is wiping out the infection.", false, 5.0f);
										}
								}
								else
								{
										if (BuildSettings.UseLocalisedStrings ())
										{
												DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Clean_Up_Needed_At_Location"), false, 5.0f);
										}
										else
										{
												DialogManager.Instance().ShowCharacterSmall("This location requires a clean up chopper to finish off the infection.", false, 5.0f);
										}
								}
						}
						else if (helicopterData.IsReadyForGroundMission())
						{
								ConfirmSendInGroundTeam();
						}
				}
		}


		/// <summary>
		/// Does nothing when the helicopter's current location has no mission. A tower first takes
		/// the highest infection among its protected links as its own level, which the yes/no
		/// dialog then shows. Side missions show a brief, and other sites use the assign dialog;
		/// all three paths confirm through OnConfirmSendInGroundTeam.
		/// </summary>
		private void ConfirmSendInGroundTeam()
		{
				GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_helicopter.GetLocationID());
				if (!locationData.IsMissionAvailable())
				{
						return;
				}
			
				if (locationData.GetLocationType() == GlobeLocationData.eLocationType.TOWER)
				{
						GlobeTowerLocationData tower = locationData.GetComponent<GlobeTowerLocationData>();
						float infection = tower.GetMaxProtectedLinkInfection();
						locationData.SetTowerInfectionLevel(infection);
						
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowYesNo(Localization.instance.Get("TEXT_Send_Ground_Team"), Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"), locationData.GetInfectionLevel(), OnConfirmSendInGroundTeam);
						}
						else
						{
								DialogManager.Instance().ShowYesNo("Send in the ground team?", "Yes", "No", locationData.GetInfectionLevel(), OnConfirmSendInGroundTeam);
						}
				}
				else if (locationData.IsSideMissionActive ())	
				{
						DialogManager.Instance().ShowSideMissionBrief(locationData, OnConfirmSendInGroundTeam);
				}
				else
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowHelicopterAssign(Localization.instance.Get("TEXT_Send_Ground_Team"), locationData, OnConfirmSendInGroundTeam);		
						}
						else
						{
								DialogManager.Instance().ShowHelicopterAssign("Send in the ground team?", locationData, OnConfirmSendInGroundTeam);		
						}
				}
		}
		
		
		/// <summary>
		/// Taps on this screen's own outpost are ignored. Another outpost without a helicopter
		/// opens helicopter selection with that outpost selected; one with a helicopter reloads
		/// this screen for it.
		/// </summary>
		private void OnOutpostNodeSelected(GlobeLocationData locationData)
		{
				if (locationData.GetID() != m_outpostData.GetLocationID())
				{
						GlobeTowerLocationData towerLocation = locationData.GetComponent<GlobeTowerLocationData>();
						GlobeOutPostTowerData outpost = towerLocation.GetTower().GetComponent<GlobeOutPostTowerData>();
						
						// Player hasn't finished setting up outpost yet
						if (outpost.GetHelicopter() == null)
						{
								FrontEndStateController.Instance().SetSelectedHelicopter(null);
								FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
								FrontEndStateController.Instance().SetSelectedTower(outpost.GetComponent<GlobeTowerData>());
								FrontEndStateController.Instance().PushScreen("HelicopterSelectScreen");
						}
						else
						{
								FrontEndStateController.Instance().SetSelectedLocation(locationData.GetID());
								OnTransitionToScreenStarted();
						}
				}				
		}		
		
		
		/// <summary>
		/// Starting the mission is left to the front-end controller, which works from the selection
		/// set on screen entry.
		/// </summary>
		private void OnConfirmSendInGroundTeam(bool yes)
		{
				if (yes)
				{
						FrontEndStateController.Instance().StartMission();
				}
		}
		
		
		private void OnConfirmSendSquadToLocation(bool yes)
		{
				if (yes)
				{
						SendHelicopterToLocation();
						FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
				}
		}
		
		
		/// <summary>
		/// Side missions use the stricter capability check, which also needs soldiers on board. On
		/// success the brief dialog confirms through the same send callback as normal destinations.
		/// </summary>
		private void OnSideMissionNodeSelected(GlobeLocationData locationData)
		{
			if (!CheckForNonInfectionMissionCapability(locationData, OnSideMissionNodeSelected))
			{
					return;
			}
			
			m_selectedDestination = locationData;
			DialogManager.Instance().ShowSideMissionBrief(locationData, OnConfirmSendSquadToLocation);
		}
		
		
		/// <summary>
		/// Uses the helicopter read fresh from the outpost. A current destination ID of -1 means
		/// there is no journey to cancel. Otherwise the old destination is told of the cancellation
		/// before the new one is told of the arrival and the helicopter leaves.
		/// </summary>
		private void SendHelicopterToLocation()
		{
				HelicopterData m_helicopter = m_outpostData.GetHelicopter();
				
				// cancel journey to original destination and inform it
				int currentDestinationID = m_helicopter.GetLocationID();
				if (currentDestinationID != -1)
				{
						GlobeLocationData currentDestination = GlobeDataController.Instance().GetLocationData(currentDestinationID);
						currentDestination.OnHelicopterCancelled(m_helicopter.GetID());
				}
				
				// start new journey
				m_selectedDestination.OnHelicopterOnRoute(m_helicopter.GetID());				
				
                m_helicopter.SendToMission(m_selectedDestination.GetID(), m_selectedDestination.GetCoords());
				
				
				SoldierRoster roster = SoldierRoster.Instance();
				// Every roster soldier assigned to this helicopter is sent as well, so the
				// soldiers travel with their helicopter.
				foreach (SoldierData soldier in roster.m_soldiers)
				{
						if (soldier.IsAssignedToHelicopter(m_helicopter.GetID()))
						{
								soldier.SendToMission();
						}
				}    
		}
		
		
		/// <summary>
		/// Shows a message and returns false at the first failed check: no helicopter, no soldiers,
		/// a destination already targeted, or not enough fuel. True means the mission can be
		/// briefed.
		/// </summary>
		private bool CheckForNonInfectionMissionCapability(GlobeLocationData locationData, FillHelicopterFuelDialog.HelicopterRefueledCallback callback)
		{
				if (m_helicopter == null)
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_Need_Heli"));
						}
						else
						{
								DialogManager.Instance().ShowContinue("You need to buy a helicopter before you can send out a Squad");
						}
						return false;
				}
			
				int soldiers = SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID());				
				if (soldiers == 0)
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_No_Soldiers_On_Board"), false, 5.0f);
						}
						else
						{
								DialogManager.Instance().ShowCharacterSmall("There are no soldiers on board.", false, 5.0f);
						}
					
						return false;
				}
				
				if (locationData.IsHelicopterOnRoute())
				{
						if (BuildSettings.UseLocalisedStrings())
						{
								DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_Squad_En_Route"));
						}
						else
						{
								DialogManager.Instance().ShowContinue("A Squad is already on route");
						}
						return false;
				}				
				
                
                if (SoldierRoster.Instance().GetNumSoldiersOnHelicopter(m_helicopter.GetID()) == 0)
                {
                        if (BuildSettings.UseLocalisedStrings())
                        {
                        		DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_No_Soldiers_Assigned"));
                        }
                        else
                        {
							 	DialogManager.Instance().ShowContinue("There are no soldiers assigned.\nGo to the Roster screen.");	
						}                       
                       
                        return false;
                }			
		
				if (!CheckFuel(locationData, callback))
						return false;
										
				
				return true;
				
		}
	
		
		/// <summary>
		/// Returns false when fuel is short. Within maximum fuel range it offers the refuel dialog
		/// with the callback; beyond that range it shows an out-of-range message. Either way the
		/// caller returns and leaves any further step to the callback.
		/// </summary>
		private bool CheckFuel(GlobeLocationData locationData, FillHelicopterFuelDialog.HelicopterRefueledCallback callback)
		{
				Vector3 location = locationData.transform.position;
				if (!m_helicopter.HasEnoughFuel(location))
				{
						if (m_helicopter.IsInMaxFuelRange(location))
						{
								DialogManager.Instance().ShowRefuelDialog(callback, locationData);
						}
						else
						{
								if (BuildSettings.UseLocalisedStrings())
								{
										DialogManager.Instance().ShowCharacterSmall(Localization.instance.Get("TEXT_Dest_Out_Of_Range"), true, 0.0f);
								}
								else
								{
										DialogManager.Instance().ShowCharacterSmall("This destination is out of range.", true, 0.0f);
								}
						}
						
						return false;
				}	
				
				return true;
		}
}
