/*
 * Tracks the pool of side-mission specs found under this object, chooses which one to hand out
 * next, and keeps the list of missions currently running on the globe. Start gathers the child
 * specs, sorts them by name, indexes them and splits them into unlock and ordinary lists.
 * CreateMission asks GetNextMission for a spec, and the mission-cancelled and mission-finished
 * slots take it back out of the active list. Two counters shape the choice: counted successes gate
 * unlock missions, and a cool-down decides how many ordinary missions pass before an unlock is
 * tried again. The cursor, both counters and the active specs' indices go into the save profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GlobeSideMissionDataController : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so Instance returns null until this component's Start has run.
	/// </summary>
	private static GlobeSideMissionDataController g_instance = null;
	public static GlobeSideMissionDataController Instance()
	{
		return g_instance;
	}

	private GlobeDataController					m_globeData;
	private GlobeSideMissionData[]				m_missionSpecs;
	private List< GlobeSideMissionData >		m_sideMissionSpecs;
	private List< GlobeSideMissionData >		m_unlockMissionSpecs;
	/// <summary>
	/// Specs currently placed on locations, in the order they were started; added by CreateMission
	/// and removed by the cancel and finish slots.
	/// </summary>
	private List< GlobeSideMissionData >		m_activeMissions				= new List< GlobeSideMissionData >( 32 );
	
	/// <summary>
	/// Cursor into m_sideMissionSpecs for the next ordinary mission; it wraps back to the first
	/// index GetNextMission is given.
	/// </summary>
	private int									m_nextMissionIndex;
	/// <summary>
	/// Count of successful side missions, compared against each unlock spec's
	/// m_numMissionsToUnlock.
	/// </summary>
	private int									m_numMissionsTowardsNextUnlock;
	/// <summary>
	/// Cool-down counted in GetNextMission calls; while above zero each call decrements it and
	/// hands out an ordinary mission instead of trying an unlock.
	/// </summary>
	private int									m_minMissionsBetweenUnlockTries;

	
    // Use this for initialization
    void Start()
    {
		g_instance = this;
		
		m_globeData = GlobeDataController.Instance();
		SigslotController.RegisterSlot( this, "OnMissionCancelled" );
		SigslotController.RegisterSlot( this, "OnMissionFinished" );
		
		int		numSideMissions		= 0;
		int		numUnlockMissions	= 0;
		// Counting first lets both lists be created at their final size.
		m_missionSpecs = gameObject.GetComponentsInChildren< GlobeSideMissionData >();
		foreach( GlobeSideMissionData missionSpec in m_missionSpecs )
		{
			if ( missionSpec.IsUnlockMission() == true )
			{
				numUnlockMissions++;
			}
			else
			{
				numSideMissions++;
			}
		}
		
		// Name order fixes each spec's position in m_missionSpecs; saved Index values and location
		// side-mission IDs are looked up in this array, so the order must be the same on every
		// run.
		Array.Sort( m_missionSpecs, GameObjectUtils.SortByName< GlobeSideMissionData > );
		
		m_sideMissionSpecs	= new List< GlobeSideMissionData >( numSideMissions );
		m_unlockMissionSpecs	= new List< GlobeSideMissionData >( numUnlockMissions );
		
		for ( int i = 0; i < m_missionSpecs.Length; ++i )
		{
			// Init receives the spec's position in the sorted array.
			m_missionSpecs[ i ].Init( i );
			
			if ( m_missionSpecs[ i ].IsUnlockMission() == true )
			{				
				m_unlockMissionSpecs.Add( m_missionSpecs[ i ] );
			}
			else
			{
				m_sideMissionSpecs.Add( m_missionSpecs[ i ] );
			}
		}
	}
	
	void OnDestroy()
	{
		SigslotController.UnRegisterSlot( this, "OnMissionCancelled" );
		SigslotController.UnRegisterSlot( this, "OnMissionFinished" );
	}

	public int GetNumActiveMissions()
	{
		return m_activeMissions.Count;
	}

	public GlobeSideMissionData GetActiveMission( int i )
	{
		return m_activeMissions[ i ];
	}
	
	public int GetNumMissionsCompleted()
	{
		return m_numMissionsTowardsNextUnlock;
	}
	
	public void DebugSetNumPlayedMissions( int num )
	{
		m_nextMissionIndex 				= num;
		m_numMissionsTowardsNextUnlock	= num;		
	}
		
	void OnResetScenario()
	{
		m_activeMissions.Clear();
	}
	
	/// <summary>
	/// OnLoadProfile reads back exactly this layout: the three counters, the active count, then one
	/// "activeMission" path per entry holding its Index followed by the spec's own data.
	/// </summary>
	void OnSaveProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_nextMissionIndex", ref m_nextMissionIndex );
		profile.SerialiseValue( "m_numMissionsTowardsNextUnlock", ref m_numMissionsTowardsNextUnlock );
		profile.SerialiseValue( "m_minMissionsBetweenUnlockTries", ref m_minMissionsBetweenUnlockTries );
		
		profile.AddInt( "m_activeMissions.Count", m_activeMissions.Count );
		for ( int i = 0; i < m_activeMissions.Count; ++i )
		{
			profile.PushPath( "activeMission" + i );
			GlobeSideMissionData missionSpec = m_activeMissions[ i ];
			if ( missionSpec != null )
			{
				profile.AddInt( "Index", missionSpec.GetIndex() );
			}
			
			missionSpec.SaveToProfile( profile );
			profile.PopPath();
		}
	}
	
	void OnLoadProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_nextMissionIndex", ref m_nextMissionIndex );
		profile.SerialiseValue( "m_numMissionsTowardsNextUnlock", ref m_numMissionsTowardsNextUnlock );
		profile.SerialiseValue( "m_minMissionsBetweenUnlockTries", ref m_minMissionsBetweenUnlockTries );
		
		// Active specs from the running session are finished before the list is cleared and
		// rebuilt from the profile.
		foreach ( GlobeSideMissionData activeMission in m_activeMissions )
		{
			if ( activeMission != null )
			{
				activeMission.MissionFinished();	//	HACK Want to clear this up so get a chance to unregister things
			}
		}
		
		m_activeMissions.Clear();

		int		numMissions	= profile.GetInt( "m_activeMissions.Count", 0 );
		for ( int i = 0; i < numMissions; ++i )
		{
			profile.PushPath( "activeMission" + i );
			
			int index = profile.GetInt( "Index", -1 );
			
			// The saved Index points into the name-sorted m_missionSpecs, so it matches only while
			// the same specs exist under this object.
			GlobeSideMissionData missionSpec = m_missionSpecs[ index ];
			if ( missionSpec != null )
			{
				missionSpec.LoadFromProfile( profile );
			}
			
			m_activeMissions.Add( missionSpec );
			
			profile.PopPath();
		}
		
		// Loading can change which equipment is owned, so the unlock list is rebuilt to drop specs
		// whose reward is already owned.
		UpdateUnlockList();
	}
	
	/// <summary>
	/// Rebuilds m_unlockMissionSpecs from all specs, keeping unlock specs whose equipment reward is
	/// not yet owned, and sorts them by m_numMissionsToUnlock ascending so GetNextMission only
	/// needs entry 0. Example: thresholds 5, 2, 8 sort to 2, 5, 8.
	/// </summary>
	void UpdateUnlockList()
	{
		m_unlockMissionSpecs.Clear();
		
		EquipmentDatabase equipmentDB = EquipmentDatabase.Instance();
		for ( int i = 0; i < m_missionSpecs.Length; ++i )
		{
			if ( m_missionSpecs[ i ].IsUnlockMission() == true && 
				 equipmentDB.IsOwned( m_missionSpecs[ i ].m_rewards.m_equipmentUnlock ) == false )
			{
				m_unlockMissionSpecs.Add( m_missionSpecs[ i ] );
			}
		}
		
		// cheapest mission first
		m_unlockMissionSpecs.Sort( 
			delegate( GlobeSideMissionData a, GlobeSideMissionData b ) 
			{
				if ( a.m_numMissionsToUnlock < b.m_numMissionsToUnlock )  { return -1; }
				if ( a.m_numMissionsToUnlock > b.m_numMissionsToUnlock )  { return 1; }
				return 0;
			}
			);
	}
	
	/// <summary>
	/// Acts only when the location reports an active side mission; the spec is found by that ID,
	/// finished and removed without touching either counter.
	/// </summary>
	void OnMissionCancelled( GlobeLocationData location )
	{
		if ( location.IsSideMissionActive() == true )
		{
			GlobeSideMissionData missionSpec = m_missionSpecs[ location.GetSideMissionID() ];
			missionSpec.MissionFinished();
			m_activeMissions.Remove( missionSpec );
		}
	}
	
	void OnMissionFinished( GlobeLocationData location )
	{
		if ( location.IsSideMissionActive() == true )
		{
			GlobeSideMissionData missionSpec = m_missionSpecs[ location.GetSideMissionID() ];
			// Success counts towards the next unlock and, for an unlock spec, sets a cool-down of
			// one; a failed unlock sets two. Example: after a failed unlock the next two
			// GetNextMission calls take the counter from 2 to 1 to 0 and hand out ordinary
			// missions, and the third call tries the unlock again.
			if ( CurrentMissionResults.Instance().IsSuccess() == true )
			{
				m_numMissionsTowardsNextUnlock++;
				if ( missionSpec.IsUnlockMission() == true )
				{
					m_minMissionsBetweenUnlockTries = 1;	// allow one random mission before trying an unlock mission.
				}
			}
			else if ( missionSpec.IsUnlockMission() == true )
			{				
				m_minMissionsBetweenUnlockTries = 2;		// let them have a couple of random missions before trying again
			}
			
			missionSpec.MissionFinished();
			m_activeMissions.Remove( missionSpec );
		}
	}
	
	public GlobeSideMissionData GetMissionSpec( int specIndex )
	{
		return m_missionSpecs[ specIndex ];
	}
	
	/// <summary>
	/// Walks the active list from the end, so if an update removes its own entry the ones still to
	/// be visited do not shift.
	/// </summary>
	void OnApplyTimeLapse( float dt )
	{
		for ( int i = m_activeMissions.Count - 1; i >= 0; --i )
		{
			m_activeMissions[ i ].ApplyTimeLapse( dt );
		}
	}
	
	/// <summary>
	/// Returns the unlock spec at the head of the rebuilt list when the cool-down is spent, enough
	/// successes are counted and that spec is available; otherwise returns the ordinary spec at the
	/// cursor and advances the cursor, or null if that spec is unavailable.
	/// </summary>
	GlobeSideMissionData GetNextMission( int firstSpecIndex, int lastSpecIndex )		//	HACK last spec index is a hack for demo
	{
		if ( m_minMissionsBetweenUnlockTries <= 0 )
		{
			UpdateUnlockList();
			if ( m_unlockMissionSpecs.Count > 0 )
			{
				GlobeSideMissionData unlockMissionSpec = m_unlockMissionSpecs[ 0 ];
				if ( m_numMissionsTowardsNextUnlock >= unlockMissionSpec.m_numMissionsToUnlock &&
					 unlockMissionSpec.IsMissionAvailable() == true )
				{
					return unlockMissionSpec;
				}
			}
		}
		else
		{
			m_minMissionsBetweenUnlockTries--;
		}
			
		// The cursor wraps at the smaller of lastSpecIndex - 1 and the ordinary list size.
		// Example: lastSpecIndex 5 with 10 ordinary specs gives a limit of 4, so after index 3 is
		// handed out the next call starts again at firstSpecIndex.
		if ( m_nextMissionIndex >= Mathf.Min( lastSpecIndex-1, m_sideMissionSpecs.Count ) )
		{
			m_nextMissionIndex	= firstSpecIndex;
		}

		GlobeSideMissionData missionSpec = m_sideMissionSpecs[ m_nextMissionIndex ];
		if ( missionSpec.IsMissionAvailable() == false )
		{
			// The cursor is not advanced, so the same spec is tried on the next call.
			return null;
		}

		m_nextMissionIndex++;
		return missionSpec;
	}
	
	bool IsUnlockMissionActive()
	{
		foreach ( GlobeSideMissionData missionData in m_activeMissions )
		{
			if ( missionData.m_rewards.IsUnlockMission() == true )
			{
				return true;
			}
		}

		return false;	
	
	}
	
	/// <summary>
	/// Returns false and logs a warning when GetNextMission yields null; otherwise the location
	/// gets the spec's index, the spec gets the location ID, and the spec joins the active list
	/// where save, time lapse and the finish slots reach it.
	/// </summary>
	public bool CreateMission( GlobeLocationData location, int firstSpecIndex, int lastSpecIndex )		//	HACK last spec index is a hack for demo
	{
		GlobeSideMissionData missionSpec = GetNextMission( firstSpecIndex, lastSpecIndex );
		if ( missionSpec != null )
		{
			location.CreateSideMission( missionSpec.GetIndex() );
			missionSpec.MissionStarted( location.GetID() );
			
			m_activeMissions.Add( missionSpec );
			
			return true;
		}
		
		Debug.LogWarning( "Failed to create side mission at " + location.name );
		return false;
	}
}
