/*
 * Keeps one persistent ExtractionData as the root of the game's data objects. The first instance
 * to awaken becomes the singleton, survives scene loads, registers every sigslot signal name with
 * its payload signature, and additively loads the tweak scene. Any later ExtractionData hands its
 * children to the singleton, marks tweaks as loaded and destroys itself. Start waits for that flag
 * before sending OnResetProfile down the hierarchy. The rest relays application pause and quit to
 * ProfileManager saves and drives stages by sending messages to itself and its children.
 */
using UnityEngine;
using System.Collections;

public class ExtractionData : MonoBehaviour 
{	
	/// <summary>
	/// Set by the first instance to awaken and never cleared here; Instance returns null until
	/// then.
	/// </summary>
	private static ExtractionData g_instance = null;
	
	/// <summary>
	/// Set true only on the singleton, and only from a later ExtractionData's Awake; Start polls it
	/// each frame.
	/// </summary>
	private bool m_tweaksLoaded = false;
	
	/// <summary>
	/// Suffix of the tweak scene name: with the default "A", Awake loads "TweakFilesA".
	/// </summary>
	public string m_tweakFile = "A";
	
	public static ExtractionData Instance()
	{
		return g_instance;

	}
	
	void Awake()
	{
		if (g_instance != null)
		{
			Transform instanceTrf = g_instance.transform;
			// Reparenting a child removes it from this transform, so childCount falls on each pass
			// and index 0 always names the next remaining child; the loop ends when none are left.
			while(transform.childCount > 0)
			{
				transform.GetChild(0).parent = instanceTrf;				
			}
			// The flag is set on the surviving instance, not on this one, which releases the
			// survivor's Start coroutine.
			g_instance.m_tweaksLoaded = true;
			Destroy(gameObject);
		}
		else
		{
			g_instance = this;
			DontDestroyOnLoad(gameObject);
			
			// Signals are registered only by the first instance, so a later duplicate never
			// registers them again.
			SigslotController.ResisterSignal("OnLocationInfectionUpdated", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnLinkInfectionUpdated", SigslotController.SignatureType.SIGNATURE_GLOBELINKDATA);
			SigslotController.ResisterSignal("OnLinkFullyInfected", SigslotController.SignatureType.SIGNATURE_GLOBELINKDATA);
			
			SigslotController.ResisterSignal("OnOutbreakCreated", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnOutbreakStarted", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnOutbreakStopped", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);

			SigslotController.ResisterSignal("OnLocationSignedUp", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnInfectionMissionUpdated", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnLocationPaydayReady", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnLocationDoomsdayProtected", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			
			SigslotController.ResisterSignal("OnInfectionNodeCreated", SigslotController.SignatureType.SIGNATURE_INFECTIONNODE);
			SigslotController.ResisterSignal("OnInfectionNodeKilled", SigslotController.SignatureType.SIGNATURE_INFECTIONNODE);
			SigslotController.ResisterSignal("OnInfectionNodeHitLocation", SigslotController.SignatureType.SIGNATURE_INFECTIONNODE);
			
			SigslotController.ResisterSignal("OnPopulationNodeCreated", SigslotController.SignatureType.SIGNATURE_POPULATIONNODE);
			SigslotController.ResisterSignal("OnPopulationNodeHitLocation", SigslotController.SignatureType.SIGNATURE_POPULATIONNODE);
			
			SigslotController.ResisterSignal("OnMissionCreated", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnMissionCancelled", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnMissionStarted", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			
			SigslotController.ResisterSignal("OnHelicopterBeingReassigned", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnHelicopterReturningToBase", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnHelicopterReturnedToBase", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnHelicopterCreated", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnHelicopterRemoved", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnHelicopterReadyForMission", SigslotController.SignatureType.SIGNATURE_INT);
			
			SigslotController.ResisterSignal("OnTowerAvailable", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerBuilding", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerBuildingCanceled", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerCreated", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerRemoved", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerDamaged", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			SigslotController.ResisterSignal("OnTowerRepaired", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			
			// Registered with no signature; OnProfileUpdated below sends it with no payload.
			SigslotController.ResisterSignal("OnProfileUpdated");
			
			SigslotController.ResisterSignal("OnPointsRewarded", SigslotController.SignatureType.SIGNATURE_POINTSDATA);

			SigslotController.ResisterSignal("OnEquipmentResearched", SigslotController.SignatureType.SIGNATURE_EQUIPMENT);
			SigslotController.ResisterSignal("OnEquipmentUpgraded", SigslotController.SignatureType.SIGNATURE_EQUIPMENT);
			
			SigslotController.ResisterSignal("OnSoldierLevelledUp", SigslotController.SignatureType.SIGNATURE_SOLDIERDATA);
			
			SigslotController.ResisterSignal("OnResearchPointsSpent", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnResearchPointsRewarded", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnZomberriesRewarded", SigslotController.SignatureType.SIGNATURE_INT);

			SigslotController.ResisterSignal("OnDoomsday", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
			
			SigslotController.ResisterSignal("OnXpBoostAwarded", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnWarPointsBoostAwarded", SigslotController.SignatureType.SIGNATURE_INT);
			SigslotController.ResisterSignal("OnResearchPointsBoostAwarded", SigslotController.SignatureType.SIGNATURE_INT);

			// Cleared before the additive load so Start keeps waiting until the tweak scene's
			// ExtractionData has merged into this one.
			m_tweaksLoaded = false;
			Application.LoadLevelAdditive("TweakFiles" + m_tweakFile);
		}
	}
	
	private IEnumerator Start()
	{
		// As an IEnumerator, Start runs as a coroutine and yields one frame per pass while the
		// tweaks are missing.
		while(!m_tweaksLoaded)
		{
			yield return 0;
		}
		
		// This SendMessage uses the default option, which requires a receiver; the empty
		// OnResetProfile in this class provides one.
		gameObject.SendMessage("OnResetProfile");
		GameObjectUtils.SendMessageToChildren(transform, "OnResetProfile", true);
	}
	
	
	/// <summary>
	/// Sends the rotation to this object and to its children; DontRequireReceiver lets this object
	/// lack a handler.
	/// </summary>
	private void SetBasePosition(Quaternion coords)
	{
		gameObject.SendMessage("OnSetBasePosition", coords, SendMessageOptions.DontRequireReceiver);		
		GameObjectUtils.SendMessageToChildren(transform, "OnSetBasePosition",  coords, true);		
	}
	
	
	#region Save/Load functionality
	private void OnLoadProfile(LoadProfileUtil profile)
	{
	}
	
	//---------------------------------------------------------------------
	private void OnSaveProfile(SaveProfileUtil profile)
	{
	}
	
	//---------------------------------------------------------------------
	private void OnResetProfile()
	{
	}
	
	/// <summary>
	/// On quit the profile is marked as not running, and both settings and profile are saved;
	/// nothing happens when no ProfileManager exists.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (ProfileManager.Instance() != null)
		{
			ProfileManager.Instance().SetAppRunning(false);
			ProfileManager.Instance().SaveSettings();
			ProfileManager.Instance().Save();
		}
	}
	
	//---------------------------------------------------------------------
	private void OnApplicationPause(bool pause)
	{
		if (ProfileManager.Instance() != null)
		{
			// The running state mirrors the pause flag. A pause marks the app stopped and saves at
			// once; a resume marks it running and defers the save.
			ProfileManager.Instance().SetAppRunning(!pause);
			
			if (pause)
			{
				ProfileManager.Instance().SaveSettings();
				ProfileManager.Instance().Save();					
			}
			else
			{				
				StartCoroutine(SaveWhenSafe());
			}
		}
	}
	
	//---------------------------------------------------------------------
	private IEnumerator SaveWhenSafe()
	{
		// Real time is used, so a zero time scale does not stall the wait; after 5 seconds the
		// save runs even if IsSafeToSave never returned true.
		float timeout = Time.realtimeSinceStartup + 5.0f;
		while(!ProfileManager.Instance().IsSafeToSave(true) && Time.realtimeSinceStartup < timeout)
		{
			yield return 0;
		}
		ProfileManager.Instance().SaveSettings();
		ProfileManager.Instance().Save(true);
	}

	/// <summary>
	/// Forwards the profile change both as a sigslot signal and as a message to the child objects.
	/// </summary>
	private void OnProfileUpdated()
	{
		SigslotController.SendSignal("OnProfileUpdated");
		GameObjectUtils.SendMessageToChildren(transform, "OnProfileUpdated");
	}

	#endregion
	
	//Call this to quit out of a scenario before it completes.
	public void QuitStage()
	{
		// BroadcastMessage with default options reaches this object and every descendant.
		gameObject.BroadcastMessage("OnQuitScenario");
	}
	
	public void StageComplete()
	{
		gameObject.BroadcastMessage("OnScenarioComplete");
	}
	
	/// <summary>
	/// Order matters: the base position is set and the stage selected before the reset and start
	/// broadcasts, so handlers see the new stage. Stage 0 also resets the globe first. For example,
	/// LoadNewStage(0) sends OnResetGlobe, OnResetScenario, then OnStartScenario, while
	/// LoadNewStage(2) skips OnResetGlobe.
	/// </summary>
	public void LoadNewStage(int stageNuber)
	{
		PlayerLocationData locData =PlayerLocationData.Instance();
		SetBasePosition(Globe.Instance().GetCoordsQuat(locData.GetCampaignLong(),locData.GetCampaignLat()));
		GameStateDataController.Instance().SelectStage( stageNuber );

		if (stageNuber == 0) //If this is the first stage, clear decals and reset locations
			gameObject.BroadcastMessage("OnResetGlobe", SendMessageOptions.DontRequireReceiver);
		
		gameObject.BroadcastMessage("OnResetScenario", SendMessageOptions.DontRequireReceiver);
		gameObject.BroadcastMessage("OnStartScenario", SendMessageOptions.DontRequireReceiver);
		
		
		// Listeners are told of a profile change only after the scenario has started.
		OnProfileUpdated();
	}
	

}
