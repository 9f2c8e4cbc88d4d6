/*
 * Boots a level from the current mission setup instead of from player info and a scene LevelSpec.
 * It loads the locale through the asset bundle manager and builds the procedural level. It then
 * spawns the mission's soldiers under a local controller with a drone, and adds the cameras,
 * pickups, mode component and HUD. Other scripts poll IsReady, which turns true only after the
 * last step. There is no wait for other players and no random seed handling.
 */
using UnityEngine;
using System.Collections;

public class LevelBootup15 : MonoBehaviour
{
	bool m_isReady;
	
	// singleton stuff
	private static LevelBootup15	g_instance = null;
	public static LevelBootup15 Instance() { return g_instance; }
	public bool IsReady() { return m_isReady; }
	
	void Awake()
	{
		g_instance = this;
	}
	
	IEnumerator Start()
	{	
		m_isReady = false;
		
		GameObject audioManagerPrefab = Resources.Load("Gameplay/AudioManager", typeof(GameObject)) as GameObject;
		Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity);
		
		if( FindObjectOfType( typeof( AudioListener ) ) == null )
		{
			GameObject audioListener = new GameObject("AudioListener");
			audioListener.AddComponent<AudioListener>();
		}
		
		// CurrentMissionSetup must already exist, since its LevelSpec, mode and soldier list drive
		// every step below.
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		LevelSpec levelSpec = setup.GetLevelSpec();

		float starttime = Time.realtimeSinceStartup;
		Debug.Log("Loading locale " + levelSpec.m_localeName);
		SceneAssetBundle.AsyncBundleLoad async = AssetBundleManager.Instance().LoadLevelAdditiveAsync( levelSpec.m_localeName);
		// The bundle load is polled each frame through isDone instead of yielding the handle.
		while(!async.isDone)
		{
			yield return 0;
		}
		Debug.Log("Finished Loading locale in " + (Time.realtimeSinceStartup - starttime) );
		starttime = Time.realtimeSinceStartup;
		
		LevelCreator levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
		while( levelSetup == null)
		{
			yield return 0;
			levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
		}
		
		while(!levelSetup.IsReady())
		{
			yield return 0;
		}
		levelSetup.CreateProceduralLevel();
		levelSetup.Finalise();
		WorldGrid.Instance().CreateSimplePath();
		WorldGrid.Instance().SetReady();
		
		while(WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady() )
		{
			yield return 0;
		}
		
		Debug.Log("Finished creating level in " + (Time.realtimeSinceStartup - starttime) );
		starttime = Time.realtimeSinceStartup;
		
		Destroy(levelSetup.gameObject);
		
		WorldGrid worldGrid = WorldGrid.Instance();

		// Uses the first spawn point of the first block, with y set to 0; every soldier and the
		// drone are placed relative to this point.
		PlayerSpawnPoint[] spawnPoints = worldGrid.m_playerSpawnBlocks[0].GetComponentsInChildren<PlayerSpawnPoint>();
		Vector3 spawnPosition = spawnPoints[0].transform.position;
		spawnPosition.y = 0.0f;
		Quaternion spawnRotation = spawnPoints[0].transform.rotation;
		
		CreateSoldiers(setup, spawnPosition, spawnRotation);
		
		// The phone camera manager is always used here, with no Device check.
		string camManFilename = "Gameplay/CameraManager_iphone";
		GameObject cameraManagerPrefab = Resources.Load( camManFilename, typeof(GameObject)) as GameObject;
		Instantiate( cameraManagerPrefab, Vector3.zero, Quaternion.identity);
		
		GameObject cameraPrefab = Resources.Load("Gameplay/PlayerCamera", typeof(GameObject)) as GameObject;
		Instantiate( cameraPrefab, Vector3.zero, Quaternion.identity);
		
		GameObject pickupControllerPrefab = Resources.Load("Gameplay/PickupController", typeof(GameObject)) as GameObject;
		Instantiate( pickupControllerPrefab, Vector3.zero, Quaternion.identity);
		
		// wait one frame before creating the mode to let the character get added before the mode adds the 
		// mission selector, etc
		yield return 0;
				
		// BOSS and any mode not listed add no mode component.
		eMode mode = setup.GetMode();
		if( mode == eMode.RESCUE )
		{
			gameObject.AddComponent<SearchAndRescueMode>();
		}
		else if( mode == eMode.ESCORT )
		{
			gameObject.AddComponent<EscortMode>();
		}
		else if( mode == eMode.REPAIR )
		{
			gameObject.AddComponent<SearchAndRepairMode>();
		}
		else if( mode == eMode.EXTERMINATE )
		{
			gameObject.AddComponent<ExterminateMode>();
		}
		else if( mode == eMode.REINFORCEMENT )
		{
			gameObject.AddComponent<ReinforcementMode>();
		}
		else if( mode == eMode.TUTORIAL )
		{
			gameObject.AddComponent<TutorialMode>();
		}
		
		// The HUD is created every time, without the singleton checks LevelBootup uses.
		GameObject hudPrefab = Resources.Load("Extraction15/UI/HUD15", typeof(GameObject)) as GameObject;
		Instantiate( hudPrefab, Vector3.zero, Quaternion.identity);
		
		// preload everything
		GameObjectUtils.ForceMaterialsToLoad( WorldGrid.Instance().transform ); 
		
		m_isReady = true;
	}
	
	/// <summary>
	/// Creates one soldier per entry in the mission setup, in index order, under a single
	/// instantiated LocalSoldierController. The SoldierCreator is read off the loaded prefab asset
	/// without instantiating it, so CreateSoldier runs on the asset's own component.
	/// </summary>
	void CreateSoldiers(CurrentMissionSetup setup, Vector3 spawnPosition, Quaternion spawnRotation)
	{
		GameObject soldierCreatorPrefab = Resources.Load("Gameplay/SoldierCreator", typeof(GameObject)) as GameObject;
		SoldierCreator soldierCreator = soldierCreatorPrefab.GetComponent<SoldierCreator>();
		
		GameObject localPlayerControllerPrefab = Resources.Load("Extraction15/Management/LocalPlayerController", typeof(GameObject)) as GameObject;		
		GameObject localPlayerControllerGO = Instantiate(localPlayerControllerPrefab) as GameObject;
		LocalSoldierController localPlayerController = localPlayerControllerGO.GetComponent<LocalSoldierController>();
		
		int numSoldiers = setup.GetNumSoldiers();
		for(int i=0; i<numSoldiers; ++i)
		{
			SoldierData data = setup.GetSoldier(i);
			
			GameObject soldier = soldierCreator.CreateSoldier( data, spawnPosition, spawnRotation);			
			// Parenting under the controller object groups the soldiers. Each also gets its
			// SoldierData and is registered with the controller in setup order, so leader index 0
			// is the setup's first soldier.
			soldier.transform.parent = localPlayerControllerGO.transform;
			LocalPlayer playerComponent = soldier.GetComponent<LocalPlayer>();
			playerComponent.SetData(data);
			
			localPlayerController.AddSoldier( soldier.GetComponent<LocalPlayer>());			
		}
		
		// setup the initial leader
		localPlayerController.SetLeader(0);
		
		// create drone
		GameObject dronePrefab = Resources.Load("SpecialWeapons/Drone", typeof(GameObject)) as GameObject;
		// The drone starts 30 units further along x and z and 15 units up from the spawn point;
		// e.g. a spawn at (10,0,5) puts it at (40,15,35).
		Instantiate( dronePrefab, spawnPosition + new Vector3(30.0f, 15.0f, 30.0f), Quaternion.identity);
		
	}
}
