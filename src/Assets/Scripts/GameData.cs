/*
 * Keeps one persistent object whose child components hold the game's profile data, caching each in
 * a static field during Awake so the static getters can return it; each getter returns null until
 * then, or if no such component was found. Mission start, finish and restart are broadcast to the
 * children. The local player is spawned from a prefab and, on level-up, rebuilt with its guns
 * reattached over later frames.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

using Ionic.Zlib;

using UnityEngine;
using System.Collections;

public class GameData : MonoBehaviour
{
	public bool m_marketingBuild = false;
	
	static PlayerData g_playerData = null;
	static StatsData g_statsData = null;
	static EquipmentData g_equipmentData = null;
	static Inventory g_inventory = null;
	static MissionData g_missionData = null;
	static CharacterData g_characterData = null;
	static ResearchTreeContainer g_researchTreeContainer = null;
	
	
	static public GameData Instance()
	{
		return g_instance;
	}
	static public PlayerData GetPlayerData()
	{
		return g_playerData;
	}
	static public StatsData GetStatsData()
	{
		return g_statsData;
	}
	static public EquipmentData GetEquipmentData()
	{
		return g_equipmentData;
	}
	static public Inventory GetInventory()
	{
		return g_inventory;
	}
	static public MissionData GetMissionData()
	{
		return g_missionData;
	}
	static public CharacterData GetCharacterData()
	{
		return g_characterData;
	}
	static public ResearchTreeContainer GetResearchTreeContainer()
	{
		return g_researchTreeContainer;
	}
	
	/// <summary>
	/// Reads the instance field, so it requires Awake to have run on a GameData in the scene.
	/// </summary>
	static public bool IsMarketingBuild()
	{
		return g_instance.m_marketingBuild;
	}
	
	
	void Awake()
	{		
		g_instance = this;

		// Keeps this object and its children across scene loads, so the cached static references
		// stay valid between levels.
		DontDestroyOnLoad( gameObject );
		
		g_playerData = gameObject.GetComponentInChildren< PlayerData >();
		g_statsData = gameObject.GetComponentInChildren< StatsData >();
		g_equipmentData = gameObject.GetComponentInChildren< EquipmentData >();
		g_inventory = gameObject.GetComponentInChildren< Inventory >();
		g_missionData = gameObject.GetComponentInChildren< MissionData >();
		g_characterData = gameObject.GetComponentInChildren< CharacterData >();
		g_researchTreeContainer = gameObject.GetComponentInChildren< ResearchTreeContainer >();
	}
	
	
	
	public void MissionFinished( MissionResults results )
	{		
		GameObjectUtils.SendMessageToChildren( transform, "OnMissionFinished", results, false );		
	}	
	
	public void MissionStarted()
	{
		GameObjectUtils.SendMessageToChildren( transform, "OnMissionStarted", false );		
		FlurryBinding.logEvent("MissionFinished", true);
	}
	
	public void MissionRestarted()
	{
		GameObjectUtils.SendMessageToChildren( transform, "OnMissionRestarted", false );		
	}

	public void CreatePlayer( string playerName, int playerIndex, Vector3 spawnPosition, Quaternion spawnRotation )
	{		
		// This local hides the component's own gameObject property for the rest of the method, so
		// the lines below work on the new controller object, not on GameData.
		GameObject gameObject = new GameObject( "Player Controller" );
		
		GameObject playerPrefab = Resources.Load( "Gameplay/LocalPlayer", typeof(GameObject) ) as GameObject;		
	    GameObject playerGameObject = Instantiate( playerPrefab, spawnPosition, spawnRotation) as GameObject;	
		// The index becomes part of the name, so index 0 gives "LocalPlayer0".
		playerGameObject.name = "LocalPlayer" + playerIndex;
		playerGameObject.transform.parent = gameObject.transform;
		
		GetCharacterData().SetupLocalPlayer( playerGameObject );
		GetInventory().SetupLocalPlayer( playerGameObject );
		
	    // PlayerController is added only after character and inventory setup have run on the
	    // player.
	    gameObject.AddComponent< PlayerController >();
	}
	
	public void LevelUpPlayer()
	{		
		GameObject oldPlayer = LocalPlayer.Instance().gameObject;
						
		LocalAutomaticGun [] guns = oldPlayer.GetComponentsInChildren< LocalAutomaticGun >();
		LocalGrenadeLauncher grenadeLauncher = oldPlayer.GetComponentInChildren< LocalGrenadeLauncher >();
		
		// Guns and the grenade launcher are detached before SetupLocalPlayer so they aren't left
		// in the old player's hierarchy while it changes; a LocalGrenadeLauncher must exist under
		// the player.
		foreach( LocalAutomaticGun gun in guns )
		{
			gun.transform.parent = null;
		}		
		grenadeLauncher.transform.parent = null;

		GameObject newPlayer = GetCharacterData().SetupLocalPlayer( oldPlayer );
				
		StartCoroutine( ParentGunsToCharacter( oldPlayer, newPlayer, guns, grenadeLauncher ) );		
	}
	
	IEnumerator ParentGunsToCharacter( GameObject playerGO, GameObject characterGO, LocalAutomaticGun [] guns, LocalGrenadeLauncher grenadeLauncher )
	{
		int hacks = 0;
		// Runs three passes, each two frames apart, so the guns end up on whatever GunBone is
		// found on the last pass; the bone is looked up again each time and must be found, since
		// its name is logged.
		while( hacks < 3 )
		{
			Transform gunBoneTransform = GameObjectUtils.FindActiveChildTransform( characterGO.transform, "GunBone" );
			foreach( LocalAutomaticGun gun in guns )
			{
				Debug.Log( "Parenting " + gun.name + " under " + gunBoneTransform.name + " found under " + characterGO.name );
				gun.transform.parent = gunBoneTransform;
				gun.transform.localPosition = Vector3.zero;
				gun.transform.localRotation = Quaternion.identity;
			}	
			// The grenade launcher goes under the player object, not under the gun bone.
			grenadeLauncher.transform.parent = playerGO.transform;
			hacks++;
			yield return 0;				
			yield return 0;				
		}
	}
	
	static GameData g_instance = null;
}
