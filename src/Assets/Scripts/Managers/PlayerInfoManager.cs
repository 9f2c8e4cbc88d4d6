/*
 * Holds per-player records as PlayerInfo components on child objects and keeps them in a list
 * ordered by actor number. Bootup code uses the list to find the local player, read the shared
 * seed and wait until every player is ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInfo : MonoBehaviour
{
	public string		m_name;
	public int			m_actorNumber;
	public bool			m_isLocal = true;
	private bool		m_isReady = false;
	/// <summary>
	/// Stays -1 until SetSeed is called.
	/// </summary>
	private int			m_seed = -1;
	
	public void SetIsReady(bool ready)
	{
		if( m_isReady != ready)
			m_isReady = ready;	
	}
	
	public bool IsReady()
	{
		return m_isReady;
	}
	
	public void SetSeed(int seed)
	{
		if(m_seed != seed)
			m_seed = seed;
	}
	
	public int GetSeed()
	{
		return m_seed;
	}
}


public class PlayerInfoManager : MonoBehaviour
{
	const byte			REMOTE_ACTOR_KEY = 202;
	private static PlayerInfoManager g_instance = null;

	// instance of the singleton
	public static PlayerInfoManager Instance() { return g_instance; }
		
	/// <summary>
	/// Kept in ascending actor-number order by CreatePlayer; the initial capacity is 4.
	/// </summary>
	public List<PlayerInfo>		m_players 		= new List<PlayerInfo>(4);
	
	void Awake()
	{
		g_instance = this;
	}
		
	public void CreatePlayer(string name, int actorNumber, bool isLocal)
	{
		// create a gameobject	
		GameObject go = new GameObject("Actor" + actorNumber);					
		go.transform.parent = transform;
			
		PlayerInfo pl = go.AddComponent<PlayerInfo>();
		pl.m_name = name;
		pl.m_actorNumber = actorNumber;
		pl.m_isLocal = isLocal;
		
		int insertIndex = 0;
		// Linear scan for the first player whose actor number is not below the new one; e.g. with
		// actors [1,3], actor 2 goes to index 1, and a second 3 is placed before the existing 3.
		while ( (insertIndex < m_players.Count) && (m_players[insertIndex].m_actorNumber < actorNumber))
		{		
			++insertIndex;
		}
		
		m_players.Insert(insertIndex, pl);
	}
	
	public bool IsActorNumberInList(int actorNumber)
	{
		for(int i=0; i<m_players.Count; ++i)
		{
			if(m_players[i].m_actorNumber == actorNumber)
				return true;
		}
		
		return false;
	}
	
	public void PlayerDisconnected(int actorNumber)
	{
		for(int i=0; i<m_players.Count; ++i)
		{
			if(m_players[i].m_actorNumber == actorNumber)
			{
				// Removes only the first matching list entry; the PlayerInfo object itself is not
				// destroyed here.
				m_players.RemoveAt(i);
				return;
			}
		}
	}
	
	public int GetLocalPlayerActorNumber()
	{
		foreach(PlayerInfo p in m_players)
		{
			if(p.m_isLocal)
				return p.m_actorNumber;
		}
		
		return -1;
	}
	
	public int GetLocalPlayerIndexInList()
	{
		for(int i=0; i<m_players.Count; ++i)
		{
			if(m_players[i].m_isLocal)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// An empty list counts as all ready.
	/// </summary>
	public bool AllPlayersReady()
	{
		for(int i=0; i<m_players.Count; ++i)
		{
			if(!m_players[i].IsReady())
				return false;
		}
	
		return true;
	}
	
}
