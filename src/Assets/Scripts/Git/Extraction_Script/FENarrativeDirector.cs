/*
 * Turns game signals into queued location messages, pop-up hints and cached upgrade lists for the
 * front end. Start subscribes to ten sigslot signals and OnDestroy unsubscribes the same ten.
 * Outbreak warnings, side missions, protection sign-ups and helicopter arrivals are appended to a
 * queue that ShowPrimaryMessage drains one entry per call, oldest first. A started outbreak shows
 * a dialog or battle-log entry at once, and mission, research, upgrade and level-up signals
 * rebuild the lists of soldiers and equipment with upgrades available.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class FENarrativeDirector : MonoBehaviour 
{
	/// <summary>
	/// Set by the latest instance to awaken; unlike ExtractionData, there is no duplicate check or
	/// DontDestroyOnLoad.
	/// </summary>
	private static FENarrativeDirector g_instance = null;
	
	/// <summary>
	/// Remembered so the GoToOutbreak callback, invoked later from a dialog button, knows where to
	/// move the globe; a newer outbreak overwrites it.
	/// </summary>
	private GlobeLocationData m_lastOutbreakLocation;
	
	/// <summary>
	/// The initial capacities only presize the lists; they are not limits.
	/// </summary>
	List<LocationEventMessage> m_primaryLocationEvents = new List<LocationEventMessage>(16);
	
	List<SoldierData> m_soldiersWithUpgrades = new List<SoldierData>(32);
	List<Equipment> m_equipmentWithUpgrades = new List<Equipment>(64);
	
	/// <summary>
	/// Holds equipment researched or upgraded while it was not the front end's selected item.
	/// </summary>
	List<Equipment> m_upgradedEquipment = new List<Equipment>(64);
	List<Equipment> m_researchedEquipment = new List<Equipment>(64);

	public static FENarrativeDirector Instance()
	{
		return g_instance;
	}
	
	void Awake() 
	{
		g_instance = this;
	}
	
	void Start()
	{
		SigslotController.RegisterSlot(this,"OnOutbreakCreated");
		SigslotController.RegisterSlot(this,"OnOutbreakStarted");
		SigslotController.RegisterSlot(this,"OnLocationSignedUp");
		SigslotController.RegisterSlot(this,"OnLocationPaydayReady");
		
		SigslotController.RegisterSlot(this,"OnMissionCreated");
		SigslotController.RegisterSlot(this,"OnMissionFinished");
		
		SigslotController.RegisterSlot(this,"OnEquipmentResearched");
		SigslotController.RegisterSlot(this,"OnEquipmentUpgraded");
		
		SigslotController.RegisterSlot(this,"OnSoldierLevelledUp");
		
		SigslotController.RegisterSlot(this,"OnHelicopterReadyForMission");
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this,"OnOutbreakCreated");
		SigslotController.UnRegisterSlot(this,"OnOutbreakStarted");
		SigslotController.UnRegisterSlot(this,"OnLocationSignedUp");
		SigslotController.UnRegisterSlot(this,"OnLocationPaydayReady");
		
		SigslotController.UnRegisterSlot(this,"OnMissionCreated");
		SigslotController.UnRegisterSlot(this,"OnMissionFinished");
		
		SigslotController.UnRegisterSlot(this,"OnEquipmentResearched");
		SigslotController.UnRegisterSlot(this,"OnEquipmentUpgraded");
		
		SigslotController.UnRegisterSlot(this,"OnSoldierLevelledUp");
		
		SigslotController.UnRegisterSlot(this,"OnHelicopterReadyForMission");
	}
	
	/// <summary>
	/// Drops queued messages; ExtractionData.LoadNewStage broadcasts this message to its hierarchy.
	/// </summary>
	void OnResetScenario()
	{
		m_primaryLocationEvents.Clear();
	}
	
	public void ShowPrimaryMessage()
	{
		if (m_primaryLocationEvents.Count > 0)
		{
			// Index 0 is the oldest queued message, so messages show in arrival order; an empty
			// queue does nothing.
			m_primaryLocationEvents[0].Show();
			m_primaryLocationEvents.RemoveAt(0);
			
		}
	}
	
	public void ShowSecondaryMessage()
	{
	}
	
	void OnOutbreakCreated(GlobeLocationData location)
	{
		// Warnings are queued only once more than 360 (60 × 6) units of TimeData's elapsed time
		// have passed; earlier outbreaks queue nothing.
		if (TimeData.Instance().GetTimePassed() > (60.0f * 6.0f))
		{
			LocationEventMessage msg = new LocationEventMessage(LocationEventMessage.eEventType.OUTBREAK_WARNING, location);
			m_primaryLocationEvents.Add(msg);
		}
	}

	void OnMissionCreated(GlobeLocationData location)
	{
		LocationEventMessage msg = new LocationEventMessage(LocationEventMessage.eEventType.SIDE_MISSION, location);
		m_primaryLocationEvents.Add(msg);
	}
	
	void OnOutbreakStarted(GlobeLocationData location)
	{
		m_lastOutbreakLocation = location;
				
		// The large-outbreak hint appears only while PettyData's flag is false and the outbreak
		// targets more than 3 links, for example 4. Every other case, including later large
		// outbreaks, gets the short battle-log entry.
		if (!PettyData.Instance().m_shownBreakDownInfectionsHint && 
		     OutbreakDataController.Instance().GetLastTargetNumLinksToInfect() > 3)
		{
			if(BuildSettings.UseLocalisedStrings())
			{
				// The localized template takes the location name as its only format argument.
				string text = string.Format(Localization.instance.Get("TEXT_First_Large_Outbreak"),location.GetLocationName());
				DialogManager.Instance().ShowCharacterGoto(text, "View", GoToOutbreak, true);
			}
			else
			{
				DialogManager.Instance().ShowCharacterGoto("A large outbreak has started in " + location.GetLocationName() 
				+ ".\nOnce the infection slows down we may need to kill the surrounding infections before going into the Pod."
				,"View",GoToOutbreak,true);
			}
			// Set after showing, so the hint is not shown again while the flag stays true.
			PettyData.Instance().m_shownBreakDownInfectionsHint = true;
		}
		else
		{			
			if(BuildSettings.UseLocalisedStrings())
			{
				BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.instance.Get("TEXT_Outbreak_In_Location"),(location.GetLocationName().ToUpper())),Localization.instance.Get("TEXT_Action_View"),GoToOutbreak,false,3);
			}
			else
			{
				BattleLogWidget.Instance().ShowSmallCharacterGoto("OUTBREAK IN " + location.GetLocationName().ToUpper(),"View",GoToOutbreak,false,3);
			}
		}
		
	}
	
	private void GoToOutbreak()
	{
		GlobeController.Instance().SetTarget( m_lastOutbreakLocation.GetCoords(), 0.1f);	
	}
	
	void OnLocationSignedUp(GlobeLocationData location)
	{
		LocationEventMessage msg = new LocationEventMessage(LocationEventMessage.eEventType.PROTECTION_MISSION, location);
		
		m_primaryLocationEvents.Add(msg);		
	}
	
	void OnLocationPaydayReady(GlobeLocationData location)
	{
	}
	
	void OnHelicopterReadyForMission(int helicopterID)
	{
		// The helicopter's location ID is resolved to its globe location, which the message is
		// tied to.
		HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(helicopterID);
		GlobeLocationData location = GlobeDataController.Instance().GetLocationData( helicopter.GetLocationID()); 
		
		LocationEventMessage msg = new LocationEventMessage(LocationEventMessage.eEventType.HELICOPTER_ARRIVED, location);	
		m_primaryLocationEvents.Add(msg);
	}

	void OnMissionFinished(GlobeLocationData location)
	{
		RefreshUnlockables();
	}
	
	void OnEquipmentResearched(Equipment equipment)
	{
		// Items the player currently has selected are not recorded, and each researched item is
		// stored once.
		if (FrontEndStateController.Instance().GetSelectedEquipment() != equipment)
		{
			if (!m_researchedEquipment.Contains(equipment))
			{
				m_researchedEquipment.Add(equipment);
			}
		}
		RefreshUnlockables();
	}
	
	void OnEquipmentUpgraded(Equipment equipment)
	{
		if (FrontEndStateController.Instance().GetSelectedEquipment() != equipment)
		{
			m_upgradedEquipment.Add(equipment);
		}
		RefreshUnlockables();
	}
	
	void OnSoldierLevelledUp(SoldierData soldier)
	{
		RefreshUnlockables();
	}
	
	public void ShowMissionBreif(GlobeLocationData location)
	{
		StartCoroutine(ShowMissionBreifCoroutine(location));
	}
	/// <summary>
	/// Waits each frame until the globe has reached its target. Then a side-mission brief takes
	/// precedence over protection details; a location with neither shows nothing.
	/// </summary>
	IEnumerator ShowMissionBreifCoroutine(GlobeLocationData location)
	{
		while(!GlobeController.Instance().IsAtTarget())
		{
			yield return 0;
		}
		
		if(location.IsSideMissionActive())
		{
			DialogManager.Instance().ShowSideMissionBrief(location);
		}
		else if(location.IsProtectionMission())
		{
			DialogManager.Instance().ShowProtectionMissionDetails(location);		
		}		
		
	}
	

	
	private void TrainSoldier()
	{
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");		
	}
	
	private void UpgradeEquipment()
	{
		FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");				
	}
	
	//---------------------------------------------------------------------
	private void RefreshUnlockables()
	{
		// Both lists are rebuilt from scratch on each call, so they reflect the roster and
		// database as of the last relevant signal.
		m_soldiersWithUpgrades.Clear();
		List<SoldierData> soldiers = SoldierRoster.Instance().m_soldiers;
		foreach(SoldierData soldier in soldiers)
		{
			if (soldier.HasAvailableUpgrade())
			{
				m_soldiersWithUpgrades.Add(soldier);
			}
		}		
		
		m_equipmentWithUpgrades.Clear();
		// Primary and secondary items are gathered into the same list, which was cleared just
		// above.
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.PRIMARY, ref m_equipmentWithUpgrades);
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.SECONDARY, ref m_equipmentWithUpgrades);
	}
}
