/*
 * Holds one soldier's persistent state: name and id, level, five stat child components, location,
 * health, XP, weapons and grenades. SaveToProfile and LoadFromProfile go through the same keys in
 * the same order, then descend into each stat under a path made from the id and the stat type.
 * Init sets up a new recruit and spreads its starting level across the stats. Location moves from
 * AT_HQ or AT_BASE to ASSIGNED_TO_HELICOPTER, then ON_MISSION, and back through
 * AssignToHelicopter, SendToMission, ReturnedToBase and SendToHQ. The private handlers have no
 * callers here and are reached by name, the same way OnApplyTimeLapse is forwarded to children.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierData : MonoBehaviour
{
	private string m_name = string.Empty;
	private int m_level = 1;
	private int m_id = -1;
	private int m_outpostLocationID = -1;
	private int m_modelId = 1;
	/// <summary>
	/// -1 means not premium, 0 means the premium missions are used up, and a positive value is the
	/// number of missions left; IsPremium, IsPremiumFinished and MissionFinished read it that way.
	/// </summary>
	private int m_premiumMissions = -1;
	private bool m_higherLevelledRecruit = false;

	/// <summary>
	/// Indexed by casting eSoldierStat to int, so slot i holds the stat whose enum value is i;
	/// Awake fills every slot.
	/// </summary>
	private SoldierStat[] m_stats = new SoldierStat[5];

	/// <summary>
	/// INVALID means no stat is being trained; IsTraining and HasStatSelectedForTraining both test
	/// against it.
	/// </summary>
	private eSoldierStat m_upgradingStat = eSoldierStat.INVALID;
	private float m_trainingTime = 0.0f;

	private double m_lastHealTime = -1.0;	// Cached here so that healing progress is accurately kept even while the game is not running.
	/// <summary>
	/// Fraction from 0 to 1, where 1 is fully healed; below 1 while at base, at HQ or on a
	/// helicopter counts as healing.
	/// </summary>
	private float m_health = 1.0f;

	private eSoldierLocation m_location = eSoldierLocation.AT_BASE;

	private SecureInt m_xpAvailable = 0;
	private bool m_isDead = false;
	private int m_totalXPSpent = 0;

	/// <summary>
	/// -1 means no helicopter; SendToHQ puts it back to -1.
	/// </summary>
	private int m_helicopterID = -1;
	private int m_numEnemiesKilled = 0;

	private string m_primaryWeapon = "MP5";
	private string m_secondaryWeapon = "G18";
	private List<string> m_ownedEquipment = new List<string>(16);	///< All guns this soldier owns.
	/// <summary>
	/// Names bought during the current scenario, kept so OnQuitScenario can take them back;
	/// OnScenarioComplete clears it to make the purchases permanent.
	/// </summary>
	private List<string> m_ownedEquipmentBoughtInStage = new List<string>(16);

	private string m_defaultGrenade = "StandardGrenade";	///< The default type for this soldier
	private string m_grenade = "StandardGrenade";	///< The current type for this soldier
	private SecureInt m_numGrenades = 2;	///< The number of grenades they have for the current scenario.
	/// <summary>
	/// Init sets it true and OnScenarioComplete sets it false; quitting while it is still true
	/// reports the soldier to the roster as killed.
	/// </summary>
	private bool m_recruitedInStage = true;

	private void Awake()
	{
		for ( int i = 0; i < m_stats.Length; ++i )
		{
			// Finds each stat by a child object named after the enum value's ToString, so the
			// child names must match the enum names exactly.
			m_stats[i] = GameObjectUtils.GetChildComponent<SoldierStat>( transform, ((eSoldierStat)i).ToString() );
		}

		// The starting loadout matches the default weapon and grenade fields, so the fallback
		// search in OnQuitScenario can always find something it owned from the start.
		m_ownedEquipment.Add( "StandardGrenade" );
		m_ownedEquipment.Add( "MP5" );
		m_ownedEquipment.Add( "G18" );
	}

	/// <summary>
	/// Keys and order must stay in step with LoadFromProfile; the helicopter id is stored under the
	/// key m_helicopterIndex, and renaming a key loses that value from older profiles.
	/// </summary>
	public void SaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_name", ref m_name );
		profile.SerialiseValue( "m_level", ref m_level );
		profile.SerialiseValue( "m_id", ref m_id );
		profile.SerialiseValue( "m_outpostLocationID", ref m_outpostLocationID );
		profile.SerialiseValue( "m_higherLevelledRecruit", ref m_higherLevelledRecruit );
		profile.SerialiseValue( "m_premiumMissions", ref m_premiumMissions );
		profile.SerialiseValue( "m_recruitedInStage", ref m_recruitedInStage );

		profile.SerialiseValue<eSoldierStat>( "m_upgradingStat", ref m_upgradingStat );
		profile.SerialiseValue( "m_trainingTime", ref m_trainingTime );

		profile.SerialiseValue( "m_lastHealTime", ref m_lastHealTime );
		profile.SerialiseValue( "m_health", ref m_health );
		profile.SerialiseValue<eSoldierLocation>( "m_location", ref m_location );

		profile.SerialiseValue( "m_xpAvailable", ref m_xpAvailable );
		profile.SerialiseValue( "m_totalXPSpent", ref m_totalXPSpent );

		profile.SerialiseValue( "m_helicopterIndex", ref m_helicopterID );

		profile.SerialiseValue( "m_primaryWeapon", ref m_primaryWeapon );
		profile.SerialiseValue( "m_secondaryWeapon", ref m_secondaryWeapon );
		profile.SerialiseValue( "m_defaultGrenade", ref m_defaultGrenade );
		profile.SerialiseValue( "m_grenade", ref m_grenade );
		profile.SerialiseValue( "m_numGrenades", ref m_numGrenades );

		profile.SerialiseValue( "m_numEnemiesKilled", ref m_numEnemiesKilled );

		profile.SerialiseValue( "m_ownedEquipment", ref m_ownedEquipment );
		profile.SerialiseValue( "m_ownedEquipmentBoughtInStage", ref m_ownedEquipmentBoughtInStage );

		profile.SerialiseValue( "m_modelId", ref m_modelId );

		profile.SerialiseValue( "m_isDead", ref m_isDead );

		foreach ( SoldierStat stat in m_stats )
		{
			// The path joins the id and the stat type name, for example id 7 gives "7" plus the
			// name. Loading reads m_id before its own loop, so it rebuilds the same path.
			profile.PushPath( m_id + stat.m_type.ToString() );
			stat.SaveToProfile( profile );
			profile.PopPath();
		}
	}

	/// <summary>
	/// Awake must already have filled m_stats, because the loop at the end calls into every
	/// element.
	/// </summary>
	public void LoadFromProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_name", ref m_name );
		profile.SerialiseValue( "m_level", ref m_level );
		profile.SerialiseValue( "m_id", ref m_id );
		profile.SerialiseValue( "m_outpostLocationID", ref m_outpostLocationID );
		profile.SerialiseValue( "m_higherLevelledRecruit", ref m_higherLevelledRecruit );
		profile.SerialiseValue( "m_premiumMissions", ref m_premiumMissions );
		profile.SerialiseValue( "m_recruitedInStage", ref m_recruitedInStage );

		profile.SerialiseValue( "m_upgradingStat", ref m_upgradingStat );
		profile.SerialiseValue( "m_trainingTime", ref m_trainingTime );

		profile.SerialiseValue( "m_lastHealTime", ref m_lastHealTime );
		profile.SerialiseValue( "m_health", ref m_health );
		profile.SerialiseValue( "m_location", ref m_location );

		profile.SerialiseValue( "m_xpAvailable", ref m_xpAvailable );
		profile.SerialiseValue( "m_totalXPSpent", ref m_totalXPSpent );

		profile.SerialiseValue( "m_helicopterIndex", ref m_helicopterID );
		
		profile.SerialiseValue( "m_primaryWeapon", ref m_primaryWeapon );
		profile.SerialiseValue( "m_secondaryWeapon", ref m_secondaryWeapon );
		profile.SerialiseValue( "m_defaultGrenade", ref m_defaultGrenade );
		profile.SerialiseValue( "m_grenade", ref m_grenade );
		profile.SerialiseValue( "m_numGrenades", ref m_numGrenades );

		profile.SerialiseValue( "m_numEnemiesKilled", ref m_numEnemiesKilled );

		profile.SerialiseValue( "m_ownedEquipment", ref m_ownedEquipment );
		profile.SerialiseValue( "m_ownedEquipmentBoughtInStage", ref m_ownedEquipmentBoughtInStage );

		profile.SerialiseValue( "m_modelId", ref m_modelId );

		profile.SerialiseValue( "m_isDead", ref m_isDead );

		foreach ( SoldierStat stat in m_stats )
		{
			profile.PushPath( m_id + stat.m_type.ToString() );
			stat.LoadFromProfile( profile );
			profile.PopPath();
		}
	}

	/// <summary>
	/// startLevel is also used as the total of all stat levels, so m_level equals the sum of the
	/// stat levels whenever startLevel is above 0.
	/// </summary>
	public void Init( string name, int id, int startLevel, int outpostLocationID )
	{
		m_name = name;
		m_id = id;
		m_level = startLevel;
		m_outpostLocationID = outpostLocationID;

		m_isDead = false;
		m_recruitedInStage = true;
		// The int overload of Random.Range excludes the upper bound, so the model id is 1, 2 or 3.
		m_modelId = Random.Range( 1, 4 );

		// An outpost id of -1 means the soldier has no outpost and starts at HQ.
		if ( m_outpostLocationID == -1 )
		{
			m_location = eSoldierLocation.AT_HQ;
		}
		else
		{
			m_location = eSoldierLocation.AT_BASE;
		}

		if ( startLevel > 0 )
		{
			// Example with 5 stats: a startLevel of 12 gives 12/5=2, minus 1 is 1, so every stat
			// starts at 1 and the remainder is 7. A startLevel of 3 gives 0, minus 1 is -1,
			// clamped to 0, so the remainder is 3.
			int unsplitLevel = startLevel / m_stats.Length;
			--unsplitLevel;
			unsplitLevel = Mathf.Max( 0, unsplitLevel );
			int remainder = startLevel - ( unsplitLevel * m_stats.Length );
			for ( int i = 0; i < m_stats.Length; ++i )
			{
				m_stats[i].SetLevel( unsplitLevel );
			}

			while ( remainder > 0 )
			{
				// The upper bound is exclusive, so any of the five stats can be picked, and the
				// same stat can be picked several times.
				int statUpgradeIndex = Random.Range( 0, m_stats.Length );
				m_stats[statUpgradeIndex].SetLevel( m_stats[statUpgradeIndex].GetLevel() + 1 );
				--remainder;
			}
		}
	}

	/// <summary>
	/// Commits the scenario: the purchases made in it stay owned, and the soldier no longer counts
	/// as a fresh recruit.
	/// </summary>
	private void OnScenarioComplete()
	{
		m_recruitedInStage = false;
		m_ownedEquipmentBoughtInStage.Clear();
	}

	/// <summary>
	/// Rolls the scenario back: a soldier recruited in it is removed through the roster, and any
	/// other soldier loses the equipment bought in it.
	/// </summary>
	private void OnQuitScenario()
	{
		if ( m_recruitedInStage )
		{
			SoldierRoster.Instance().SoldierKilled( this );
		}
		else
		{
			foreach ( string name in m_ownedEquipmentBoughtInStage )
			{
				// List.Remove drops only the first matching entry, one for each recorded purchase.
				m_ownedEquipment.Remove( name );
			}
			m_ownedEquipmentBoughtInStage.Clear();

			// If the equipped primary was taken back, the search runs from the end of the list, so
			// the most recently added primary that is still owned gets equipped; if none is found,
			// the name stays as it was.
			if ( !m_ownedEquipment.Contains( m_primaryWeapon ) )
			{
				for ( int i = ( m_ownedEquipment.Count - 1 ); i >= 0; --i )
				{
					Equipment equipment = EquipmentDatabase.Instance().FindEquipment( m_ownedEquipment[i] );
					if ( equipment.m_type == Equipment.eType.PRIMARY )
					{
						m_primaryWeapon = equipment.name;
						break;
					}
				}
			}
			// Same fallback for the secondary weapon, using SECONDARY entries.
			if ( !m_ownedEquipment.Contains( m_secondaryWeapon ) )
			{
				for ( int i = ( m_ownedEquipment.Count - 1 ); i >= 0; --i )
				{
					Equipment equipment = EquipmentDatabase.Instance().FindEquipment( m_ownedEquipment[i] );
					if ( equipment.m_type == Equipment.eType.SECONDARY )
					{
						m_secondaryWeapon = equipment.name;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Setting a premium count also marks the soldier as a higher-levelled recruit.
	/// </summary>
	public void SetPremiumMissions( int numMissions )
	{
		m_premiumMissions = numMissions;
		m_higherLevelledRecruit = true;
	}

	/// <summary>
	/// Adds straight to the counter and does not change the higher-levelled flag, unlike
	/// SetPremiumMissions.
	/// </summary>
	public void AddPremiumMissions( int numMissions )
	{
		m_premiumMissions += numMissions;
	}

	public bool IsPremium()
	{
		return m_premiumMissions >= 0;
	}

	public bool IsPremiumFinished()
	{
		return m_premiumMissions == 0;
	}

	public void SetHigherLevelledRecruit()
	{
		m_higherLevelledRecruit = true;
	}
	
	public void SetNotHigherLevelledRecruit()
	{
		m_higherLevelledRecruit = false;
	}

	public bool IsHigherLevelledRecruit()
	{
		return m_higherLevelledRecruit;
	}

	public int GetOutpostLocationID()
	{
		return m_outpostLocationID;
	}

	/// <summary>
	/// Healing uses wall-clock seconds since m_lastHealTime, not dt, so time spent outside the game
	/// counts. Example: 600 seconds to heal and 150 seconds elapsed adds 0.25. The timestamp is
	/// updated before health is added, so the next call counts from now.
	/// </summary>
	private void OnApplyTimeLapse( float dt )
	{
		if ( IsHealing() )
		{
			double timeElapsed = CurrentTime.GetCurrentTimeInSeconds() - m_lastHealTime;
			m_lastHealTime = CurrentTime.GetCurrentTimeInSeconds();
			m_health += (float)timeElapsed / MetaGameParams.Instance().GetSecondsToHeal();
			if ( m_health >= 1.0f )
			{
				// Clamps health to exactly 1 once it reaches or passes full.
				InstantFinishHealing();
			}
		}

		// Forwards the same message and dt to child objects, such as the stat components, whether
		// or not healing happened.
		GameObjectUtils.SendMessageToChildren( transform, "OnApplyTimeLapse", dt, true );
	}

	public string GetName()
	{
		return m_name;
	}

	public int GetID()
	{
		return m_id;
	}
	
	public int GetModelID()
	{
		return m_modelId;
	}

	public void SetModelID( int modelId )
	{
		m_modelId = modelId;
	}

	/// <summary>
	/// Premium soldiers always use model level 1. Otherwise the thresholds are fractions of the
	/// total stat maximum. Example: with a maximum of 40, level 30 or more gives 4, 20 to 29 gives
	/// 3, 4 to 19 gives 2, and below 4 gives 1.
	/// </summary>
	public int GetModelLevel()
	{
		if ( IsPremium() )
		{
			return 1;
		}
		else
		{
			int maxLevel = GetMaxLevel();
			if ( (float)m_level >= 0.75f * maxLevel )
			{
				return 4;
			}
			else if ( (float)m_level >= 0.50f * maxLevel )
			{
				return 3;
			}
			else if ( m_level >= 4 )
			{
				return 2;
			}
			else
			{
				return 1;
			}
		}
	}

	public int GetLevel()
	{
		return m_level;
	}
	
	/// <summary>
	/// Sum of every stat's maximum level, which is the highest value the soldier level can reach
	/// through training.
	/// </summary>
	public int GetMaxLevel()
	{
		int maxLevel = 0;
		for ( int i = 0; i < m_stats.Length; ++i )
		{
			maxLevel += m_stats[i].GetMaxLevel();
		}

		return maxLevel;
	}

	public void AddKilledEnemy()
	{
		++m_numEnemiesKilled;
	}

	public int GetNumEnemiesKilled()
	{
		return m_numEnemiesKilled;
	}

	public void InstantFinishHealing()
	{
		m_health = 1.0f;
	}

	public eSoldierLocation GetLocation()
	{
		return m_location;
	}

	public string GetDisplayState()
	{
		switch ( m_location )
		{
		case eSoldierLocation.AT_HQ:
			if ( BuildSettings.UseLocalisedStrings() )
			{
				return Localization.instance.Get( "TEXT_Soldier_At_HQ" );
			}
			else
			{
				return "AT HQ";
			}
		// AT_BASE shows the same HQ text as AT_HQ.
		case eSoldierLocation.AT_BASE:
			if ( BuildSettings.UseLocalisedStrings() )
			{
				return Localization.instance.Get( "TEXT_Soldier_At_HQ" );
			}
			else
			{
				return "AT HQ";
			}
		case eSoldierLocation.ON_MISSION:
			if ( BuildSettings.UseLocalisedStrings() )
			{
				return Localization.instance.Get( "TEXT_Soldier_On_Mission" );
			}
			else
			{
				return "ON MISSION";
			}
		case eSoldierLocation.ASSIGNED_TO_HELICOPTER:
			if ( BuildSettings.UseLocalisedStrings() )
			{
				return Localization.instance.Get( "TEXT_Soldier_Assigned" );
			}
			else
			{
				return "ASSIGNED";
			}
		default:
			Debug.LogError( "Invalid State " + m_location );
			return "INVALID";
		}
	}

	public float GetHealth()
	{
		return m_health;
	}

	public bool IsHealing()
	{
		return IsAtBaseOrHQ() && m_health < 1.0f;
	}

	public void SetHealth( float health )
	{
		m_health = health;
	}
	
	/// <summary>
	/// Counts down only while positive, so -1 stays non-premium and 0 stays finished.
	/// </summary>
	public void MissionFinished( float health )
	{
		m_health = health;
		if ( m_premiumMissions > 0 )
		{
			--m_premiumMissions;
		}
	}

	public bool IsAssignedToHelicopter( int helicopterIndex )
	{
		return m_helicopterID == helicopterIndex;
	}

	/// <summary>
	/// Example: health 0.4 with 600 seconds to heal gives 360 seconds.
	/// </summary>
	public float GetTimeToHeal()
	{
		return ( 1.0f - m_health ) * MetaGameParams.Instance().GetSecondsToHeal();
	}

	public int GetTotalXPSpent()
	{
		return m_totalXPSpent;
	}

	public int GetAvailableXP()
	{
		return (int)m_xpAvailable;
	}

	/// <summary>
	/// The boost is floored and added on top of the base amount. Example: 25 XP with a 0.5 boost
	/// adds 12 more, 37 in total, and the signal carries 12; a boost that floors to 0 sends no
	/// signal.
	/// </summary>
	public void AwardXP( int num )
	{
		m_xpAvailable += num;

		int boostAmount = Mathf.FloorToInt( num * PlayerData15.Instance().GetBoostAmount( PlayerData15.eBoostType.XP ) );
		if ( boostAmount > 0 )
		{
			m_xpAvailable += boostAmount;
			object[] boostedValue = new object[]{ boostAmount };
			SigslotController.SendSignal( "OnXpBoostAwarded", boostedValue );
		}
	}

	public int GetStatLevel( eSoldierStat stat )
	{
		return m_stats[(int)stat].GetLevel();
	}

	public int GetMaxStatLevel( eSoldierStat stat )
	{
		return m_stats[(int)stat].GetMaxLevel();
	}

	public SoldierStat GetStat( eSoldierStat stat )
	{
		return m_stats[(int)stat];
	}

	public eSoldierStat GetUpgradingStat()
	{
		return m_upgradingStat;
	}

	public bool HasAvailableUpgrade()
	{
		for ( int i = 0; i < m_stats.Length; ++i )
		{
			if ( m_stats[i].IsUpgradable() && m_stats[i].CanAfford() )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A soldier assigned to a helicopter still counts as at base, so it keeps healing there.
	/// </summary>
	public bool IsAtBaseOrHQ()
	{
		return m_location == eSoldierLocation.AT_BASE || m_location == eSoldierLocation.AT_HQ || m_location == eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}

	/// <summary>
	/// Unlike IsAtBaseOrHQ, this leaves out AT_HQ.
	/// </summary>
	public bool IsAtOutpost()
	{
		return m_location == eSoldierLocation.AT_BASE || m_location == eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}

	public bool IsOnMission()
	{
		return m_location == eSoldierLocation.ON_MISSION;
	}

	public bool HasStatSelectedForTraining()
	{
		return m_upgradingStat != eSoldierStat.INVALID;
	}

	public bool IsTraining()
	{
		return m_upgradingStat != eSoldierStat.INVALID;
	}

	/// <summary>
	/// Indexes m_stats with m_upgradingStat, so call it only while IsTraining is true.
	/// </summary>
	public float GetRemainingTrainingTime()
	{
		return m_stats[(int)m_upgradingStat].GetTimeToTrain() - m_trainingTime;
	}

	public float GetTrainingPercentage()
	{
		if ( IsTraining() )
		{
			return m_trainingTime / m_stats[(int)m_upgradingStat].GetTimeToTrain();
		}
		else
		{
			return 0.0f;
		}
	}

	/// <summary>
	/// Deducts the XP and then completes the upgrade at once, so m_upgradingStat is back to INVALID
	/// before this returns and m_trainingTime never builds up here.
	/// </summary>
	public void StartTraining( eSoldierStat stat, int xpSpent )
	{
		m_upgradingStat = stat;
		m_xpAvailable -= xpSpent;
		InstantFinishTraining();
	}

	public void InstantFinishTraining()
	{
		// m_upgradingStat must not be INVALID here. The cost is read before StatUpgraded runs, so
		// m_totalXPSpent records the cost of the level just bought.
		SoldierStat stat = m_stats[(int)m_upgradingStat];
		m_totalXPSpent += stat.GetUpgradeCost();
		stat.StatUpgraded();
		m_upgradingStat = eSoldierStat.INVALID;
		m_trainingTime = 0.0f;
		// One soldier level for each stat upgrade keeps m_level equal to the sum of the stat
		// levels.
		++m_level;

		object[] args = new object[]{ this };
		SigslotController.SendSignal( "OnSoldierLevelledUp", args );
	}

	/// <summary>
	/// Returns the same constant whatever the training state.
	/// </summary>
	public int GetNumZomberriesToFinishTraining()
	{
		return 10000;
	}

	public void AssignToHelicopter( int helicopterID )
	{
		// System.Diagnostics.Debug.Assert is compiled only when DEBUG is defined, so builds
		// without it do not check the starting location.
		System.Diagnostics.Debug.Assert( m_location == eSoldierLocation.AT_BASE || m_location == eSoldierLocation.AT_HQ );

		m_helicopterID = helicopterID;
		m_location = eSoldierLocation.ASSIGNED_TO_HELICOPTER;
	}

	/// <summary>
	/// Moves the soldier to AT_BASE but leaves m_helicopterID unchanged.
	/// </summary>
	public void SetOutpost( int locationID )
	{
		m_outpostLocationID = locationID;
		m_location = eSoldierLocation.AT_BASE;
	}
	
	public void SendToMission()
	{
		System.Diagnostics.Debug.Assert( ( m_location == eSoldierLocation.AT_BASE ) || ( m_location == eSoldierLocation.ASSIGNED_TO_HELICOPTER ) || ( m_location == eSoldierLocation.AT_HQ ) );
		m_location = eSoldierLocation.ON_MISSION;
	}

	public void Killed()
	{
		m_isDead = true;
	}

	public int GetHelicopterID()
	{
		return m_helicopterID;
	}

	/// <summary>
	/// Stamping the heal time here makes OnApplyTimeLapse count healing from the moment of return.
	/// </summary>
	public void ReturnedToBase()
	{
		System.Diagnostics.Debug.Assert( m_location == eSoldierLocation.ON_MISSION );
		m_location = eSoldierLocation.ASSIGNED_TO_HELICOPTER;
		m_lastHealTime = CurrentTime.GetCurrentTimeInSeconds();
	}

	public void RemoveFromHelicopter()
	{
		SendToHQ();
	}

	/// <summary>
	/// Clears both the helicopter and the outpost, which also ends any helicopter assignment.
	/// </summary>
	public void SendToHQ()
	{
		m_helicopterID = -1;
		m_outpostLocationID = -1;
		m_location = eSoldierLocation.AT_HQ;
	}

	public string GetWeapon( bool primary )
	{
		if ( primary )
		{
			return m_primaryWeapon;
		}
		else
		{
			return m_secondaryWeapon;
		}
	}

	public void SetWeapon( string gunName, bool primary )
	{
		if ( primary )
		{
			m_primaryWeapon = gunName;
		}
		else
		{
			m_secondaryWeapon = gunName;
		}
	}

	public bool IsEquipmentOwned( string gunName )
	{
		return m_ownedEquipment.Contains( gunName );
	}

	/// <summary>
	/// Recorded in both lists so that quitting the scenario can take the purchase back.
	/// </summary>
	public void BuyWeapon( string gunName )
	{
		m_ownedEquipment.Add( gunName );
		m_ownedEquipmentBoughtInStage.Add( gunName );
	}

	public string GetPrimaryWeapon()
	{
		return m_primaryWeapon;
	}

	public string GetSecondaryWeapon()
	{
		return m_secondaryWeapon;
	}

	/// <summary>
	/// Works out the count from the difficulty setting plus any bonus and does not read
	/// m_numGrenades. If the PlayerData15 instance is missing, the Unity object check fails and the
	/// bonus is 0.
	/// </summary>
	public int GetNumGrenades()
	{
		int numBonusGrenades = PlayerData15.Instance() ? PlayerData15.Instance().GetNumBonusGrenades() : 0;
		return DifficultySettings.Instance().m_numGrenadesPerSoldier + numBonusGrenades;
	}
	
	public void SetNumGrenades( int num )
	{
	}

	public void AddGrenade()
	{
	}

	public int GetNumOwnedEquipment()
	{
		return m_ownedEquipment.Count;
	}

	/// <summary>
	/// i is an index into the owned list, which starts with the three default items from Awake.
	/// </summary>
	public Equipment GetOwnedEquipment( int i )
	{
		return EquipmentDatabase.Instance().FindEquipment( m_ownedEquipment[i] );
	}

	public Equipment GetGrenadeEquipment()
	{
		return EquipmentDatabase.Instance().FindEquipment( m_grenade );
	}

	public Equipment GetDefaultGrenadeEquipment()
	{
		return EquipmentDatabase.Instance().FindEquipment( m_defaultGrenade );
	}

	public bool IsDead()
	{
		return m_isDead;
	}

	/// <summary>
	/// Premium soldiers, whose counter is 0 or more, are not marked dead here, while Killed sets
	/// the flag in every case.
	/// </summary>
	public void KillSoldier()
	{
		if ( !IsPremium() )
		{
			m_isDead = true;
		}
	}

	public void ReviveSoldier()
	{
		m_isDead = false;
	}
}
