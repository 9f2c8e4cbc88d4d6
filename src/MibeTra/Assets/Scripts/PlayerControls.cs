/*
 * Shared input state that input components write and gameplay reads, plus a router for touches and
 * mouse buttons. Actors register four callbacks at one index across parallel lists. When a finger
 * goes down each actor bids, and the highest positive bid wins that finger, which then gets update
 * and end calls until it lifts. The static instance is whichever object ran Awake last.
 */
using UnityEngine;
using System.Collections.Generic;

class PlayerControls : MonoBehaviour
{
	public bool								m_wantsToShoot = false;
	public bool								m_cancelShooting = false;
	public bool								m_action = false;
	public Vector3							m_moveTarget = Vector3.zero;
	public Vector3							m_shootTargetPosition = Vector3.zero;
	
	public bool								m_ignorePlayerInput = false; // Used when transitioning to and from main menus and phases where player movement is not wanted.
	
	/// <summary>
	/// These four lists are parallel: index i in each belongs to one actor, so adds and removals
	/// must touch all four together.
	/// </summary>
	private List<BidForScreenTouchCallback>		m_bidTouchCallbacks = new List<BidForScreenTouchCallback>(16);
	private List<BeginScreenTouchCallback>		m_beginTouchCallbacks = new List<BeginScreenTouchCallback>(16);
	private List<UpdateScreenTouchCallback>		m_updateTouchCallbacks = new List<UpdateScreenTouchCallback>(16);
	private List<EndScreenTouchCallback>		m_endTouchCallbacks = new List<EndScreenTouchCallback>(16);
	
	/// <summary>
	/// Maps finger or button IDs 0 to 7 to an actor index, -1 when unclaimed; an ID of 8 or more is
	/// out of range.
	/// </summary>
	private int[]							m_fingerIDToActorIndex = new int[8];

	static private PlayerControls							g_instance = null;
	
	static public PlayerControls Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
		
		for( int i = 0; i < m_fingerIDToActorIndex.Length; ++i )
		{
			m_fingerIDToActorIndex[i] = -1;
		}
	}
	
	void Start() 
	{   
		m_wantsToShoot = false;
    }

 	public void AddActor( BidForScreenTouchCallback bidCallback, BeginScreenTouchCallback beginCallback, UpdateScreenTouchCallback updateCallback, EndScreenTouchCallback endCallback )
	{
		m_bidTouchCallbacks.Add( bidCallback );
		m_beginTouchCallbacks.Add( beginCallback );
		m_updateTouchCallbacks.Add( updateCallback );
		m_endTouchCallbacks.Add( endCallback );
	}
	
	public void RemoveActor( BidForScreenTouchCallback bidCallback, BeginScreenTouchCallback beginCallback, UpdateScreenTouchCallback updateCallback, EndScreenTouchCallback endCallback )
	{
		// Matching uses only the bid callback and stops at the first match. Later actors shift
		// down one index, so mappings are fixed up: with actors 0, 1, 2, removing 1 turns a finger
		// on 2 into 1 and a finger on 1 into -1.
		int count = m_bidTouchCallbacks.Count;
		for( int i = 0; i < count; ++i )
		{
			if( m_bidTouchCallbacks[i] == bidCallback )
			{
				m_bidTouchCallbacks.RemoveAt(i);
				m_beginTouchCallbacks.RemoveAt(i);
				m_updateTouchCallbacks.RemoveAt(i);
				m_endTouchCallbacks.RemoveAt(i);
				
				// Clear out any references to this actor from the mapping
				for( int finger = 0; finger < m_fingerIDToActorIndex.Length; ++finger )
				{
					if( m_fingerIDToActorIndex[finger] == i )
					{
						m_fingerIDToActorIndex[finger] = -1;
					}
					else if( m_fingerIDToActorIndex[finger] > i )
					{
						m_fingerIDToActorIndex[finger]--;
					}
				}
				
				return;
			}
		}
	}
	
	public void BeginTouch( int fingerID, Vector2 screenPosition )
	{
		// Get highest bidding actor
		float		maxBid = -1.0f;
		int			actorIndex = -1;
		int			count = m_beginTouchCallbacks.Count;
		for( int i = 0; i < count; ++i )
		{
			// Bid callbacks are called without a null check, so each must be set. Bids of zero or
			// less never win, and ties go to the earlier actor because the test is strictly
			// greater.
			float bid = m_bidTouchCallbacks[i]( screenPosition );
			if( bid > 0.0f )
			{	
				if( bid > maxBid )
				{	
					maxBid = bid;
					actorIndex = i;
				}
			}			
		}
		
		if( actorIndex != -1 )
		{
			// The finger is claimed before the begin callback runs, and begin, update and end
			// callbacks may each be null.
			m_fingerIDToActorIndex[fingerID] = actorIndex;
			
			// Call begin touch
			if( m_beginTouchCallbacks[actorIndex] != null )
			{
				m_beginTouchCallbacks[actorIndex]( screenPosition );
			}
		}
	}
	
	public void UpdateTouch( int fingerID, Vector2 screenPosition )
	{
		int actorIndex = m_fingerIDToActorIndex[fingerID];
		if( actorIndex != -1 )
		{	
			if( m_updateTouchCallbacks[actorIndex] != null )
			{
				m_updateTouchCallbacks[actorIndex]( screenPosition );
			}
		}
	}
	
	public void EndTouch( int fingerID, Vector2 screenPosition )
	{
		int actorIndex = m_fingerIDToActorIndex[fingerID];
		if( actorIndex != -1 )
		{	
			if( m_endTouchCallbacks[actorIndex] != null )
			{
				m_endTouchCallbacks[actorIndex]( screenPosition );
			}
		}
		// Cleared even when no actor held the finger, so the next press starts fresh.
		m_fingerIDToActorIndex[fingerID] = -1;
	}
	
	public bool IsTouchUsed( int fingerID )
	{
		return ( m_fingerIDToActorIndex[fingerID] != -1 );
	}
}
