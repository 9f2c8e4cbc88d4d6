/*
 * Runs the escort game mode. Once the world grid and local player exist, it spawns a landing
 * Osprey carrying the civilians, builds a waypoint path through the level's door joins to the
 * extraction safe point, and links the civilians so the first living active one leads and each
 * later one follows the one before it. Each frame after the drop-off lands, Update counts dead and
 * inactive civilians and rebuilds the chain when that count changes. It also picks a shared
 * movement state from where the player is relative to the leader and whether anyone is fighting,
 * then ends the mission with a delayed results screen. Update does nothing until Start has set
 * m_isReady.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EscortMode : MonoBehaviour 
{
	/// <summary>
	/// Overwritten in Start from the level spec and clamped to at least 1, so the inspector value
	/// only matters before Start runs.
	/// </summary>
	public int m_numCivilians = 2;

	private GameObject m_Osprey;
	
	private OspreyDropOff m_dropOffSetPiece;
	private GameState m_gameState;
	
	private Escortee m_leaderCivilian;
	/// <summary>
	/// m_civilians and m_civilianHealth are parallel: index i in both refers to the same spawned
	/// civilian, and index 0 is the first leader.
	/// </summary>
	private List<Escortee> m_civilians = new List<Escortee>(6);
	private List<Health> m_civilianHealth = new List<Health>(6);
	/// <summary>
	/// Starts at 0 and is compared with each frame's count so that SetFollowingChain runs only when
	/// the number of inactive civilians changes.
	/// </summary>
	private int m_numInactiveCivilians;
	private int m_numSavedCivilians;
	private int m_numDeadCivilians;
	
	/// <summary>
	/// Two points per block join, 2 units on each side of the door along its exit direction,
	/// followed by the extraction safe point as the final entry.
	/// </summary>
	private List<Vector3> m_path;
	/// <summary>
	/// Index into m_path used only for the player-versus-leader distance test, and it is never
	/// advanced past the second-to-last entry.
	/// </summary>
	private int m_currentNode;
	private Health m_playerHealth;
	/// <summary>
	/// Counts down once m_finished is set, and the results screen loads on the frame it crosses
	/// zero.
	/// </summary>
	private float m_resultsTimer;
	private bool m_finished;
	
	private bool m_isReady;
	
	// Use this for initialization
	
	void Awake()
	{
		// Added in Awake so the GameState exists before any Update call checks HasStarted.
		m_gameState = this.gameObject.AddComponent<GameState>();
	}

	/// <summary>
	/// Coroutine that yields one frame at a time until the grid is ready and the player exists,
	/// because spawning and path building both depend on them.
	/// </summary>
	IEnumerator Start () 
	{
		while ( WorldGrid.Instance() == null || WorldGrid.Instance().IsReady() == false )
			yield return 0;
			
		while ( LocalPlayer.Instance() == null )
			yield return 0;
		
		
		LocalPlayer player = LocalPlayer.Instance();
		m_playerHealth = player.gameObject.GetComponent<Health>();
		
		GameObject landingOspreyPrefab = Resources.Load("IntroOutro/LandingOsprey", typeof(GameObject)) as GameObject;
		m_Osprey = GameObject.Instantiate(landingOspreyPrefab, player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece = m_Osprey.GetComponentInChildren ( typeof ( OspreyDropOff ) ) as OspreyDropOff;
		if ( BuildSettings.UseLocalisedStrings() )
		{
			// The second argument is true while this mode has been played fewer than 2 times.
			m_dropOffSetPiece.SetIntroMessage ( Localization.instance.Get ( "TEXT_Intro_Escort" ), PlayerData15.Instance().GetNumPlays ( eMode.ESCORT ) < 2 );
		}
		else
		{
			m_dropOffSetPiece.SetIntroMessage ( "Escort the Soldiers to the bunker", PlayerData15.Instance().GetNumPlays ( eMode.ESCORT ) < 2 );
		}
		
		WorldGrid worldGrid = FindObjectOfType ( typeof ( WorldGrid ) ) as WorldGrid;
		m_path = new List<Vector3>(64);
		foreach(BlockJoin block in worldGrid.m_blockJoins)
		{
			Vector3 doorPosition = block.m_blockA.GetWorldSpaceExitPosition(block.m_exitIndexA);
			Vector3 doorDirection = block.m_blockA.GetExitDirectionVector(block.m_exitIndexA);
			
			// Example: a door at (10,0,0) facing (1,0,0) adds (12,0,0) and then (8,0,0).
			m_path.Add ( doorPosition + doorDirection * 2 );
			m_path.Add ( doorPosition - doorDirection * 2 );
		}
		
		// Only the first escort end block is used for the final waypoint.
		ExtractionArea extractionArea = worldGrid.m_escortEndBlocks[0].GetComponentInChildren ( typeof ( ExtractionArea ) ) as ExtractionArea;
		m_path.Add ( extractionArea.m_safePoint.position );
		
		
		LevelSpec levelSpec = CurrentMissionSetup.Instance().GetLevelSpec();
		m_numCivilians =  Mathf.Max ( levelSpec.m_numEscortees, 1 );
			

		// The array is sized after the clamp, so a level spec with 0 escortees still spawns one
		// civilian.
		GameObject[] escortPrefabs = new GameObject[m_numCivilians];
		
		if ( (levelSpec.m_specificCivilians != null) && levelSpec.m_specificCivilians.Count > 0 )
		{
			m_numCivilians = Mathf.Max ( levelSpec.m_numEscortees, 1 );

			for(int i = 0; i < m_numCivilians; i++)
			{
				if ( i < levelSpec.m_specificCivilians.Count )
				{
					escortPrefabs[i] = levelSpec.m_specificCivilians[i];
				}
				else
				{
					// Slots beyond the specific list reuse its first prefab, so with 3 escortees
					// and prefabs [A,B] the result is [A,B,A].
					escortPrefabs[i] = levelSpec.m_specificCivilians[0];
				}
			}			
		}
		else
		{
			GameObject escorteePrefab = Resources.Load("Characters/Escortee", typeof(GameObject)) as GameObject;
	
			for(int i = 0; i < m_numCivilians; i++)
			{
				escortPrefabs[i] = escorteePrefab;
			}
		}
		
		
		
		// The leader spawns at the player's position, and it is also the only one whose component
		// is stored in m_leaderCivilian.
		GameObject leaderCivilian = GameObject.Instantiate(escortPrefabs[0], player.transform.position, player.transform.rotation) as GameObject;
		m_dropOffSetPiece.AddObjectToDropOff(leaderCivilian.gameObject);
		
		m_leaderCivilian = leaderCivilian.GetComponent<Escortee>();
		Health leaderHealth = leaderCivilian.GetComponent<Health>();
		
		m_civilians.Add(m_leaderCivilian);
		m_civilianHealth.Add ( leaderHealth );
		
		Vector3 firstWayPointDirection = (m_path[0] - player.transform.position).normalized;
		for(int i = 1; i < m_numCivilians; i++)
		{
			// Later civilians line up behind the player, opposite the direction to the first
			// waypoint; civilian 1 is 2 units back and civilian 2 is 3 units back.
			GameObject civilianGO = GameObject.Instantiate(escortPrefabs[i], player.transform.position - firstWayPointDirection * ( i + 1 ), player.transform.rotation) as GameObject;
			civilianGO.name += i;
			m_dropOffSetPiece.AddObjectToDropOff(civilianGO);
			
			Escortee civilianComponent = civilianGO.GetComponent<Escortee>();
			
			m_civilians.Add(civilianComponent);
			m_civilianHealth.Add( civilianGO.GetComponent<Health>() );
		}
		
		SetFollowingChain();

		InGameMapCamera.Instance().SetMapAllViewable(true);
		EnemyUpdateController.Instance().DisableRespawning();
		
		m_isReady = true;
		//Wait until you move!
		while ( m_playerHealth.rigidbody.velocity.sqrMagnitude < 0.2f )
			yield return 0;
		
		// The leader only starts walking the path once the player's squared speed reaches 0.2.
		m_leaderCivilian.Lead(m_path);
		
		ObjectiveWidget.Instance().SetIcon( eMode.ESCORT );
	}
	
	/// <summary>
	/// Picks the first civilian that is active and not dead as leader and returns without change if
	/// there is none. A new leader takes over the old leader's remaining waypoints, or walks to the
	/// old leader's position if it had no target. Each later active living civilian then follows
	/// the previous one in the chain.
	/// </summary>
	private void SetFollowingChain()
	{
		//Find first active civilian as leader
		int leaderIndex;
		for(leaderIndex = 0; leaderIndex < m_civilians.Count; leaderIndex++)
			if ( m_civilians[leaderIndex].gameObject.active && !m_civilianHealth[leaderIndex].IsDead() )
				break;
		
		if ( leaderIndex == m_civilians.Count )
			return;
		
		if ( m_civilians[leaderIndex] != m_leaderCivilian )
		{
			Escortee newLeader = m_civilians[leaderIndex];
			CharacterSteering currentLeaderSteering = m_leaderCivilian.GetComponent<CharacterSteering>();
			if ( currentLeaderSteering.HasTarget() )
			{
				newLeader.Lead ( currentLeaderSteering.GetWayPointList() );
			}
			else
			{
				newLeader.Lead ( currentLeaderSteering.transform.position );
			}
			m_leaderCivilian = newLeader;
		}
		
		Escortee leaderEscortee = m_civilians[leaderIndex];
		for(int i = leaderIndex + 1; i < m_civilians.Count; i++)
		{
			if ( m_civilians[i].gameObject.active && !m_civilianHealth[i].IsDead() )
			{			
				m_civilians[i].Follow ( leaderEscortee.transform );
				leaderEscortee = m_civilians[i];
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Nothing runs until Start has finished spawning and the Osprey reports it has landed.
		if ( m_gameState.HasStarted() == false )
		{
			if ( m_isReady && m_dropOffSetPiece != null && m_dropOffSetPiece.HasLanded() )
				m_gameState.SetStarted();
			else
				return;
		}
	
		
		if ( m_finished )
		{
			// Fires on exactly one frame, when the timer goes from positive to zero or below; for
			// example, 0.01 remaining with a delta of 0.016.
			if ( m_resultsTimer > 0 && m_resultsTimer - Time.deltaTime <= 0 )
			{
				StatsData.Instance().OnSoldiersEscorted ( m_numSavedCivilians );
				
				CurrentMissionResults results = CurrentMissionResults.Instance();
				RescueResults rescueResults = new RescueResults ( m_numSavedCivilians, m_numCivilians);
				results.MissionFinished( rescueResults, true);
			
			
				FlowController.Instance().LoadResultsScreen();
			}
			
			m_resultsTimer -= Time.deltaTime;
			return;
		}
		// Shows civilians not yet dead over the total, so 1 dead out of 3 shows "2/3".
		ObjectiveWidget.Instance().SetPrimaryText ( ( m_numCivilians - m_numDeadCivilians ) + "/" + m_numCivilians );
		
		LocalPlayer player = LocalPlayer.Instance();
		m_playerHealth = player.gameObject.GetComponent<Health>();		
		
		// Player death sets a 3 second timer, but the rest of this frame still runs.
		if ( LocalSoldierController.Instance().AreAllDeadAndNotRevivable() )
		{
			if ( BuildSettings.UseLocalisedStrings() )
			{
				MessageManager2d.Instance().AddPrimaryMessage ( Localization.instance.Get ( "TEXT_Hud_Msg_You_Are_Dead" ), 3 );
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("YOU ARE DEAD!", 3);
			}
			
			m_finished = true;
			m_resultsTimer = 3;
		}
		
		if ( m_dropOffSetPiece.gameObject.active == false || m_dropOffSetPiece.HasLanded() )
		{
			
			// Recounted from zero each frame; a civilian counts as saved when its object is
			// inactive and it is not dead.
			m_numSavedCivilians = 0;
			
			int currentNumInActive = 0;
			int currentNumDead = 0;
			
			foreach(Health health in m_civilianHealth)
			{
				if ( health.IsDead() )
				{
					currentNumDead++;
					currentNumInActive++;
				}
				else if ( health.gameObject.active == false )
				{
					currentNumInActive++;
				}
				
				if ( health.gameObject.active == false && health.IsDead() == false )
				{
					m_numSavedCivilians++;
				}
			}
			
			// The kill message is shown only when the dead count changes, with a separate message
			// once every civilian is dead.
			if ( currentNumDead != m_numDeadCivilians )
			{
				if ( m_numCivilians == currentNumDead )
				{
					if ( BuildSettings.UseLocalisedStrings() )
					{
						MessageManager2d.Instance().AddPrimaryMessage ( Localization.instance.Get ( "TEXT_Hud_Msg_All_Clients_Killed" ), 3 );
					}
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("THE CLIENTS HAVE ALL BEEN KILLED!", 3);
					}					
				}
				else
				{
					if ( BuildSettings.UseLocalisedStrings() )
					{
						MessageManager2d.Instance().AddPrimaryMessage ( Localization.instance.Get ( "TEXT_Hud_Msg_A_Client_Killed" ), 3 );
					}
					else
					{
						MessageManager2d.Instance().AddPrimaryMessage("A CLIENT HAS BEEN KILLED!", 3);
					}
				}
				m_numDeadCivilians = currentNumDead;
			}
			
			// Deaths also raise the inactive count, so the chain is rebuilt whenever a civilian
			// dies or becomes inactive.
			if ( m_numInactiveCivilians != currentNumInActive )
			{
				SetFollowingChain ();
				m_numInactiveCivilians = currentNumInActive;
			}
			
			// The mission finishes when every civilian is dead or inactive, with a 5 second delay
			// if at least one was saved and 3 seconds otherwise.
			if ( m_numInactiveCivilians == m_numCivilians )
			{
				m_finished = true;
				m_gameState.SetFinished();
				
				if(m_numSavedCivilians == m_numCivilians)
				{
					m_resultsTimer = 5;
				}
				else if(m_numSavedCivilians > 0)
				{
					m_resultsTimer = 5;
				}
				else
				{
					m_resultsTimer = 3;
				}
			}
			else
			{
				float playerDistanceFromEscortee; 
				if ( m_currentNode < m_path.Count - 1 )
				{
					
					
					float escortDist = (m_leaderCivilian.transform.position - m_path[m_currentNode]).magnitude;
					float playerDist = (m_playerHealth.transform.position - m_path[m_currentNode]).magnitude;
					
					// Positive when the player is nearer the current node than the leader: a
					// leader 8 away and a player 5 away give 3.
					playerDistanceFromEscortee = escortDist - playerDist;
					
					
					if ( escortDist < 6 || playerDist < 6 )
						m_currentNode ++;
				}
				else
				{
					// Past the last checked node, the fixed value 10 always selects MOVING_ON,
					// because the fighting branch needs a value below 3.
					playerDistanceFromEscortee = 10;
				}
				
				
				bool fighiting = false;

				foreach( Escortee civilian in m_civilians )
				{
					if ( civilian.GetTarget() != null )
						fighiting = true;
				}
				
				Escortee.eState escortState;
				// The player falling more than 1 unit behind stops the group: for example, -4 with
				// no fighting gives IDLE. A value of 2 while fighting gives FIGHTING_WALKING.
				if ( playerDistanceFromEscortee > -1 )
				{
					if ( fighiting && playerDistanceFromEscortee < 3 )
						escortState = Escortee.eState.FIGHTING_WALKING;
					else
						escortState = Escortee.eState.MOVING_ON;
				}
				else
				{
					if ( fighiting )
						escortState = Escortee.eState.FIGHTING_STILL;
					else
						escortState = Escortee.eState.IDLE;
				}
			
				
				m_leaderCivilian.SetState(escortState);
				foreach( Escortee civilian in m_civilians )
				{
					if ( civilian != m_leaderCivilian )
					{
						// Civilians within 7 units of the leader share its state; those farther
						// away keep moving, walking while fighting if their desired state is a
						// fighting one.
						if ( (civilian.transform.position - m_leaderCivilian.transform.position).sqrMagnitude < 7.0f*7.0f )
						{
							civilian.SetState(escortState);
						}
						else
						{
							Escortee.eState civilianState = civilian.GetDesiredState();
							if ( civilianState == Escortee.eState.FIGHTING_STILL || civilianState == Escortee.eState.FIGHTING_WALKING )
								civilian.SetState(Escortee.eState.FIGHTING_WALKING);
							else
								civilian.SetState(Escortee.eState.MOVING_ON);
						}
					}
				}
			}
		}
		
		// Runs on every started frame that is not finished, even before the drop-off lands.
		foreach( Escortee civilian in m_civilians )
			if ( civilian.gameObject.active )
				civilian.OptimiseFollowPath();
	}
	
	/// <summary>
	/// Returns the count from the most recent Update recount, not a live value.
	/// </summary>
	public int GetNumCiviliansSaved() 
	{
		return m_numSavedCivilians;
	}
	
	public int GetMaxCivilians() 
	{
		return m_numCivilians;
	}
}
