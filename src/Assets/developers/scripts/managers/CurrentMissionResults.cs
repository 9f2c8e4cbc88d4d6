// What a mission hands to the results screen: each soldier's health and XP at the end, the mode's results, the pickups
// collected and whether the team got out. ApplyResults puts them into the soldiers (health, or killed), the globe (the
// mode's results, OnMissionFinished) and the player's wallet (pickups, and the mission rewards when not failed).
using UnityEngine;
using System.Collections.Generic;

public class CurrentMissionResults : MonoBehaviour
{
	public class SoldierResult
	{
		public SoldierData	m_soldier;
		public float		m_health;		// at the end; 0 or less is down (the results screen may revive or abandon him)
		public float		m_startHealth;
		public int			m_xp;
	}

	public List<SoldierResult>	m_soldierResults = new List<SoldierResult>(4);
	public ModeResults			m_modeResults;
	public bool					m_teamExtracted;

	private int		m_numCreditsPickups;
	private int		m_numCalbemexPickups;
	private int		m_numResearchPickups;
	private int		m_numWarPointsPickups;
	private bool	m_resultsApplied;

	private static CurrentMissionResults g_instance = null;

	public static CurrentMissionResults Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void Clear()
	{
		m_soldierResults.Clear();
		m_modeResults = null;
		m_teamExtracted = false;
		m_resultsApplied = false;
		ClearPickups();
	}

	private void ClearPickups()
	{
		m_numCreditsPickups = 0;
		m_numCalbemexPickups = 0;
		m_numResearchPickups = 0;
		m_numWarPointsPickups = 0;
	}

	// Called by the mode as the mission ends, while its level is still loaded: takes the squad's health and shares the
	// XP collected between the soldiers by the damage each did to the enemy.
	public void MissionFinished( ModeResults modeResults, bool teamExtracted )
	{
		m_modeResults = modeResults;
		m_teamExtracted = teamExtracted;
		m_resultsApplied = false;
		m_soldierResults.Clear();

		LocalSoldierController soldiers = LocalSoldierController.Instance();
		if ( soldiers == null )
		{
			return;
		}

		int numSoldiers = soldiers.GetNumSoldiers();
		int totalXP = PlayerScore.Instance() != null ? PlayerScore.Instance().GetCollectedXP() : 0;
		float totalDamage = 0.0f;
		for ( int i = 0; i < numSoldiers; ++i )
		{
			totalDamage += Mathf.Max( soldiers.GetSoldier( i ).GetTotalDamageCausedToEnemies(), 0.0f );
		}

		for ( int i = 0; i < numSoldiers; ++i )
		{
			LocalPlayer player = soldiers.GetSoldier( i );
			SoldierData soldier = player.GetSoldierData();
			if ( soldier == null )
			{
				continue;
			}

			float share = totalDamage > 0.0f ? Mathf.Max( player.GetTotalDamageCausedToEnemies(), 0.0f ) / totalDamage : 1.0f / numSoldiers;
			Health health = soldiers.GetSoldierHealth( i );
			float endHealth = health != null ? health.GetHealth() : soldier.GetHealth();

			AddSoldierResult( soldier, endHealth, Mathf.RoundToInt( totalXP * share ), soldier.GetNumEnemiesKilled() );
		}
	}

	public void AddSoldierResult( SoldierData soldier, float health, int xp, int numKills )
	{
		SoldierResult result = new SoldierResult();
		result.m_soldier = soldier;
		result.m_health = health;
		result.m_startHealth = soldier.GetHealth();
		result.m_xp = xp;
		m_soldierResults.Add( result );
	}

	public int GetNumSoldiers()
	{
		return m_soldierResults.Count;
	}

	// Health lost by the whole squad (each soldier from his health going in to no less than 0).
	public float GetSoldierHealthLoss()
	{
		float loss = 0.0f;
		foreach ( SoldierResult result in m_soldierResults )
		{
			loss += Mathf.Max( result.m_startHealth - Mathf.Max( result.m_health, 0.0f ), 0.0f );
		}
		return loss;
	}

	private bool IsUnlockMission()
	{
		return CurrentMissionSetup.Instance() != null && CurrentMissionSetup.Instance().IsUnlockMission();
	}

	public bool IsSuccess()
	{
		return m_modeResults != null && m_teamExtracted && m_modeResults.GetResult( IsUnlockMission() ) != eModeResult.FAILED;
	}

	//-------------------------------------------------------------
	// Pickups

	public void OnCreditsPickup()		{ ++m_numCreditsPickups; }
	public void OnCalbemexPickup()		{ ++m_numCalbemexPickups; }
	public void OnResearchPickup()		{ ++m_numResearchPickups; }
	public void OnWarPointsPickup()		{ ++m_numWarPointsPickups; }

	public bool HasPickedUpReward()
	{
		return m_numCreditsPickups > 0 || m_numCalbemexPickups > 0 || m_numResearchPickups > 0 || m_numWarPointsPickups > 0;
	}

	public int GetPickupCredits()
	{
		return MetaGameParams.Instance() != null ? m_numCreditsPickups * MetaGameParams.Instance().m_creditsPerPickup : 0;
	}

	public int GetPickupCalbemex()
	{
		return m_numCalbemexPickups;
	}

	public int GetPickupResearchPoints()
	{
		return ResearchPot.Instance() != null ? m_numResearchPickups * ResearchPot.Instance().m_researchPointsPerPickup : 0;
	}

	//-------------------------------------------------------------
	// Applying, once, when the results screen is left

	public void ApplyResults()
	{
		if ( m_resultsApplied )
		{
			return;
		}
		m_resultsApplied = true;

		ApplySoldierResults();

		if ( m_modeResults != null )
		{
			m_modeResults.ApplyResults( m_teamExtracted );
		}

		ApplyRewards();

		CurrentMissionSetup missionSetup = CurrentMissionSetup.Instance();
		if ( missionSetup != null )
		{
			if ( GlobeDataController.Instance() != null )
			{
				GlobeLocationData location = missionSetup.GetLocation();
				if ( location != null )
				{
					location.MissionFinished();
				}
			}
			missionSetup.Finish();
		}

		ClearPickups();
	}

	// Soldiers down at the end (not revived on the results screen) are killed, unless premium; the rest keep their health.
	private void ApplySoldierResults()
	{
		foreach ( SoldierResult result in m_soldierResults )
		{
			SoldierData soldier = result.m_soldier;
			if ( soldier == null )
			{
				continue;
			}

			if ( result.m_health <= 0.0f )
			{
				soldier.KillSoldier();
				if ( soldier.IsDead() )
				{
					if ( SoldierRoster.Instance() != null )
					{
						SoldierRoster.Instance().SoldierKilled( soldier );
					}
					continue;
				}
			}
			soldier.MissionFinished( Mathf.Clamp01( result.m_health ) );
		}
	}

	private void ApplyRewards()
	{
		PlayerData15 playerData = PlayerData15.Instance();
		if ( playerData == null )
		{
			return;
		}

		int credits = GetPickupCredits();
		int researchPoints = GetPickupResearchPoints();
		int calbemex = GetPickupCalbemex();
		int warPoints = WarPointParams.Instance() != null ? m_numWarPointsPickups * WarPointParams.Instance().m_warPointsPerPickup : 0;

		// The mission's own rewards, scaled by how much of the mode was done, unless the mode failed.
		CurrentMissionSetup missionSetup = CurrentMissionSetup.Instance();
		bool failed = m_modeResults == null || m_modeResults.GetResult( IsUnlockMission() ) == eModeResult.FAILED;
		if ( !failed && missionSetup != null && missionSetup.m_rewards != null )
		{
			MissionRewards rewards = new MissionRewards( missionSetup.m_rewards, Mathf.Clamp01( m_modeResults.GetRewardPercentage() ) );
			credits += rewards.m_credits;
			researchPoints += rewards.m_researchPoints;
			if ( rewards.m_zomberries > 0 )
			{
				playerData.AwardZomberries( rewards.m_zomberries, "Mission Reward" );
			}
			EquipmentDatabase database = EquipmentDatabase.Instance();
			if ( !string.IsNullOrEmpty( rewards.m_equipmentUnlock ) && database != null && !database.IsOwned( rewards.m_equipmentUnlock ) )
			{
				Equipment equipment = database.FindEquipment( rewards.m_equipmentUnlock );
				if ( equipment != null )
				{
					database.MakeOwned( equipment );
				}
			}
		}

		if ( credits > 0 )
		{
			playerData.AwardCredits( credits );
		}
		if ( researchPoints > 0 )
		{
			playerData.AwardResearchPoints( researchPoints );
		}
		if ( calbemex > 0 )
		{
			playerData.AwardZomberries( calbemex, "Mission Pickup" );
		}
		if ( warPoints > 0 )
		{
			playerData.AwardPoints( warPoints );
		}
	}
}
