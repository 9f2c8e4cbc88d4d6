/*
 * Boots a gameplay level as a coroutine spread over many frames. It makes sure player info exists,
 * marks the local player ready and waits for every player, then seeds the random generator. It
 * loads the locale scene additively and builds the procedural level through LevelCreator and
 * WorldGrid. After that it spawns the player, cameras and pickups, adds the mode component,
 * creates any missing UI and preloads materials. Other scripts poll Instance().IsReady(), which
 * turns true only after the last step.
 */
using UnityEngine;
using System.Collections;

public class LevelBootup : MonoBehaviour
{
	/// <summary>
	/// Cleared at the start of Start and set only after its final step, so it stays false while any
	/// wait below is pending.
	/// </summary>
	bool m_isReady;
	
	// singleton stuff
	private static LevelBootup	g_instance = null;
	public static LevelBootup Instance() { return g_instance; }
	public bool IsReady() { return m_isReady; }
	
	void Awake()
	{
		// The most recently awakened LevelBootup becomes the instance returned by Instance().
		g_instance = this;
	}
		
	/// <summary>
	/// Runs as a coroutine: each yield return 0 resumes on the next frame, so the waits below poll
	/// once per frame without blocking the game.
	/// </summary>
	IEnumerator Start()
	{
		m_isReady = false;
		
		// With no PlayerInfoManager in the scene, a single local player with actor number 1 is
		// made, so the ready wait and the seed lookup below have a player to work with.
		if(PlayerInfoManager.Instance() == null)
		{
			GameObject playerInfoManagerGO = new GameObject("PlayerInfoManager");
			// AddComponent runs PlayerInfoManager.Awake at once, which sets the singleton that the
			// Add call on m_players relies on a few lines below.
			playerInfoManagerGO.AddComponent<PlayerInfoManager>();
			GameObject localPlayerInfoGO = new GameObject("localPlayer");
			localPlayerInfoGO.transform.parent = playerInfoManagerGO.transform;
			PlayerInfo localPlayerInfo = localPlayerInfoGO.AddComponent<PlayerInfo>();
			localPlayerInfo.m_name = "LocalPlayer";
			localPlayerInfo.m_actorNumber = 1;
			localPlayerInfo.m_isLocal = true;
			
			// get the random seed so we can test spawns
			localPlayerInfo.SetSeed( Random.seed );
			PlayerInfoManager.Instance().m_players.Add(localPlayerInfo);
		}		
		
		GameObject audioManagerPrefab = Resources.Load("Gameplay/AudioManager", typeof(GameObject)) as GameObject;
		Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity);
		
		// Requires a player with m_isLocal set; its index comes from the list that CreatePlayer
		// keeps sorted by actor number.
		PlayerInfoManager.Instance().m_players[ PlayerInfoManager.Instance().GetLocalPlayerIndexInList()].SetIsReady(true);
		
		// wait for all players
		while(!PlayerInfoManager.Instance().AllPlayersReady())
		{
			yield return 0;
		}
		
		// Every client takes its seed from the player with actor number 1, so the procedural level
		// built below draws from that seed. With no such player the seed is left as it was, and
		// with several the last one wins.
		for(int i=0; i<PlayerInfoManager.Instance().m_players.Count; ++i)
		{
			if(PlayerInfoManager.Instance().m_players[i].m_actorNumber == 1)
			{
				Random.seed = PlayerInfoManager.Instance().m_players[i].GetSeed();
			}
		}
		
		if( FindObjectOfType( typeof( AudioListener ) ) == null )
		{
			GameObject audioListener = new GameObject("AudioListener");
			audioListener.AddComponent<AudioListener>();
		}
				
		// The LevelSpec may appear later than this Start runs, so it is looked up again each frame
		// until found.
		LevelSpec levelSpec = FindObjectOfType( typeof(LevelSpec) ) as LevelSpec;
		while( levelSpec == null )
		{
			yield return 0;
			levelSpec = FindObjectOfType( typeof(LevelSpec) ) as LevelSpec;
		}

		float starttime = Time.realtimeSinceStartup;
		Debug.Log("Loading locale " + levelSpec.m_localeName);
		// Additive loading keeps the current scene's objects, this one included, alive alongside
		// the locale scene; yielding the AsyncOperation resumes only when loading finishes.
		AsyncOperation async = Application.LoadLevelAdditiveAsync( levelSpec.m_localeName);
		yield return async;
		Debug.Log("Finished Loading locale in " + (Time.realtimeSinceStartup - starttime) );
		
		starttime = Time.realtimeSinceStartup;
		LevelCreator levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
		while( levelSetup == null)
		{
			yield return 0;
			levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
		}
		
		// CreateProceduralLevel and Finalise run only once the creator reports ready, and they
		// come before CreateSimplePath and SetReady on the grid.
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
		
		// Only the creator's object is destroyed once the grid is ready; the level it built stays
		// in the scene.
		Destroy(levelSetup.gameObject);
		
		WorldGrid worldGrid = WorldGrid.Instance();

		// Uses the first spawn point of the first spawn block, with y set to 0 so the player is
		// placed at height 0.
		PlayerSpawnPoint[] spawnPoints = worldGrid.m_playerSpawnBlocks[0].GetComponentsInChildren<PlayerSpawnPoint>();
		Vector3 spawnPosition = spawnPoints[0].transform.position;
		spawnPosition.y = 0.0f;
		Quaternion spawnRotation = spawnPoints[0].transform.rotation;
		
		GameData.Instance().CreatePlayer("LocalPlayer", 0, spawnPosition, spawnRotation);
		
		// On phones the _iphone variant of each prefab path is loaded, e.g.
		// Gameplay/CameraManager_iphone; otherwise the plain path is used.
		string camManFilename = "Gameplay/CameraManager" + (Device.IsPhone() ? "_iphone" : string.Empty);
		GameObject cameraManagerPrefab = Resources.Load( camManFilename, typeof(GameObject)) as GameObject;
		Instantiate( cameraManagerPrefab, Vector3.zero, Quaternion.identity);
		
		GameObject cameraPrefab = Resources.Load("Gameplay/PlayerCamera", typeof(GameObject)) as GameObject;
		Instantiate( cameraPrefab, Vector3.zero, Quaternion.identity);
		
		GameObject pickupControllerPrefab = Resources.Load("Gameplay/PickupController", typeof(GameObject)) as GameObject;
		Instantiate( pickupControllerPrefab, Vector3.zero, Quaternion.identity);
		
		// wait one frame before creating the mode to let the character get added before the mode adds the 
		// mission selector, etc
		yield return 0;
				
		// TUTORIAL, BOSS and any other mode add no mode component here.
		if( levelSpec.m_ModeType == eMode.RESCUE )
		{
			gameObject.AddComponent<SearchAndRescueMode>();
		}
		else if( levelSpec.m_ModeType == eMode.ESCORT )
		{
			gameObject.AddComponent<EscortMode>();
		}
		else if( levelSpec.m_ModeType == eMode.REPAIR )
		{
			gameObject.AddComponent<SearchAndRepairMode>();
		}
		else if( levelSpec.m_ModeType == eMode.EXTERMINATE )
		{
			gameObject.AddComponent<ExterminateMode>();
		}
		else if( levelSpec.m_ModeType == eMode.REINFORCEMENT )
		{
			gameObject.AddComponent<ReinforcementMode>();
		}
		else if( levelSpec.m_ModeType == eMode.TUTORIAL || levelSpec.m_ModeType == eMode.BOSS )
		{
		}
		
		// create UI
		if(Hud.Instance() == null)
		{
			// Each UI prefab is instantiated only if its singleton is not yet present, so UI
			// already in the scene is reused rather than duplicated.
			string filename = "UI/HUD" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject hudPrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( hudPrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(PauseMenu.Instance() == null)
		{
			string filename = "UI/PauseMenu" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject pausePrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( pausePrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(InGameMapHud.Instance() == null)
		{
			string filename = "UI/InGameMapHUD" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject inGameMapHudPrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( inGameMapHudPrefab, Vector3.zero, Quaternion.identity);
		}
		
		if(CharacterUpgradePanel.Instance() == null)
		{
			string filename = "UI/CharacterUpgradePanel" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject charUpgradePrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( charUpgradePrefab, Vector3.zero, Quaternion.identity);
		}		
		
		// Unlike the panels above, the results screen is found by object name, so an existing
		// object named ResultsScreen prevents a second copy.
		GameObject resultsPrefab = GameObject.Find("ResultsScreen");
		if(resultsPrefab == null)
		{
			string filename = "UI/ResultsScreen" + (Device.IsPhone() ? "_iphone" : string.Empty);
			resultsPrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( resultsPrefab, Vector3.zero, Quaternion.identity);
		}
				
		if(HudHelpPopUp.Instance() == null)
		{
			string filename = "UI/HelpPopUp" + (Device.IsPhone() ? "_iphone" : string.Empty);
			GameObject helpPrefab = Resources.Load( filename, typeof(GameObject)) as GameObject;
			Instantiate( helpPrefab, Vector3.zero, Quaternion.identity);
		}
		
		// preload everything
		GameObjectUtils.ForceMaterialsToLoad( WorldGrid.Instance().transform ); 
		GameObjectUtils.ForceMaterialsToLoad( PlayerController.Instance().transform); 
		GameObjectUtils.ForceMaterialsToLoad( Hud.Instance().transform );
		GameObjectUtils.ForceMaterialsToLoad( CharacterUpgradePanel.Instance().transform );
		
		// Set last, after material preloading, so polling IsReady covers the whole bootup.
		m_isReady = true;
	}
}
