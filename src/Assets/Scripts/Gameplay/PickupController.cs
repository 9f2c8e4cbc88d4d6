// Collects the mission pickups under it (LevelCreator parents them here) and the intel dropped by killed enemies when a
// soldier comes within reach: credits, gold (calbemex), research (intel) and war points go to PlayerScore and from there
// to the mission results. The kind of a pickup is told by its prefab's name (Extraction15/PickUps/...); ammo boxes
// (AmmoPickup) collect themselves.
using UnityEngine;
using System.Collections.Generic;

public class PickupController : MonoBehaviour
{
	private enum ePickup
	{
		NONE,
		CREDITS,
		CALBEMEX,
		RESEARCH,
		WAR_POINTS,
	}

	private const string INTEL_DROP_PREFIX = "IntelDrop";

	public float m_pickupRadius			= 1.5f;
	public float m_dropSearchInterval	= 1.0f;

	private List<GameObject>	m_drops = new List<GameObject>(16);
	private float				m_nextDropSearchTime = 0.0f;

	void Update()
	{
		LocalSoldierController soldiers = LocalSoldierController.Instance();
		if ( soldiers == null || PlayerScore.Instance() == null )
		{
			return;
		}

		for ( int i = transform.childCount - 1; i >= 0; --i )
		{
			TryCollect( transform.GetChild( i ).gameObject, soldiers );
		}

		// Intel drops have no parent and only show up once their enemy is killed.
		if ( Time.time >= m_nextDropSearchTime )
		{
			m_nextDropSearchTime = Time.time + m_dropSearchInterval;
			m_drops.Clear();
			foreach ( Object found in FindObjectsOfType( typeof( Transform ) ) )
			{
				Transform t = (Transform)found;
				if ( t.parent == null && t.name.StartsWith( INTEL_DROP_PREFIX ) )
				{
					m_drops.Add( t.gameObject );
				}
			}
		}
		foreach ( GameObject drop in m_drops )
		{
			if ( drop != null )
			{
				TryCollect( drop, soldiers );
			}
		}
	}

	private void TryCollect( GameObject pickup, LocalSoldierController soldiers )
	{
		if ( !pickup.active || pickup.GetComponent<AmmoPickup>() != null )
		{
			return;
		}

		ePickup kind = GetKind( pickup.name );
		Vector3 position = pickup.transform.position;
		if ( kind == ePickup.NONE || soldiers.GetClosestSoldierDistanceSq( position ) >= m_pickupRadius * m_pickupRadius )
		{
			return;
		}

		PlayerScore score = PlayerScore.Instance();
		switch ( kind )
		{
			case ePickup.CREDITS:		score.OnCreditsPickup( position );		break;
			case ePickup.CALBEMEX:		score.OnCalbemexPickup( position );		break;
			case ePickup.RESEARCH:		score.OnResearchPickedUp( position );	break;
			case ePickup.WAR_POINTS:	score.OnWarPointsPickup( position );	break;
		}

		pickup.SetActiveRecursively( false );
	}

	private static ePickup GetKind( string name )
	{
		if ( name.StartsWith( INTEL_DROP_PREFIX ) )
		{
			return ePickup.RESEARCH;
		}
		string lower = name.ToLowerInvariant();
		if ( lower.Contains( "credit" ) )
		{
			return ePickup.CREDITS;
		}
		if ( lower.Contains( "calbemex" ) || lower.Contains( "zomberr" ) )
		{
			return ePickup.CALBEMEX;
		}
		if ( lower.Contains( "research" ) )
		{
			return ePickup.RESEARCH;
		}
		if ( lower.Contains( "warpoint" ) )
		{
			return ePickup.WAR_POINTS;
		}
		return ePickup.NONE;
	}
}
