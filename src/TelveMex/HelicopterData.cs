/*
 * Models one helicopter's sortie as four states stepped by ApplyTimeLapse: at base it refuels, on
 * route it flies to the mission coordinates, on station it hovers, burns fuel and attacks
 * infection or waits on its soldiers, and on the way home it restores its special-weapon loadout.
 * Fuel is a fraction of a tank where 1.0 buys 180 degrees of arc on the globe, so range checks
 * compare an angle with fuel times that limit. SendToMission and ReturnToBase switch states from
 * outside, and signals mark readiness, return and arrival home. Loading recomputes outpost
 * coordinates and the attacking flag.
 */
using UnityEngine;

public class HelicopterData : MonoBehaviour
{
	/// <summary>
	/// Damage per second fed to the location is lerped between these by m_maxFirepower: firepower
	/// 0.5 gives (1/2400 + 1/600) / 2, about 0.00104 per second.
	/// </summary>
	private const float MIN_ATTACK_DAMAGE_PER_SECOND	= 1.0f / ( 60.0f * 40.0f );		// roughly 40 mins (doesn't take into account fuel use)
	private const float MAX_ATTACK_DAMAGE_PER_SECOND	= 1.0f / ( 60.0f * 10.0f );		// roughly 10 mins (doesn't take into account fuel use)

	public string								m_niceName						= "Helicopter Name";	
	public string								m_niceNameTextID				= string.Empty;
	public string								m_modelName						= "Helicopter01";	

	public float								m_speed							= 1.0f;		// "km/hr real-life"
	public int									m_capacity						= 4;	
	public float								m_maxFirepower					= 0.5f;		//  0..1
	/// <summary>
	/// Also the level Init and FillFuel set and the refuel target at base.
	/// </summary>
	public float								m_maxFuel						= 0.75f;		//  0..1 ( determines minutes flight time )
	
	private const float							MAX_FUEL_ANGLE					= 180.0f;		// helicopter must be able to make the round trip
	/// <summary>
	/// Converts a flown angle in degrees to fuel; a 9-degree hop costs 0.05.
	/// </summary>
	private const float							MAX_FUEL_ANGLE_RECIP			= 1.0f / MAX_FUEL_ANGLE;
	/// <summary>
	/// Hover burn per unit of dt: a full 1.0 tank lasts 5400 units, the default 0.75 lasts 4050.
	/// </summary>
	private const float 						HOVER_FUEL_DECREMENT			= 1.0f / ( 60.0f * 90.0f );
	/// <summary>
	/// Fraction of m_maxFuel taken by OnMissionFinished, 0.075 with the default tank;
	/// ApplyTimeLapse also passes it as the arrival angle on the way home.
	/// </summary>
	private const float							FUEL_GOING_INTO_MISSION			= 0.10f;				// how much fuel used doing a mission?
	
	
	enum eState
	{
		AT_BASE,
		ON_ROUTE_TO_MISSION,
		READY_FOR_MISSION,
		RETURNING_TO_BASE
	}
	
	private int									m_id							= -1;
	private string								m_squadName						= string.Empty;
	private Quaternion							m_missionCoords					= Quaternion.identity;
	private Quaternion							m_outpostCoords					= Quaternion.identity;
	private Quaternion							m_currentCoords					= Quaternion.identity;
	private Quaternion							m_targetCoords					= Quaternion.identity;
	/// <summary>
	/// Where fuel was last charged; HeadToPosition measures flight from here so short steps add up
	/// until they are worth charging.
	/// </summary>
	private Quaternion							m_lastFuelCoords				= Quaternion.identity;
	private int									m_outpostLocationID				= -1;
	private int									m_locationID					= -1;
	private float								m_fuel							= 0.0f;
	private eState								m_state							= eState.AT_BASE;
	/// <summary>
	/// Not saved; ApplyTimeLapse clears it each tick and only AttackInfection or LoadFromProfile
	/// set it.
	/// </summary>
	private bool								m_isAttacking					= false;
	
	private string[]							m_specialWeapons					= { string.Empty, string.Empty, string.Empty, string.Empty };
	private int[]								m_numSpecialWeapons					= new int[ 4 ];
	
	/// <summary>
	/// Loadout copied when the helicopter leaves base and written back into the live slots by
	/// ReturnSpecialWeaponsToBase.
	/// </summary>
	private string[]							m_lastSetSpecialWeapons				= { string.Empty, string.Empty, string.Empty, string.Empty };
	private int[]								m_lastNumSpecialWeapons				= new int[ 4 ];
	
	private string								m_equipmentID					= string.Empty;
	
	
	void Awake()
	{
	}
			
	public void SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_squadName", ref m_squadName );
		profile.SerialiseValue( "m_missionCoords", ref m_missionCoords );
		profile.SerialiseValue( "m_currentCoords", ref m_currentCoords );
		profile.SerialiseValue( "m_targetCoords", ref m_targetCoords );
		profile.SerialiseValue( "m_lastFuelCoords", ref m_lastFuelCoords );
		profile.SerialiseValue( "m_id", ref m_id );	
		profile.SerialiseValue( "m_outpostLocationID", ref m_outpostLocationID );	
		profile.SerialiseValue( "m_locationID", ref m_locationID );
		profile.SerialiseValue( "m_specialWeapons", ref m_specialWeapons );
		profile.SerialiseValue( "m_numSpecialWeapons", ref m_numSpecialWeapons );
		profile.SerialiseValue( "m_equipmentID", ref m_equipmentID );
		profile.SerialiseValue< eState >( "m_state", ref m_state );
		profile.SerialiseValue( "m_fuel", ref m_fuel );			
	}

	public void LoadFromProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_squadName", ref m_squadName );
		profile.SerialiseValue( "m_missionCoords", ref m_missionCoords );
		profile.SerialiseValue( "m_currentCoords", ref m_currentCoords );
		profile.SerialiseValue( "m_targetCoords", ref m_targetCoords );
		profile.SerialiseValue( "m_lastFuelCoords", ref m_lastFuelCoords );		
		profile.SerialiseValue( "m_id", ref m_id );	
		profile.SerialiseValue( "m_outpostLocationID", ref m_outpostLocationID );
		profile.SerialiseValue( "m_locationID", ref m_locationID );
		profile.SerialiseValue( "m_specialWeapons", ref m_specialWeapons );
		profile.SerialiseValue( "m_numSpecialWeapons", ref m_numSpecialWeapons );
		profile.SerialiseValue( "m_equipmentID", ref m_equipmentID );
		profile.SerialiseValue( "m_state", ref m_state );
		profile.SerialiseValue( "m_fuel", ref m_fuel );	
		
		// Outpost coordinates are not saved, so the outpost location must exist in
		// GlobeDataController when a profile loads.
		m_outpostCoords	= GlobeDataController.Instance().GetLocationData( m_outpostLocationID ).GetCoords();
		// A NaN coordinate component is treated as unusable and the helicopter is placed at its
		// outpost.
		if( m_state == HelicopterData.eState.AT_BASE || float.IsNaN(m_currentCoords.x))
		{
			m_currentCoords = m_outpostCoords;
		}
		
		// Recomputed because m_isAttacking is not part of the profile.
		if ( IsAtLocation() == true  && m_maxFirepower > 0.0f )
		{
			GlobeLocationData location	= GlobeDataController.Instance().GetLocationData( m_locationID );
			m_isAttacking 				= location.CanBeAttacked();
		}
	}
	
	/// <summary>
	/// Starts the helicopter at its outpost with a full tank; all coordinate fields begin there so
	/// the first fuel measurement starts at zero distance.
	/// </summary>
	public void Init( string squadName, int id, string equipName, int outpostLocationID, Quaternion outpostCoords )
	{
		m_id					= id;
		m_squadName				= squadName;
		m_equipmentID			= equipName;					
		m_outpostLocationID		= outpostLocationID;
		m_fuel					= m_maxFuel;
		m_outpostCoords			= outpostCoords;
		m_currentCoords			= outpostCoords;
		m_lastFuelCoords		= outpostCoords;
		m_state					= eState.AT_BASE;
	}

	public string GetState()
	{
		return m_state.ToString();	
	}

	public float GetFirepower()
	{
		return m_maxFirepower;
	}
	
	public float GetMaxFirepower()
	{
		return m_maxFirepower;
	}
	
	/// <summary>
	/// Fuel can go negative after a long hover or a mission charge; callers see 0.
	/// </summary>
	public float GetFuel()
	{
		return Mathf.Max( m_fuel, 0.0f );
	}
	
	public void FillFuel()
	{
		m_fuel = m_maxFuel;
	}	
	
	/// <summary>
	/// Compares the angle between position and the helicopter's current local position with the arc
	/// remaining fuel allows. Example: fuel 0.5 allows under 90 degrees; negative fuel returns
	/// false.
	/// </summary>
	public bool HasEnoughFuel( Vector3 position )
	{
		if ( m_fuel < 0.0f )
		{
			return false;
		}
		
		Vector3 local 	= Globe.Instance().GetLocalPosition( m_currentCoords );	
		float angle 	= Vector3.Angle( position, local );
		return angle < (m_fuel * MAX_FUEL_ANGLE );
	}
	
	/// <summary>
	/// Same test with a full tank, ignoring what is left: 0.75 allows under 135 degrees.
	/// </summary>
	public bool IsInMaxFuelRange( Vector3 position )
	{
		Vector3 local 	= Globe.Instance().GetLocalPosition( m_currentCoords );	
		float angle 	= Vector3.Angle( position, local );
		return angle < (m_maxFuel * MAX_FUEL_ANGLE );
	}	
	
	public void ReturnToBase()
	{
		// The signal carries the location being left, so it goes out before m_locationID is
		// cleared.
		SigslotController.SendSignal( "OnHelicopterReturningToBase", m_id, m_locationID );
		m_state 	= eState.RETURNING_TO_BASE;
		m_locationID	= -1;		
	}
	
	public void SendToMission( int locationID, Quaternion missionCoords )
	{		
		m_missionCoords = missionCoords;
		m_locationID	= locationID;
		// Only a departure from base resets the position to the outpost and snapshots the loadout;
		// redirecting an airborne helicopter keeps its position and earlier snapshot.
		if ( m_state == eState.AT_BASE )
		{
			m_currentCoords	= m_outpostCoords;

			for ( int i = 0; i < m_lastSetSpecialWeapons.Length; ++i )
			{
				m_lastSetSpecialWeapons[ i ] = m_specialWeapons[ i ];
				m_lastNumSpecialWeapons[ i ] = m_numSpecialWeapons[ i ];
			}
		}
		
		m_state 		= eState.ON_ROUTE_TO_MISSION;
	}
	
	public int GetLocationID()
	{
		return m_locationID;	
	}
	
	public int GetOutpostLocationID()
	{
		return m_outpostLocationID;
	}
	
	public string GetSquadName()
	{
		return m_squadName;
	}
	
	public bool IsOnMission()
	{
		return m_state != eState.AT_BASE;
	}
	
	public bool IsReturningToBase()
	{
		return m_state == eState.RETURNING_TO_BASE;
	}
	
	public bool IsOnRouteToMission()
	{
		return m_state == eState.ON_ROUTE_TO_MISSION;
	}
	
	public bool IsAtLocation()
	{
		return m_state == eState.READY_FOR_MISSION;
	}
	
	public int GetNumSoldiers()
	{
		return SoldierRoster.Instance().GetNumSoldiersOnHelicopter( GetID() );
	}
	
	public bool IsReadyForGroundMission()
	{
		// Needs the hover state, room aboard and at least one soldier that SoldierRoster assigns
		// to this ID.
		return m_state == eState.READY_FOR_MISSION && m_capacity > 0 && GetNumSoldiers() > 0;
	}
	
	public bool IsActive()
	{
		return m_state != eState.AT_BASE;
	}
	
	public bool IsAttacking()
	{
		return m_isAttacking;
	}
	
	public bool IsAtBase()
	{
		return m_state == eState.AT_BASE;
	}
	
	public void ApplyTimeLapse( float dt )
	{
		// Cleared every tick so the flag only holds while AttackInfection finds the location
		// attackable.
		m_isAttacking = false;
		
		// At base fuel climbs by 0.2 per unit of dt and stops at m_maxFuel, so an empty 0.75 tank
		// refills in 3.75 units.
		if ( m_state == eState.AT_BASE )
		{
			// refuel.
			m_fuel = Mathf.MoveTowards( m_fuel, m_maxFuel, dt * 0.2f );
			return;
		}
		
		// An arrival this tick falls through to the hover branch below, so hovering starts in the
		// same tick.
		if ( m_state == eState.ON_ROUTE_TO_MISSION )
		{
			if ( HeadToPosition( m_missionCoords, eState.READY_FOR_MISSION, 1.0f, dt ) )
			{
				SigslotController.SendSignal( "OnHelicopterReadyForMission", m_id );
			}
		}
		else if ( m_state == eState.RETURNING_TO_BASE )
		{
			// The home leg returns early, so nothing below runs for it.
			HeadToPosition( m_outpostCoords, eState.AT_BASE, FUEL_GOING_INTO_MISSION, dt );
			if ( m_state == eState.AT_BASE )
			{
				ReturnSpecialWeaponsToBase();
				SigslotController.SendSignal( "OnHelicopterReturnedToBase", m_id );
			}
			return;
		}
		
		if ( m_state == eState.READY_FOR_MISSION )
		{
			// rotate towards mission.
			m_currentCoords 		= Quaternion.RotateTowards( m_currentCoords, m_missionCoords, 2.0f * Time.deltaTime );

			// burn DA fuel
			m_fuel 					-= HOVER_FUEL_DECREMENT * dt;
			// Hovering goes on 0.2 below empty, about 1080 more units of dt, before the tank is
			// marked -1 and the helicopter heads home.
			if ( m_fuel < -0.2f )
			{
				m_fuel 			= -1.0f;
				ReturnToBase();
			}
			else
			{
				GlobeLocationData location 	= GlobeDataController.Instance().GetLocationData( m_locationID );
				// Both flags start true, so a role the helicopter lacks never holds it on station;
				// with no firepower and no capacity it leaves on its first hover tick.
				bool missionFinished = true;
				bool attackFinished = true;
				if ( m_maxFirepower > 0.0f )
				{
					AttackInfection( location, dt );
					attackFinished = !location.IsInfected();
				}
				if ( m_capacity > 0 )
				{
					// A troop carrier stays while the location still offers a mission and soldiers
					// remain aboard.
					missionFinished				= !location.IsMissionAvailable() || GetNumSoldiers() == 0;
				}
				
				if ( attackFinished && missionFinished )
				{
					ReturnToBase();
				}
			}
		}
	}
	
	/// <summary>
	/// Sets the attacking flag from the location first and deals damage, scaled by dt, only when it
	/// is set.
	/// </summary>
	private void AttackInfection( GlobeLocationData location, float dt )
	{
		m_isAttacking = location.CanBeAttacked();
		if ( m_isAttacking )
		{
			location.AttackInfection( Mathf.Lerp( MIN_ATTACK_DAMAGE_PER_SECOND, 
												 MAX_ATTACK_DAMAGE_PER_SECOND, 
												 m_maxFirepower ) * dt, dt );
		}
	}
	
	public void OnMissionFinished()
	{
		// Charged even when it drives fuel below zero, which makes HasEnoughFuel fail until
		// refuelled.
		m_fuel			-= FUEL_GOING_INTO_MISSION * m_maxFuel;
		
		
		// go back to base if none of our soldiers survived.
		if ( GetNumSoldiers() == 0 )
		{
			ReturnToBase();
		}
		
	}
	
	/// <summary>
	/// Moves m_currentCoords towards target by m_speed times SecondsToHours(dt) times 1000, charges
	/// fuel for the arc flown, and on arrival switches to stateOnArrival and returns true. Returns
	/// false without moving when no Globe exists.
	/// </summary>
	private bool HeadToPosition( Quaternion target, eState stateOnArrival, float targetAngle, float dt )
	{
		if ( Globe.Instance() == null )
		{
			return false;
		}
		
		// It uses real life km hr to work out fuel, and DA km to work out speed
		bool result 		= Globe.Instance().MoveTowards( ref m_currentCoords, target, m_speed * MathUtils.SecondsToHours( dt ) * 1000.0f, targetAngle );
		
		// dec fuel.
		float n = Vector3.Angle( m_lastFuelCoords * Vector3.back, m_currentCoords * Vector3.back ) * MAX_FUEL_ANGLE_RECIP;
		// Charges only once the arc since the last charge exceeds 0.005, i.e. 0.9 degrees.
		// Example: 0.5-degree steps are skipped once, then charged together as about 0.0056 after
		// the second step.
		if ( n > 0.005f )
		{
			m_fuel 			-= n;
			m_lastFuelCoords = m_currentCoords;
		}
		
		// Kept for GetTargetCoords.
		m_targetCoords		= target;
		
		if ( result == true )
		{
			m_state = stateOnArrival;
			return true;
		}
		
		return false;
	}
	
	public int GetID()
	{
		return m_id;
	}
	
	public int GetNumSpecialWeaponSlots()
	{
		return m_specialWeapons.Length;
	}
	
	public Equipment GetSpecialWeapon( int i )
	{
		// Empty slots hold string.Empty, which is passed to FindEquipment like any ID.
		return EquipmentDatabase.Instance().FindEquipment( m_specialWeapons[ i ] );
	}
	
	public int GetNumSpecialWeaponsArmed( int slot )
	{
		return m_numSpecialWeapons[ slot ];
	}
	
	public bool IsSpecialWeaponOnBoard( string id )
	{
		for ( int i = 0; i < m_specialWeapons.Length; ++i )
		{
			if ( m_specialWeapons[ i ] == id )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void SetSpecialWeaponSlot( int i, string weaponID )
	{
		m_specialWeapons[ i ] = weaponID;
	}
	
	public void SetNumSpecialWeaponsInSlot( int i, int num )
	{
		m_numSpecialWeapons[ i ] = num;
	}
	
	public void ReturnSpecialWeaponsToBase()
	{
		// back at the outpost: the slots hold the weapons loaded when it left base
		for ( int i = 0; i < m_specialWeapons.Length; ++i )
		{
			m_specialWeapons[ i ] = m_lastSetSpecialWeapons[ i ];
			m_numSpecialWeapons[ i ] = m_lastNumSpecialWeapons[ i ];
		}
	}
	
	public void AttemptSpecialWeaponRestock()
	{
	}
	
	public string GetEquipmentID()
	{
		return m_equipmentID;
	}
	
	public Quaternion GetCurrentCoords()
	{
		return m_currentCoords;
	}
	
	public Quaternion GetTargetCoords()
	{
		return m_targetCoords;
	}
	
	public string GetNiceName()
	{
		// Falls back to m_niceName when localisation is off or no text ID is set.
		if( BuildSettings.UseLocalisedStrings() && !string.IsNullOrEmpty(m_niceNameTextID))
		{
			return Localization.instance.Get( m_niceNameTextID );
		}
		
		return m_niceName;
	}
}
