/*
 * Runs a boss-fight level as a state machine advanced from Update. The Start coroutine waits for
 * the player and message singletons, collects the scene objects it needs, hands the player to the
 * LandingOsprey drop-off piece, and hides the ammo pickups and the extraction area. Update then
 * steps through intro text, landing, fighting, the post-kill messages and the credits, and ends
 * either in a scene load or, if the player dies, a mission restart. While fighting, UpdateBoss
 * switches the boss between retreating and attacking and calls UpdateSpawners for reinforcements;
 * UpdateAmmo runs every frame in every state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossMode : MonoBehaviour
{
	// Use this for initialization
	
	void Awake() 
	{
	}


	
	/// <summary>
	/// Scene objects whose positions Start copies into m_bossSafePoints; the boss retreats to one
	/// of these.
	/// </summary>
	public GameObject[] m_bossSafePointGO;
	private Vector3[]   m_bossSafePoints;

	public GameObject m_spawnTarget;
	
	
	private AmmoPickup[] m_ammoPickups;
	private OspreyDropOff m_dropOffSetPiece;
	private ExtractionArea m_extractionArea;
	private GameState m_gameState;
	private LocalPlayer m_player;
	private Health m_playerHealth;
	private PlayerGunManager m_gunManager;
	private CreditsManager m_credits;
	
	private SoldierEnemy m_boss;
	private Health m_bossHealth;
	private CanBeShotByPlayer m_bossCanBeShot;
	/// <summary>
	/// Base value that UpdateBoss multiplies each frame, so the scaling is applied to the original
	/// value and does not compound.
	/// </summary>
	private float m_bossStartDamageScale;
	
	private EnemySpawner[] m_spawners;
	/// <summary>
	/// One point per spawner, 3 units along its GetDirection, used as the first waypoint of each
	/// spawned enemy's path.
	/// </summary>
	private Vector3[] m_spawnerWayPoints;
	private SlidingDoor m_officeDoor;

	
	
	enum eBossState
	{
		ATTACKING,
		RETREATING,
	};
	
	enum eModeState
	{
		INTRO,
		SHOWING_INTRO_TEXT,
		LANDING,
		FIGHTING,		
		WAIT_FOR_MISSION_SUCCESSFULL,
		FINISH_THIS_OFF,
		MISSION_SUCCESSFULL,
		PLAYER_DEAD,
	};
		
	private List<GameObject> m_spawnedEnemies = new List<GameObject>(32);
	
	/// <summary>
	/// With RETREATING and 5 seconds, the boss retreats for the first 5 seconds of fighting before
	/// its first attack.
	/// </summary>
	private float m_bossStateTime = 5.0f;
	private eBossState m_bossState = eBossState.RETREATING;
	
	private List<Vector3> m_spawnPath = new List<Vector3>(2);
	
	private eModeState m_state;
	/// <summary>
	/// Large so nothing spawns before LANDING sets it to 5.
	/// </summary>
	private float m_spawnEnemyTimer = 100000.0f;
	private float m_timeFighting;
	/// <summary>
	/// Round-robin index for the second enemy of each wave; it can reach m_spawners.Length and is
	/// wrapped at the next wave.
	/// </summary>
	private int m_nextSpawnerIndex;
	private float m_stateTime;
	
	IEnumerator Start () 
	{	
		if ( GameData.Instance() == null )
		{
			GameObject gameDataPrefab = Resources.Load ( "GameData", typeof(GameObject) ) as GameObject;
			GameObject.Instantiate( gameDataPrefab );
		}
		
		// Polls once per frame, because everything below reads these singletons.
		while (LocalPlayer.Instance () == null || MessageManager2d.Instance() == null)
			yield return 0;		

		m_player = LocalPlayer.Instance();		
		m_gunManager = m_player.gameObject.GetComponent<PlayerGunManager>();
		m_playerHealth = m_player.gameObject.GetComponent<Health>();
				
		Hints hints = m_player.gameObject.GetComponent<Hints>();
		hints.enabled = false;
		
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		GameObject osprey = GameObject.Instantiate(landingOspreyPrefab, m_player.transform.position, m_player.transform.rotation) as GameObject;
		m_dropOffSetPiece = osprey.GetComponentInChildren ( typeof ( OspreyDropOff ) ) as OspreyDropOff;
		// LANDING waits for this drop-off piece to report HasLanded before the fight starts.
		m_dropOffSetPiece.AddObjectToDropOff(m_player.gameObject);

		m_gameState = this.gameObject.AddComponent<GameState>();
		
		m_extractionArea = WorldGrid.Instance().GetComponentInChildren(typeof(ExtractionArea) ) as ExtractionArea;
		// Set before deactivating, so the setting is already in place if the area is reactivated.
		m_extractionArea.m_takeCiviliansToSafePoint = true;
		m_extractionArea.gameObject.SetActiveRecursively(false);
				
		InGameMapCamera.Instance().SetMapAllViewable(true);
		EnemyUpdateController.Instance().DisableRespawning();
	
		m_spawners = WorldGrid.Instance().GetComponentsInChildren<EnemySpawner>();
		m_spawnerWayPoints = new Vector3[m_spawners.Length];
		for(int i = 0; i < m_spawners.Length; i++)
		{
			EnemySpawner spawner = m_spawners[i];
			m_spawnerWayPoints[i] = spawner.transform.position + spawner.GetDirection() * 3.0f;
		}
	
		m_boss = GameObject.FindObjectOfType(typeof(SoldierEnemy)) as SoldierEnemy;
		m_bossHealth = m_boss.gameObject.GetComponent<Health>();
		m_bossCanBeShot = m_boss.gameObject.GetComponent<CanBeShotByPlayer>();
		
		m_bossStartDamageScale = m_bossCanBeShot.m_damageScale;
		
		DeathBehaviour bossDeath = m_boss.gameObject.GetComponentInChildren ( typeof ( DeathBehaviour ) ) as DeathBehaviour;
		bossDeath.m_disableWhenKilled = false;
		
		m_bossSafePoints = new Vector3[m_bossSafePointGO.Length];
		for(int i = 0; i < m_bossSafePointGO.Length; i++)
			m_bossSafePoints[i] = m_bossSafePointGO[i].transform.position;
		
		
		// Only pickups under this object are managed; all start hidden and UpdateAmmo shows them
		// one at a time.
		m_ammoPickups = this.gameObject.GetComponentsInChildren<AmmoPickup>();
		
		//Turn off all ammo pickups
		foreach(AmmoPickup pickup in m_ammoPickups)
			pickup.gameObject.SetActiveRecursively(false);
		
		
		m_officeDoor = WorldGrid.Instance().GetComponentInChildren(typeof(SlidingDoor)) as SlidingDoor;
		m_officeDoor.enabled = false;

		m_credits =  GameObject.FindObjectOfType(typeof(CreditsManager)) as CreditsManager;

		m_state = eModeState.INTRO;
		
		// After 4 seconds the coroutine shows the intro popup and moves the state on to
		// SHOWING_INTRO_TEXT.
		StartCoroutine ( ShowIntroMessage() );
	}
	
	IEnumerator ShowIntroMessage()
	{
		yield return new WaitForSeconds ( 4 );
		
		HudHelpPopUp.Instance().ShowMessage("Change of plan, we've located Subject 88. Take him out!", true);
		
		m_state = eModeState.SHOWING_INTRO_TEXT;
	}
	
			
	// Update is called once per frame
	void Update () 
	{	
		// Checked before the state dispatch and only once, because of the PLAYER_DEAD guard;
		// PLAYER_DEAD restarts the mission 3 seconds later.
		if ( (m_playerHealth != null) && m_playerHealth.IsDead() && m_state != eModeState.PLAYER_DEAD )
		{
			MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3);
			m_stateTime = Time.time;
			m_state = eModeState.PLAYER_DEAD;
		}
		
		if ( m_state == eModeState.INTRO )
		{
			if ( m_boss != null )
				m_boss.ForcePatrole();
		}
		else if ( m_state == eModeState.SHOWING_INTRO_TEXT )
		{
			// Stays in this state until the popup is dismissed; the boss keeps patrolling
			// meanwhile.
			if ( HudHelpPopUp.Instance().IsShowing() )
			{
			}
			else
			{
				m_state = eModeState.LANDING;
			}
			m_boss.ForcePatrole();
		}
		else if ( m_state == eModeState.LANDING )
		{
			m_boss.ForcePatrole();
			
			// The HasStarted guard keeps SetStarted to a single call; the 5-second timer delays
			// the first wave.
			if ( m_gameState.HasStarted() == false && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded() )
			{
				m_gameState.SetStarted();
				m_state = eModeState.FIGHTING;
				m_spawnEnemyTimer = 5.0f;
			}
		}
		else if ( m_state == eModeState.FIGHTING )
		{
			// Needs both the dead flag and the boss object being inactive before the fight counts
			// as won.
			if ( m_bossHealth.IsDead() && m_boss.gameObject.active == false )
			{
				MusicManager.Instance().OnExtractionCalled();
				
				m_state = eModeState.WAIT_FOR_MISSION_SUCCESSFULL;
				m_stateTime = Time.time;
			}
			else
			{
				UpdateBoss();
			}
		}
		else if ( m_state == eModeState.WAIT_FOR_MISSION_SUCCESSFULL )
		{
			// Gives a 3-second pause after the kill before the success message and the office door
			// view.
			if ( Time.time - m_stateTime > 3.0f )
			{
				HudHelpPopUp.Instance().ShowMessage("Well done! Subject 88 has been neutralized!", true);
				
				m_officeDoor.enabled = true;
				ViewObjectCamera.Instance().ViewObject( m_officeDoor.gameObject );
				
				m_state = eModeState.FINISH_THIS_OFF;
			
				Achievements.UnlockAchievement ( Achievements.eAcheivement.HERO, false );
			}
		}
		else if ( m_state == eModeState.FINISH_THIS_OFF )
		{
			// Waits for the credits manager to finish before the final message.
			if ( m_credits.IsFinished() )
			{
				HudHelpPopUp.Instance().ShowMessage("Congratulations, you've done it! Let's carry on and clean this mess up.", true);
				m_stateTime = Time.time;
				
				m_state = eModeState.MISSION_SUCCESSFULL;
			}
		}
		else if ( m_state == eModeState.MISSION_SUCCESSFULL )
		{
			// Rewards and the scene load wait until the final popup has closed.
			if ( HudHelpPopUp.Instance().IsShowing() == false )
			{
				GameData.GetMissionData().OnBossMissionSuccessfull();
				GameData.GetPlayerData().AddEarntMoney(20000);
				LoadScene.Instance().LoadLevel("StoryScreens");
			}
		}
		else if ( m_state == eModeState.PLAYER_DEAD )
		{
			if ( Time.time - m_stateTime > 3.0f )
				GameData.GetMissionData().RestartMission();
		}
			
		
		UpdateAmmo();
	}
	
	private void UpdateAmmo()
	{
		// Acts only while the player has no ammo. If any pickup is already active it does nothing.
		// Otherwise it shows the first pickup whose position lies outside the main camera's 0..1
		// viewport range, so the pickup does not appear in view. If every pickup is on screen,
		// nothing is shown and the check repeats next frame.
		if ( m_gunManager != null && !m_gunManager.HasAmmo() )
		{
			Debug.Log("Has no ammo");
			
			for(int i = 0; i < m_ammoPickups.Length; i++)
				if ( m_ammoPickups[i].gameObject.active )
					return;
			
			Debug.Log("ammo isn't available");
			
			for(int i = 0; i < m_ammoPickups.Length; i++)
			{
				Vector3 viewportPoint = Camera.main.WorldToViewportPoint ( m_ammoPickups[i].transform.position );
				if ( ( viewportPoint.x < 0 ) || ( viewportPoint.x > 1 ) || ( viewportPoint.y < 0 ) || ( viewportPoint.y > 1 ) )
				{
					m_ammoPickups[i].gameObject.SetActiveRecursively(true);
					return;
				}
			}
				
			Debug.Log("ammo isn't available");
		}
	}
	
	private void UpdateBoss()
	{
		m_timeFighting += Time.deltaTime;
		// Damage multiplier rises linearly from 0.5 to 2 over 120 seconds of fighting. For
		// example, at 60 s the factor is Lerp(0.5, 2, 0.5) = 1.25, and after 120 s it stays at 2.
		float damageSlope = Mathf.Lerp ( 0.5f, 2, Mathf.Min ( 1, m_timeFighting / 120 ) );
		m_bossCanBeShot.m_damageScale = m_bossStartDamageScale * damageSlope;
		
		// Cycles the boss through 10 seconds of retreating and 5 seconds of attacking.
		m_bossStateTime -= Time.deltaTime;
		if ( m_bossStateTime < 0 )
		{
			if ( m_bossState == eBossState.ATTACKING )
			{
				m_bossState = eBossState.RETREATING;
				m_bossStateTime = 10;
			}
			else
			{
				m_bossState = eBossState.ATTACKING;
				m_bossStateTime = 5;
			}
		}
		
		if ( m_bossState == eBossState.RETREATING )
		{
			Vector3 playerPosition = m_player.transform.position;
			// Picks the safe point with the largest squared distance from the player; on ties the
			// earlier index wins.
			float safestPointDistance = 0;
			int safestPoint = -1;
			for(int i = 0; i < m_bossSafePoints.Length; i++)
			{
				float distance = ( playerPosition - m_bossSafePoints[i] ).sqrMagnitude;
				if ( distance > safestPointDistance )
				{
					safestPointDistance = distance;
					safestPoint = i;
				}
			}
			
			m_boss.GetToPoint ( m_bossSafePoints[safestPoint] );
		}
		else
		{
			// The boss is only pointed at the player when it is not already attacking.
			if ( m_boss.IsAttacking() == false )
			m_boss.LookForEnemy ( m_player.transform.position );
		}
		
		UpdateSpawners();
	}

	private void UpdateSpawners()
	{
		// Walks backwards so that RemoveAt does not skip entries; destroyed or inactive enemies no
		// longer count toward the target.
		for(int i = m_spawnedEnemies.Count - 1; i >= 0; i--)
		{
			if ( (m_spawnedEnemies[i] == null) || (m_spawnedEnemies[i].active == false ) )
				m_spawnedEnemies.RemoveAt(i);
		}
		
		
		// Lerp clamps its last argument to 0..1, so full health gives 2 enemies and zero health
		// gives 10. At 0.5 health the result is 6, and the int cast truncates fractions.
		int targetNumEnemies = (int)Mathf.Lerp ( 10, 2, m_bossHealth.GetHealth() );
		
		m_spawnEnemyTimer -= Time.deltaTime;
		
		// Each wave spawns two enemies and resets the timer to 2 seconds. Below the target, a wave
		// comes when the timer runs out. Otherwise a wave is forced once the timer falls below
		// -10, which is 12 seconds after the previous wave.
		if ( ( m_spawnedEnemies.Count < targetNumEnemies && m_spawnEnemyTimer < 0 ) || m_spawnEnemyTimer < -10 )
		{
			
			Vector3 playerPosition = m_player.transform.position;
			// Only spawners within squared distance 10000 of the player can be chosen as closest.
			float closestSpawnerDistance = 10000;
			EnemySpawner closestSpawner = null;
			int spawnPoint = -1;
			for(int i = 0; i < m_spawners.Length; i++)
			{
				float distance = ( playerPosition - m_spawners[i].transform.position ).sqrMagnitude;
				if ( distance < closestSpawnerDistance )
				{
					closestSpawner = m_spawners[i];
					spawnPoint = i;
					closestSpawnerDistance = distance;
				}
			}
			
			// Path for each enemy: the spawner's waypoint, then m_spawnTarget, then the player's
			// current position.
			m_spawnPath.Clear();
			m_spawnPath.Add ( m_spawnerWayPoints[spawnPoint] );
			m_spawnPath.Add ( m_spawnTarget.transform.position );
			m_spawnPath.Add ( playerPosition );
			
			m_spawnedEnemies.Add ( closestSpawner.Spawn ( m_spawnPath ) );
			
			// Skips the closest spawner, so the two enemies come from different spawners when
			// there is more than one. For example, with 4 spawners, a closest spawner of 2 and an
			// index of 2, the second enemy comes from spawner 3 and the index becomes 4, which
			// wraps to 0 next wave.
			if ( m_nextSpawnerIndex == spawnPoint ) m_nextSpawnerIndex++;
			if ( m_nextSpawnerIndex >= m_spawners.Length ) m_nextSpawnerIndex = 0;
			
			m_spawnPath.Clear();
			m_spawnPath.Add ( m_spawnerWayPoints[m_nextSpawnerIndex] );
			m_spawnPath.Add ( m_spawnTarget.transform.position );
			m_spawnPath.Add ( playerPosition );
			
			m_spawnedEnemies.Add ( m_spawners[m_nextSpawnerIndex].Spawn ( m_spawnPath) );
			m_nextSpawnerIndex++;
			
			m_spawnEnemyTimer = 2;
		}
	}
}
