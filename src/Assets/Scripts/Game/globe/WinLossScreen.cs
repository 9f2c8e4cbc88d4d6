/*
 * Keeps the single roster of soldiers: it instantiates the soldier prefab under its own transform,
 * gives each soldier the next ID and a name drawn without repeats from a pool, and destroys
 * soldiers when they are cleared or killed. Profile save writes a count followed by one
 * "Soldier{n}" path per soldier, and load rebuilds the roster through the same creation path.
 * Signal handlers registered in Start update soldiers when helicopters or towers change. The
 * highest trained level, kept up to date by level-up signals, drives the recruit levels and costs
 * offered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

class SoldierRoster: MonoBehaviour
{
	public
	GameObject						m_soldierPrefab;
	public
	List<SoldierData>				m_soldiers = new List<SoldierData>(32);
	
	private
	List<string>					m_soldierNames = new List<string>(64);
	
	private
	int								m_nextSoldierID;
	
	/// <summary>
	/// Highest level reached by any soldier that is not flagged as a higher-levelled recruit; it is
	/// saved with the profile.
	/// </summary>
	int								m_maxTrainedSoldierLevel;
	/// <summary>
	/// Both defaults are overwritten in Awake from the prefab's stats.
	/// </summary>
	int								m_maxRecruitLevel = 18;
	int								m_maxSoldierLevel = 18;
	
	public
	int[]							m_costPerLevel;
	
	/// <summary>
	/// Set by Awake, so Instance() returns null until this component has woken.
	/// </summary>
	private static
	SoldierRoster					g_instance = null;

	static public
	SoldierRoster	Instance()
	{
		return g_instance;
	}

	void
	Awake()
	{
		g_instance = this;
		
		// add all the soldier names
		PopulateNamesList();

		// sum the max levels of the soldier stats in our soldier model
		var soldierStats = m_soldierPrefab.GetComponentsInChildren<SoldierStat>(true);
		// The true argument also counts inactive children. For example, four stats each with a max
		// of 5 give 20, and the recruit cap becomes 16.
		m_maxSoldierLevel = 0;
		foreach (var soldierStat in soldierStats)
		{
			m_maxSoldierLevel += soldierStat.GetMaxLevel();
		}
		m_maxRecruitLevel = (int)((float)m_maxSoldierLevel * 0.8f);
	}

	void
	Start ()
	{
		// Slots are registered by method name and must match the handler methods below. OnDestroy
		// unregisters the same four.
		SigslotController.RegisterSlot(this, "OnHelicopterReturnedToBase");
		SigslotController.RegisterSlot(this, "OnHelicopterRemoved");
		SigslotController.RegisterSlot(this, "OnTowerRemoved");
		SigslotController.RegisterSlot(this, "OnSoldierLevelledUp");
	}

	void
	OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnHelicopterReturnedToBase");
		SigslotController.UnRegisterSlot(this, "OnHelicopterRemoved");
		SigslotController.UnRegisterSlot(this, "OnTowerRemoved");
		SigslotController.UnRegisterSlot(this, "OnSoldierLevelledUp");
	}
	
	void
	OnResetGlobe ()
	{
		ClearRoster();
	}
	
	void
	OnStartScenario ()
	{
		// Only tops the roster up. Any soldiers already present are kept, and new ones start at
		// level 0 with no outpost (-1).
		while (m_soldiers.Count < 2)
		{
			// create some new soldiers to get us started
			CreateNewSoldier(0, -1);
		}
	}
	
	void
	OnQuitScenario()
	{
	}

	void
	OnResetProfile()
	{
		ClearRoster();

		// create some new soldiers to get us started
		CreateNewSoldier(0, -1);
		CreateNewSoldier(0, -1);
	}

	public
	void
	ClearRoster()
	{
		// Always removes index 0 until the list is empty. Destroy takes effect later in the frame,
		// but the list entry is dropped at once. Names are not returned to the pool here.
		while (m_soldiers.Count > 0)
		{
			Destroy(m_soldiers[0].gameObject);
			m_soldiers.RemoveAt(0);
		}
	}
	
	private
	void
	OnSaveProfile ( SaveProfileUtil profile)
	{
		// save the current profile values
		profile.SerialiseValue("m_nextSoldierID", ref m_nextSoldierID);
		profile.SerialiseValue("m_maxTrainedSoldierLevel", ref m_maxTrainedSoldierLevel);

		// The count is written before the entries so that load knows how many "Soldier{n}" paths
		// to read. A null entry still gets its path pushed and popped, but nothing is written
		// under it.
		profile.AddInt("m_soldiersCount", m_soldiers.Count);
		for (int a=0; a<m_soldiers.Count; ++a)
		{
			profile.PushPath("Soldier" + a);
			
			// save the profile of the children
			if (m_soldiers[a] != null)
			{
				profile.AddString("name", m_soldiers[a].GetName());
				m_soldiers[a].SaveToProfile(profile);
			}
			
			profile.PopPath();
		}
	}
	
	private
	void
	OnLoadProfile ( LoadProfileUtil profile )
	{
		// clear the current roster
		ClearRoster();
		// Refilling the pool lets each loaded soldier's name be removed below, so new recruits do
		// not reuse it.
		PopulateNamesList();

		// load the current profile values
		profile.SerialiseValue("m_nextSoldierID", ref m_nextSoldierID);
		// Each loaded soldier still goes through CreateNewSoldier, which increments
		// m_nextSoldierID. After loading, the counter therefore ends soldiersCount above the saved
		// value.
		profile.SerialiseValue("m_maxTrainedSoldierLevel", ref m_maxTrainedSoldierLevel);

		var soldiersCount = profile.GetInt("m_soldiersCount", 0);
		for (var a=0; a<soldiersCount; ++a)
		{
			profile.PushPath("Soldier" + a);
			var name = profile.GetString("name");
			var soldier = CreateNewSoldier(name, 0, -1);
			soldier.LoadFromProfile(profile);
			
			// remove the name from the list of available names
			m_soldierNames.Remove(name);
			
			// Checked only after LoadFromProfile, because the dead state comes from the saved
			// data. The soldier is then removed and destroyed like any other kill.
			if (soldier.IsDead())
			{
				UnityEngine.Debug.Log("Killing soldier who died in last game session: " + name);
				SoldierKilled(soldier);
			}
			
			profile.PopPath();
		}
	}
	
	private
	void
	PopulateNamesList()
	{
		m_soldierNames.Clear();

		m_soldierNames.Add("Jools");
		m_soldierNames.Add("Jops");
		m_soldierNames.Add("Cooper");
		m_soldierNames.Add("Munger");
		m_soldierNames.Add("Jordain");
		m_soldierNames.Add("Bouer");
		m_soldierNames.Add("Norris");
		m_soldierNames.Add("Ren");
		m_soldierNames.Add("Sly");
		m_soldierNames.Add("Willis");
		m_soldierNames.Add("Kent");
		m_soldierNames.Add("Cheney");
		m_soldierNames.Add("Bubba");
		m_soldierNames.Add("Luther");
		m_soldierNames.Add("Mulder");
		m_soldierNames.Add("Claud");
		m_soldierNames.Add("Hans");
		m_soldierNames.Add("Claus");
		m_soldierNames.Add("Payne");
		m_soldierNames.Add("Spenser");
		m_soldierNames.Add("Jones");
		m_soldierNames.Add("Baites");
		m_soldierNames.Add("Bishop");
		m_soldierNames.Add("Gates");
		m_soldierNames.Add("Grills");
		m_soldierNames.Add("Baldock");
		m_soldierNames.Add("Hubbard");
		m_soldierNames.Add("Burrows");
		m_soldierNames.Add("Uphill");
		m_soldierNames.Add("Pharoah");
		m_soldierNames.Add("Reid-Smith");
		m_soldierNames.Add("Erasmus");
		m_soldierNames.Add("Hawley");
		m_soldierNames.Add("Takk");
		m_soldierNames.Add("Kabe");
		m_soldierNames.Add("Doyle");
		m_soldierNames.Add("Dodd");
		m_soldierNames.Add("Meade");
		m_soldierNames.Add("Murch");
		m_soldierNames.Add("Walton");
		m_soldierNames.Add("Ferren");
		m_soldierNames.Add("Iggy");
		m_soldierNames.Add("Turtle");
		m_soldierNames.Add("Salmi");
		m_soldierNames.Add("Ouye");
		m_soldierNames.Add("Brains");
		m_soldierNames.Add("Wang");
		m_soldierNames.Add("Wong");
		m_soldierNames.Add("Li");
		m_soldierNames.Add("Zhang");
		m_soldierNames.Add("Chang");
		m_soldierNames.Add("Liu");
		m_soldierNames.Add("Chen");
		m_soldierNames.Add("Yang");
		m_soldierNames.Add("Wu");
		m_soldierNames.Add("Huang");
		m_soldierNames.Add("Chou");
		m_soldierNames.Add("Zhu");
		m_soldierNames.Add("Liang");
		m_soldierNames.Add("Xie");
		m_soldierNames.Add("Tang");
		m_soldierNames.Add("Xu");
		m_soldierNames.Add("Feng");
		m_soldierNames.Add("Peng");
		m_soldierNames.Add("Yi");
		m_soldierNames.Add("Mo");
		m_soldierNames.Add("Hosokawa");
		m_soldierNames.Add("Masuko");
		m_soldierNames.Add("Santo");
		m_soldierNames.Add("Jones");
		m_soldierNames.Add("Taylor");
		m_soldierNames.Add("Garcia");
		m_soldierNames.Add("Martinez");
		m_soldierNames.Add("White");
		m_soldierNames.Add("Rodriguez");
		m_soldierNames.Add("Walker");
		m_soldierNames.Add("Lopez");
		m_soldierNames.Add("Carter");
		m_soldierNames.Add("Collins");
		m_soldierNames.Add("Sanchez");
		m_soldierNames.Add("Murphy");
		m_soldierNames.Add("Peterson");
		m_soldierNames.Add("Brooks");
		m_soldierNames.Add("Johnson");
		m_soldierNames.Add("Washington");
		m_soldierNames.Add("Griffin");
		m_soldierNames.Add("Woods");
		m_soldierNames.Add("Fisher");
		m_soldierNames.Add("Harrison");
		m_soldierNames.Add("Cruz");
		m_soldierNames.Add("Riley");
		m_soldierNames.Add("Quinn");
		m_soldierNames.Add("Shepherd");
		m_soldierNames.Add("Eichmann");
		m_soldierNames.Add("Holtzmann");
		m_soldierNames.Add("Belyakov");
		m_soldierNames.Add("Voronkov");
		m_soldierNames.Add("Gruzinsky");
		m_soldierNames.Add("Zhutov");
		m_soldierNames.Add("Surkov");
		m_soldierNames.Add("Myles");
		m_soldierNames.Add("Shockley");
		m_soldierNames.Add("Valdez");
		m_soldierNames.Add("Jewell");
		m_soldierNames.Add("G Arthur");
		m_soldierNames.Add("Hines");
	}
	
	public
	SoldierData
	CreateNewSoldier( string soldierName, int startLevel, int outpostLocationID )
	{
		// Parenting under the roster makes the soldier a child that receives OnApplyTimeLapse. The
		// GameObject is renamed to the soldier name followed by "Data".
		var		go = Instantiate(m_soldierPrefab) as GameObject;
		go.transform.parent = transform;
		
		var		soldierData = go.GetComponent<SoldierData>();
		soldierData.name = soldierName + "Data";
		// Init receives the current ID before the counter advances, so IDs run 0, 1, 2 and so on
		// from the saved start.
		soldierData.Init(soldierName, m_nextSoldierID, startLevel, outpostLocationID);
		m_nextSoldierID++;
		m_soldiers.Add(soldierData);
		return soldierData;
	}
	
	public
	SoldierData
	CreateNewSoldier( int startLevel, int outpostLocationID )
	{
		// The integer overload of Random.Range excludes its upper bound, so the index is always
		// valid while the pool is non-empty.
		var randomIndex = UnityEngine.Random.Range(0, m_soldierNames.Count);
		var soldierData = CreateNewSoldier(m_soldierNames[randomIndex], startLevel, outpostLocationID);
		
		// remove the name from the list of available names
		m_soldierNames.RemoveAt(randomIndex);
		// Refilling as soon as the pool runs out keeps it non-empty for the next random pick, at
		// the cost of allowing names already in use again.
		if (m_soldierNames.Count == 0)
		{
			// populate the names again
			PopulateNamesList();
		}
			
		return soldierData;
	}
	
	public
	void
	SoldierKilled( SoldierData soldier)
	{
		// Killed is called while the soldier is still in the list and alive, then the soldier is
		// removed and its GameObject destroyed.
		soldier.Killed();
		m_soldiers.Remove(soldier);
		Destroy(soldier.gameObject);
	}
	
	public
	SoldierData
	FindSoldierByName( string name )
	{
		// Returns the first soldier whose name matches, or null if none does.
		foreach ( var soldierData in m_soldiers  )
		{
			if (soldierData.GetName() == name)
			{
				return soldierData;
			}
		}
		return null;
	}
	
	void
	OnHelicopterReturnedToBase( int helicopterIndex )
	{
		// find any soldiers on this heli
		foreach ( var soldierData in m_soldiers )
		{
			// Compares against the helicopter index passed with the signal. Every soldier on that
			// helicopter is told it has returned.
			if (soldierData.GetHelicopterID() == helicopterIndex)
			{
				soldierData.ReturnedToBase();
			}
		}
	}

	void
	OnHelicopterRemoved( HelicopterData helicopter )
	{
		// find any soldiers on this heli
		foreach ( var soldierData in m_soldiers )
		{
			if (soldierData.GetHelicopterID() == helicopter.GetID() )
			{
				soldierData.RemoveFromHelicopter();
			}
		}
	}
	
	void
	OnTowerRemoved( GlobeTowerData tower )
	{
		// find any soldiers on this tower
		foreach( var soldierData in m_soldiers )
		{
			// Soldiers stationed at the removed tower's location are sent back to HQ.
			if (soldierData.GetOutpostLocationID() == tower.GetLocationID())
			{
				soldierData.SendToHQ();
			}
		}
	}
	
	void
	OnSoldierLevelledUp( SoldierData soldierData )
	{
		// Only normal soldiers raise the trained maximum. A flagged recruit loses its flag only on
		// its own level-up event, once the trained maximum has reached its level. For example, if
		// the maximum is 9, a recruit levelling to 9 is cleared but one levelling to 10 is not.
		if (!soldierData.IsHigherLevelledRecruit())
		{
			// this soldier is up for grabs, update the roster
			m_maxTrainedSoldierLevel = Mathf.Max(m_maxTrainedSoldierLevel, soldierData.GetLevel());
		}
		else if (m_maxTrainedSoldierLevel >= soldierData.GetLevel())
		{
			// the player has caught up with a higher levelled recruit
			soldierData.SetNotHigherLevelledRecruit();
		}
	}
	
	public
	int
	GetMaxTrainedSoldierLevel()
	{
		return m_maxTrainedSoldierLevel;
	}
	
	public
	int
	GetMaxSoldierLevel()
	{
		return m_maxSoldierLevel;
	}
	
	public
	int
	GetCostToRecruitLevel( int level )
	{
		// level is zero indexed
		if (level < m_costPerLevel.Length)
		{
			// The table is zero-indexed by level. Levels past its end are extended linearly using
			// the last step, so the table needs at least two entries for that branch.
			return m_costPerLevel[level];
		}
		else
		{
			var		maxLevel = m_costPerLevel.Length - 1;
			var		diffInCost = m_costPerLevel[maxLevel] - m_costPerLevel[maxLevel-1];
			
			// For example, costs {100, 250, 450} give a step of 200, so level 5 costs 450 + 200 *
			// 3 = 1050.
			return m_costPerLevel[maxLevel] + diffInCost * (level - maxLevel);
		}
	}
	
	void
	OnApplyTimeLapse(float dt)
	{
		var soldierGroup = transform;
		for (var i=0; i<soldierGroup.childCount; ++i)
		{
			// Forwards the elapsed time to each direct child. DontRequireReceiver stops children
			// without a handler from logging errors.
			soldierGroup.GetChild(i).SendMessage("OnApplyTimeLapse", dt, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public
	int
	GetNumSoldiersOnHelicopter( int helicopterID )
	{
		int count = 0;
		foreach ( var soldierData in m_soldiers )
		{
			if (soldierData.GetHelicopterID() == helicopterID)
			{
				++ count;
			}
		}
		
		return count;
	}
	
	public
	void
	GetSoldiersOnHelicopter( int helicopterID, ref List<SoldierData> soldiersOut )
	{
		foreach ( var soldierData in m_soldiers )
		{
			if (soldierData.GetHelicopterID() == helicopterID)
			{
				// Appends to the caller's list without clearing it first.
				soldiersOut.Add(soldierData);
			}
		}
	}
	
	public List<int> GetAvailableRecruits()
	{
		var MaxTrainedLevel = GetMaxTrainedSoldierLevel();
		
		float []modifiers = new float[]{0.1f, 0.3f, 0.7f};
		var out_availableRecruits = new List<int>(modifiers.Length);
		for( int i = 0; i < modifiers.Length; i++ )
		{
			// Floors 10%, 30% and 70% of the trained maximum. A maximum of 10 gives 1, 3 and 7. A
			// maximum of 2 gives 0, 0 and 1, which the duplicate check reduces to {0, 1}.
			int recruitLevel = Mathf.FloorToInt( MaxTrainedLevel * modifiers[i] );
			if( !out_availableRecruits.Contains( recruitLevel ) )
				out_availableRecruits.Add( recruitLevel );
		}
		
		return out_availableRecruits;
	}
	
	public List<int> GetAvailablePremiumRecruits()
	{
		var MaxTrainedLevel = GetMaxTrainedSoldierLevel();
		var out_availableRecruits = new List<int>(2);
		
		// Each offer must be strictly below the recruit cap. With a cap of 16, a maximum of 9
		// offers 11 and 15, while a maximum of 10 offers only 12.
		if( MaxTrainedLevel + 2 < m_maxRecruitLevel )
			out_availableRecruits.Add( MaxTrainedLevel + 2 );
		
		if( MaxTrainedLevel + 6 < m_maxRecruitLevel )
			out_availableRecruits.Add( MaxTrainedLevel + 6 );
		
		return out_availableRecruits;
	}
	
	public string GetRandomSoldierName()
	{
		// The name is not removed from the pool, so the same name can be returned again. A fixed
		// fallback string is returned when the pool is empty.
		if (m_soldierNames.Count == 0)
		{
			// no names left in roster
			return "Panic";
		}
		
		var index = UnityEngine.Random.Range(0, m_soldierNames.Count);
		return m_soldierNames[index];
	}
}
