/*
 * Manages towers on globe tower sites: the list of sites, the towers currently standing, and a
 * single timed build in progress. BuildTower starts a countdown and signals OnTowerBuilding, and
 * OnApplyTimeLapse runs the countdown down. When it ends, InstantFinishBuild creates the tower on
 * its site and records it; CancelBuilding instead signals and clears the pending build. The site
 * list is rebuilt from GlobeDataController locations of type TOWER on clear, on globe reset and at
 * scenario start. When a link becomes fully infected, one undamaged tower protecting it is damaged
 * at random, and towers and the pending build are saved to and restored from the profile.
 */
using UnityEngine;
using System.Collections.Generic;

public class TowerLocationDataController : MonoBehaviour
{
	private static TowerLocationDataController g_instance = null;
	public static TowerLocationDataController Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Sibling component fetched in Awake; every location lookup goes through it, so it must sit on
	/// the same GameObject.
	/// </summary>
	private GlobeDataController m_globeData;
	
	/// <summary>
	/// Queue of unused squad names that CreateSquadName takes from the front.
	/// </summary>
	private List<string> m_squadNames = new List<string>(64);
	private List<GlobeTowerLocationData> m_towerLocations = new List<GlobeTowerLocationData>(256);
	private List<GlobeTowerData> m_activeTowers = new List<GlobeTowerData>(256);
	/// <summary>
	/// -1 means no build is in progress; during a build it holds the seconds remaining.
	/// </summary>
	private float m_buildTimer = -1.0f;
	private int m_buildingLocationID = -1;
	private string m_buildingEquipmentID = string.Empty;

	/// <summary>
	/// Scratch list that OnLinkFullyInfected clears and reuses on each call instead of allocating a
	/// new one.
	/// </summary>
	private List<GlobeTowerHealthData> m_potentialHitTower = new List<GlobeTowerHealthData>(16);

	private void Awake()
	{
		g_instance = this;
		m_globeData = gameObject.GetComponent<GlobeDataController>();
	}

	private void Start()
	{
		SigslotController.RegisterSlot(this, "OnLinkFullyInfected");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnLinkFullyInfected");
	}

	private void OnResetProfile()
	{
		Clear();
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.AddInt("m_activeTowers.Count", m_activeTowers.Count);
		for ( int i=0 ; i<m_activeTowers.Count ; ++i )
		{
			profile.PushPath("Tower"+i);
			GlobeTowerData towerData = m_activeTowers[i];
			if ( towerData != null )
			{
				// The equipment and location IDs are written before the tower's own data, so
				// loading can rebuild the tower first and then pass the same path to it.
				profile.AddString("equipmentID", towerData.GetEquipmentID());
				profile.AddInt("locationID", towerData.GetLocationID());
				towerData.SaveToProfile(profile);
			}
			profile.PopPath();
		}
		profile.SerialiseValue("m_buildTimer", ref m_buildTimer);
		profile.SerialiseValue("m_buildingLocationID", ref m_buildingLocationID);
		profile.SerialiseValue("m_buildingEquipmentID", ref m_buildingEquipmentID);
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		// Clear resets every site and empties the active list first, so the towers loaded below
		// are not added on top of existing ones.
		Clear();
		int count = profile.GetInt("m_activeTowers.Count");
		for ( int i=0 ; i<count ; ++i )
		{
			profile.PushPath("Tower"+i);
			// -1 is used when the key is absent.
			int locationID = profile.GetInt("locationID", -1);
			string equipmentID = profile.GetString("equipmentID"); 
			Equipment equipment = EquipmentDatabase.Instance().FindEquipment(equipmentID);
			// Entries whose equipment can no longer be found are skipped, so fewer towers can be
			// loaded than were saved.
			if ( equipment != null )
			{
				GlobeTowerData towerData = InstantBuildTower(locationID, equipment);
				if ( towerData != null )
				{
					towerData.LoadFromProfile(profile);
				}
			}
			profile.PopPath();
		}
		// Restored after the towers, so a pending build resumes with its saved remaining time.
		profile.SerialiseValue("m_buildTimer", ref m_buildTimer);
		profile.SerialiseValue("m_buildingLocationID", ref m_buildingLocationID);
		profile.SerialiseValue("m_buildingEquipmentID", ref m_buildingEquipmentID);
	}

	/// <summary>
	/// Rebuilds the site list from the globe, resets each site, drops all active towers, clears the
	/// pending build and refills the squad names.
	/// </summary>
	public void Clear()
	{
		m_towerLocations.Clear();
		foreach ( var globeLocation in m_globeData.GetLocations() )
		{
			if ( globeLocation != null && globeLocation.GetLocationType() == GlobeLocationData.eLocationType.TOWER )
			{
				GlobeTowerLocationData newData = globeLocation.gameObject.GetComponent<GlobeTowerLocationData>();
				m_towerLocations.Add(newData);
			}
		}

		foreach ( var towerLocation in m_towerLocations )
		{
			towerLocation.Reset();
		}
		m_activeTowers.Clear();
		m_buildTimer = -1.0f;
		m_buildingLocationID = -1;
		m_buildingEquipmentID = string.Empty;

		PopulateSquadNames();
	}

	private void PopulateSquadNames()
	{
		m_squadNames.Clear();
		m_squadNames.Add("Alpha Squad");
		m_squadNames.Add("Team Bravo");
		m_squadNames.Add("Delta Squad");
		m_squadNames.Add("Team Echo");
		m_squadNames.Add("Foxtrot");
		m_squadNames.Add("Team Romeo");
		m_squadNames.Add("Sierra Squad");
		m_squadNames.Add("Tango Squad");
		m_squadNames.Add("Team Victor");
		m_squadNames.Add("Golden Talon");
		m_squadNames.Add("Team Spearhead");
		m_squadNames.Add("Rolling Thunder");
		m_squadNames.Add("Tiger Division");
		m_squadNames.Add("Lone Star Squadron");
		m_squadNames.Add("The Iron Ferrets");
		m_squadNames.Add("Team Golden Arrow");
		m_squadNames.Add("Team Tropic Lightning");
		m_squadNames.Add("Team Cyclone");
		m_squadNames.Add("Team Shortround");
		m_squadNames.Add("Team Red Robot");
		m_squadNames.Add("The Slippery Dingoes");
		m_squadNames.Add("Pathfinders");
		m_squadNames.Add("Team Iron Snake");
		m_squadNames.Add("Team GreyFox");
		m_squadNames.Add("Grizzly Squad");
		m_squadNames.Add("The Hellcats");
		m_squadNames.Add("The Screaming Eagles");
		m_squadNames.Add("Banshee Squad");
		m_squadNames.Add("Team Raging Bull");
		m_squadNames.Add("The Wild Stallions");
		m_squadNames.Add("Team Blackhawk");
		m_squadNames.Add("The Lucky 7's");
		m_squadNames.Add("Fury Squadron");
		m_squadNames.Add("The Guardian Angels");
		m_squadNames.Add("Romero Squad");
		m_squadNames.Add("The Evil Dead");
		m_squadNames.Add("The Angry Beavers");
		m_squadNames.Add("Armageddon Squadron");
		m_squadNames.Add("The Musketeers");
		m_squadNames.Add("Error 404");
	}


	/// <summary>
	/// Hands out names in list order, each once; after 40 calls without a Clear the list is
	/// refilled, so the 41st call returns Alpha Squad again.
	/// </summary>
	public string CreateSquadName()
	{
		if ( m_squadNames.Count == 0 )
		{
			PopulateSquadNames();
		}

		string ret = m_squadNames[0];
		m_squadNames.RemoveAt(0);
		return ret;
	}

	/// <summary>
	/// Uses &gt; 0 while OnApplyTimeLapse counts down while the timer is &gt;= 0, so a timer of
	/// exactly 0 is not reported as building but still finishes on the next time lapse.
	/// </summary>
	public bool IsBuilding()
	{
		return (m_buildTimer > 0);
	}

	public GlobeTowerLocationData GetBuildLocation()
	{
		return GetTowerLocation(m_buildingLocationID);
	}

	public float GetBuildTimeRemaining()
	{
		return m_buildTimer;
	}

	public int GetNumActiveTowers()
	{
		return m_activeTowers.Count;
	}

	public List<GlobeTowerData> GetActiveTowers()
	{
		return m_activeTowers;
	}

	/// <summary>
	/// Adds a GlobeTowerLocationData to the location's GameObject when it has none, so a component
	/// always comes back.
	/// </summary>
	public GlobeTowerLocationData FindOrCreateGlobeTowerLocationData(int locationID)
	{
		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		GlobeTowerLocationData ret = location.GetComponent<GlobeTowerLocationData>();
		if ( ret != null )
		{
			return ret;
		}
		ret = location.gameObject.AddComponent<GlobeTowerLocationData>();
		return ret;
	}

	public GlobeTowerLocationData GetTowerLocation( int locationID )
	{
		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		return location.GetComponent<GlobeTowerLocationData>();
	}

	private void OnResetGlobe()
	{
		Clear();
		m_towerLocations.Clear();
		foreach ( var globeLocation in m_globeData.GetLocations() )
		{
			if ( globeLocation != null && globeLocation.GetLocationType() == GlobeLocationData.eLocationType.TOWER )
			{
				GlobeTowerLocationData newData = globeLocation.gameObject.GetComponent<GlobeTowerLocationData>();
				m_towerLocations.Add(newData);
			}
		}
	}

	/// <summary>
	/// Only rescans the sites; active towers and the pending build are kept.
	/// </summary>
	private void OnStartScenario()
	{
		m_towerLocations.Clear();
		foreach ( var globeLocation in m_globeData.GetLocations() )
		{
			if ( globeLocation != null && globeLocation.GetLocationType() == GlobeLocationData.eLocationType.TOWER )
			{
				GlobeTowerLocationData newData = globeLocation.gameObject.GetComponent<GlobeTowerLocationData>();
				m_towerLocations.Add(newData);
			}
		}
	}

	private void OnLinkFullyInfected(GlobeLocationLinkData link)
	{
		// Candidates are towers that protect the infected link and are not already damaged.
		m_potentialHitTower.Clear();
		foreach ( var activeTower in m_activeTowers )
		{
			if ( activeTower.IsProtectingLink(link.GetID()) )
			{
				GlobeTowerHealthData healthData = activeTower.GetComponent<GlobeTowerHealthData>();
				if ( healthData != null && healthData.IsDamaged() == false )
				{
					m_potentialHitTower.Add(healthData);
				}
			}
		}

		if ( m_potentialHitTower.Count > 0 )
		{
			// Integer Random.Range excludes the upper bound, so each index from 0 to Count-1 is
			// equally likely; at most one tower is damaged per signal.
			int rnd = Random.Range(0, m_potentialHitTower.Count);
			GlobeTowerHealthData hit = m_potentialHitTower[rnd];
			hit.Damage();
		}
	}

	private void OnApplyFixedTimeLapse(float dt)
	{
		// Iterating from the end keeps the remaining indices valid if the list shrinks during a
		// call.
		for ( int i=m_activeTowers.Count-1 ; i>=0 ; --i )
		{
			GlobeTowerData towerData = m_activeTowers[i];
			// DontRequireReceiver lets towers without an OnApplyTimeLapse handler be passed over
			// without an error.
			towerData.gameObject.SendMessage("OnApplyTimeLapse", dt, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnApplyTimeLapse(float dt)
	{
		// For example, a 300-second build given dt of 200 and then 150 drops to 100, then to -50,
		// which calls InstantFinishBuild.
		if ( m_buildTimer >= 0 )
		{
			m_buildTimer -= dt;
			if ( m_buildTimer < 0 )
			{
				InstantFinishBuild();
			}
		}
	}

	public int GetTotalResourceValue()
	{
		int totalValue = 0;
		foreach ( var activeTower in m_activeTowers )
		{
			totalValue += activeTower.GetSellingPrice();
		}
		return totalValue;
	}

	/// <summary>
	/// Only one build is tracked, so calling this again overwrites any pending build without
	/// signalling a cancel.
	/// </summary>
	public void BuildTower( int locationID, Equipment tower )
	{
		TowerEquipment towerData = tower.GetComponent<TowerEquipment>();
		m_buildTimer = MathUtils.MinutesToSeconds(towerData.m_minutesToBuild);
		m_buildingLocationID = locationID;
		// The equipment's object name is the key later passed to EquipmentDatabase.FindEquipment.
		m_buildingEquipmentID = tower.name;

		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		GlobeTowerLocationData towerLocation = location.GetComponent<GlobeTowerLocationData>();

		SigslotController.SendSignal("OnTowerBuilding", towerLocation);

		Dictionary<string, string> analytics = AnalyticsTracker.Instance().GetParamsDictionary();
		analytics.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		analytics.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
		analytics.Add("Location", locationID.ToString());
		analytics.Add("Item", m_buildingEquipmentID);
		analytics.Add("BuildTimeInMinutes", towerData.m_minutesToBuild.ToString());
		analytics.Add("CostInCredits", tower.m_cost.ToString());
		AnalyticsTracker.Instance().LogEvent("TowerBuilt", analytics);
	}

	public Equipment GetBuildingTower()
	{
		return EquipmentDatabase.Instance().FindEquipment(m_buildingEquipmentID);
	}

	/// <summary>
	/// Needs a pending build: it looks up the stored equipment and location, creates the tower on
	/// that site, records it as active and then returns the build fields to their idle values.
	/// </summary>
	public GlobeTowerData InstantFinishBuild()
	{
		Equipment tower = EquipmentDatabase.Instance().FindEquipment(m_buildingEquipmentID);
		GlobeLocationData location = m_globeData.GetLocationData(m_buildingLocationID);
		GlobeTowerLocationData towerLocation = location.GetComponent<GlobeTowerLocationData>();
		GlobeTowerData ret = towerLocation.CreateTower(tower);
		m_activeTowers.Add(ret);

		m_buildTimer = -1.0f;
		m_buildingLocationID = -1;
		m_buildingEquipmentID = string.Empty;
		return ret;
	}

	/// <summary>
	/// Creates a tower at once without touching the pending-build fields; OnLoadProfile restores
	/// towers through it.
	/// </summary>
	public GlobeTowerData InstantBuildTower( int locationID, Equipment tower )
	{
		GlobeLocationData location = m_globeData.GetLocationData(locationID);
		GlobeTowerLocationData towerLocation = location.GetComponent<GlobeTowerLocationData>();
		GlobeTowerData ret = towerLocation.CreateTower(tower);
		m_activeTowers.Add(ret);
		return ret;
	}

	/// <summary>
	/// Needs a pending build, because the location is looked up from the stored build location ID.
	/// </summary>
	public void CancelBuilding()
	{
		GlobeLocationData location = m_globeData.GetLocationData(m_buildingLocationID);
		GlobeTowerLocationData towerLocation = location.GetComponent<GlobeTowerLocationData>();

		SigslotController.SendSignal("OnTowerBuildingCanceled", towerLocation);

		m_buildTimer = -1.0f;
		m_buildingLocationID = -1;
		m_buildingEquipmentID = string.Empty;
	}

	public void RemoveTower( int locationID )
	{
		GlobeTowerLocationData towerLocationData = GetTowerLocation(locationID);
		RemoveTower(towerLocationData);
	}

	/// <summary>
	/// Gets the tower from the site before telling the site to remove it, so the reference that
	/// leaves the active list is the one the site held.
	/// </summary>
	public void RemoveTower( GlobeTowerLocationData towerLocationData )
	{
		GlobeTowerData tower = towerLocationData.GetTower();
		m_activeTowers.Remove(tower);
		towerLocationData.RemoveTower();
	}
	/// <summary>
	/// Appends to the caller's list without clearing it, so results from several calls add up.
	/// </summary>
	public void FindTowersProtectingLocation( GlobeLocationData locToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations )
	{
		foreach ( var towerLocData in m_towerLocations )
		{
			if ( towerLocData.IsProtecting(locToProtect) )
			{
				protectingTowerLocations.Add(towerLocData);
			}
		}
	}

	public void FindTowersProtectingLink( GlobeLocationLinkData linkToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations )
	{
		foreach ( var towerLocData in m_towerLocations )
		{
			if ( towerLocData.IsProtecting(linkToProtect) )
			{
				protectingTowerLocations.Add(towerLocData);
			}
		}
	}

	/// <summary>
	/// True only when some site covers the link and also has a tower installed.
	/// </summary>
	public bool IsATowerOnLink( GlobeLocationLinkData linkToProtect )
	{
		foreach ( var towerLocData in m_towerLocations )
		{
			if ( towerLocData.IsProtecting(linkToProtect) && towerLocData.HasTowerInstalled() )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects the sites that cover the link but have no tower yet.
	/// </summary>
	public void FindFreeTowersProtectingLink( GlobeLocationLinkData linkToProtect, ref List<GlobeTowerLocationData> protectingTowerLocations )
	{
		foreach ( var towerLocData in m_towerLocations )
		{
			if ( towerLocData.IsProtecting(linkToProtect) && towerLocData.HasTowerInstalled() == false )
			{
				protectingTowerLocations.Add(towerLocData);
			}
		}
	}

	/// <summary>
	/// Picks the empty site whose coordinates make the smallest rotation angle with the target,
	/// looking at every empty site and not only those protecting it; returns null when no site is
	/// empty.
	/// </summary>
	public GlobeTowerLocationData FindClosestFreeTower(GlobeLocationData locToProtect)
	{
		float bestAngle = float.MaxValue;
		GlobeTowerLocationData bestTower = null;

		foreach ( var towerLocData in m_towerLocations )
		{
			if ( towerLocData.HasTowerInstalled() == false )
			{
				float angle = Quaternion.Angle(towerLocData.GetCoords(), locToProtect.GetCoords());
				if ( angle < bestAngle )
				{
					bestAngle = angle;
					bestTower = towerLocData;
				}
			}
		}

		return bestTower;
	}

	

}
