/*
 * Sets up each scenario's starting state and then schedules protection-mission signups as game
 * time passes. At scenario start it tops credits up to a minimum, resets the signup index, sets
 * the doomsday time and starts every epicentre and potential-outbreak component under this object.
 * On each time lapse with no outbreaking locations, the next signup entry is compared against
 * hours passed. When it is due, candidate cities are gathered into a reused scratch list by their
 * distance from infection and handed to the protection-mission controller. The signup index is
 * stored with the player profile, while the tweak values are stored under their own path.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobalOutbreakState : MonoBehaviour
{
	[System.Serializable]
	public class ProtectionMissionParams
	{
		public float m_hourToTrigger;
		public int m_nodeDistance;
	}

	public float m_enemyProgressionMin;
	public float m_enemyProgressionMax = 1.0f;

	public int m_minimumStartCredits = 500;
	public int m_doomsDayHours = 2;
	/// <summary>
	/// Entries are checked strictly in list order, so a later entry is never considered until every
	/// earlier one has been advanced past.
	/// </summary>
	public List<ProtectionMissionParams> m_protectionSignups = new List<ProtectionMissionParams>(16);

	/// <summary>
	/// Position in m_protectionSignups of the next entry to try; reset to 0 at scenario start and
	/// saved with the profile so a reload resumes the schedule.
	/// </summary>
	private int m_nextProtectionMissionIndex = 0;
	/// <summary>
	/// Shared buffer for candidate cities, cleared before each fill so one list is reused across
	/// time lapses.
	/// </summary>
	private List<GlobeLocationData> m_locationsScratch = new List<GlobeLocationData>(256);



	// Use this for initialization
	private void OnEnable()
	{
		SigslotController.RegisterSlot(this, "OnDoomsday");
		SetInfectionParams();
	}

	private void OnDisable()
	{
		SigslotController.UnRegisterSlot( this, "OnDoomsday" );		
	}

	private void OnDestroy()
	{
		
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("GlobalOutbreakState");
		{
			profile.SerialiseValue("m_minimumStartCredits", ref m_minimumStartCredits);
			profile.SerialiseValue("m_doomsDayHours", ref m_doomsDayHours);
			profile.SerialiseValue("m_protectionSignups", ref m_protectionSignups);
		}
		profile.PopPath();	
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("GlobalOutbreakState");
		{
			profile.SerialiseValue("m_minimumStartCredits", ref m_minimumStartCredits);
			profile.SerialiseValue("m_doomsDayHours", ref m_doomsDayHours);
			profile.SerialiseValue("m_protectionSignups", ref m_protectionSignups);
		}
		profile.PopPath();		
	}

	private void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_nextProtectionMissionIndex", ref m_nextProtectionMissionIndex);
	}
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_nextProtectionMissionIndex", ref m_nextProtectionMissionIndex);
	
		// Re-applies the progression range after loading.
		SetInfectionParams();
	}
	
	void OnProfileUpdated()
	{
	}

	void SetInfectionParams()
	{
		if(CurrentMissionSetup.Instance() != null)
		{
			CurrentMissionSetup.Instance().SetEnemyProgression(m_enemyProgressionMin, m_enemyProgressionMax);
		}
	}

	private void OnStartScenario()
	{	
		int pts = PlayerData15.Instance().GetNumCredits();
		// Example: 320 credits with a minimum of 500 awards 180; balances at or above the minimum
		// are left unchanged.
		if(pts < m_minimumStartCredits)
		{
			PlayerData15.Instance().AwardCredits(m_minimumStartCredits - pts);
		}
		m_nextProtectionMissionIndex = 0;

		TimeData.Instance().SetDoomsdayTime(m_doomsDayHours);		

		// Passing true also finds components on inactive children.
		StageStartEpicentre[] epicenteres = gameObject.GetComponentsInChildren<StageStartEpicentre>(true);
		foreach(StageStartEpicentre epi in epicenteres)
		{
			epi.StartEpicentre();
		}
		
		StageStartPotentialOutbreak[] outbreaks = gameObject.GetComponentsInChildren<StageStartPotentialOutbreak>(true);
		foreach(StageStartPotentialOutbreak o in outbreaks)
		{
			o.StartPotentialOutbreak();
		}
	}

	private void OnDoomsday()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("DoomsdayScreen");		
	}

	private void OnApplyTimeLapse(float dt)
	{
		// Signups wait while any location is outbreaking, so an overdue entry fires on the first
		// lapse after outbreaks clear.
		if(OutbreakDataController.Instance().GetNumOutbreakingLocations() == 0)
		{
			TimeData timeData = TimeData.Instance();
			
			float hoursPassed = MathUtils.SecondsToHours(timeData.GetTimePassed());			

			if(m_nextProtectionMissionIndex < m_protectionSignups.Count)
			{
				if(hoursPassed > m_protectionSignups[m_nextProtectionMissionIndex].m_hourToTrigger)
				{
					m_locationsScratch.Clear();
					AddCitiesAtNodeDistanceFromInfection(m_protectionSignups[m_nextProtectionMissionIndex].m_nodeDistance, ref m_locationsScratch);
										
					// On success the schedule advances. On failure the entry is retried 0.1 hours
					// later if the following entry is still more than a quarter hour away;
					// otherwise it is skipped. Example: with the next entry at 10h, a failure at
					// 9.5h retries, and a failure at 9.8h skips.
					if(GlobeProtectionMissionDataController.Instance().CreateSignup(ref m_locationsScratch))
					{
						m_nextProtectionMissionIndex++;	
					}
					else if (m_nextProtectionMissionIndex + 1 < m_protectionSignups.Count 
					         && hoursPassed < m_protectionSignups[m_nextProtectionMissionIndex + 1].m_hourToTrigger - 0.25f)
					{				
						// No possible citiess to protect, retry soon
						m_protectionSignups[m_nextProtectionMissionIndex].m_hourToTrigger += 0.1f;
					}
					else
					{
						// The last entry, or one too close to its successor, is dropped after a
						// single failed attempt.
						m_nextProtectionMissionIndex++;
					}
		        }
			}
		}
	}

	/// <summary>
	/// Appends to citiesOut without clearing it. Only the positive branch checks for duplicates,
	/// and any distance above 1 behaves like 1, giving only direct links of infected or
	/// outbreak-waiting cities.
	/// </summary>
	void AddCitiesAtNodeDistanceFromInfection(int nodeDistance, ref List<GlobeLocationData> citiesOut)
	{
		// -1 for infected cities surrounded by infection
		// 0 for infected cities adjacent to non infected
		// 1+ for non infected cities adjacent to infection
		
		List<GlobeLocationData> locations = GlobeDataController.Instance().GetLocations();
		
		if(nodeDistance < 0)
		{
			foreach(GlobeLocationData g in locations)
			{
				if(g.IsInfected() && !g.IsAnyLinkedLocationUnInfected())
				{
					citiesOut.Add(g);
				}
			}
		}
		else if(nodeDistance == 0)
		{
			foreach(GlobeLocationData g in locations)
			{
				if(g.IsInfected() && g.IsAnyLinkedLocationUnInfected() )
				{
					citiesOut.Add(g);
				}
			}
		}
		else
		{
			foreach(GlobeLocationData g in locations)
			{
				// Cities with a waiting outbreak count as sources and are never added as targets.
				if(g.IsInfected() || g.IsOutbreakWaiting())
				{
					for(int i = 0; i < g.GetNumLinksA(); ++i)
					{
						GlobeLocationData link = g.GetLinkedLocationA(i);
						// The Contains check keeps a city linked to several sources from being
						// listed twice.
						if(!link.IsInfected() && !link.IsOutbreakWaiting() && !citiesOut.Contains(link))
						{
							citiesOut.Add(link);
						}
					}

					for(int i = 0; i < g.GetNumLinksB(); ++i)
					{
						GlobeLocationData link = g.GetLinkedLocationB(i);
						if(!link.IsInfected() && !link.IsOutbreakWaiting() && !citiesOut.Contains(link))
						{
							citiesOut.Add(link);
						}
					}
				}
			}
		}
	}
}
