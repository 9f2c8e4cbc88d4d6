/*
 * Keeps the single list of live helicopters, creating each from a prefab and an equipment entry,
 * giving it the next ID, and removing or destroying it again. Saving writes a count, then one path
 * per helicopter holding its equipment ID. Loading reads that back and rebuilds each helicopter
 * through CreateHelicopter before the helicopter restores its own state. Mission signals look up
 * the assigned helicopter by ID and send it home, while the reset and time-lapse handlers walk the
 * whole list.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelicopterDataController : MonoBehaviour
{	
	/// <summary>
	/// Set in Awake, so Instance() returns null for callers that run before this object wakes.
	/// </summary>
	private static HelicopterDataController g_instance = null;
	public static HelicopterDataController Instance() {return g_instance;}
	
	void Awake()
	{
		g_instance = this;
	}

	private int m_nextHelicopterID;
	private List<HelicopterData> m_helicopters = new List<HelicopterData>(16);

	void Start()
	{
		// Both mission slots are dropped again in OnDestroy, so a destroyed controller receives no
		// further mission signals.
		SigslotController.RegisterSlot(this, "OnMissionCancelled");
		SigslotController.RegisterSlot(this, "OnMissionFinished");
	}

	void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnMissionCancelled");
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");		
	}

	void OnResetProfile()
	{
		Clear();
	}

	void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_nextHelicopterID", ref m_nextHelicopterID);
		profile.AddInt("m_helicoptersCount", m_helicopters.Count);
		for(int i=0; i<m_helicopters.Count; ++i)
		{
			// Entries are keyed by list position, so "Helicopter0", "Helicopter1" and so on match
			// the indices OnLoadProfile walks up to the saved count.
			profile.PushPath("Helicopter" + i);
			var helicopter = m_helicopters[i];
			if(helicopter != null)
			{
				profile.AddString("helicopterEquipID", helicopter.GetEquipmentID());
			}
			helicopter.SaveToProfile(profile);
			profile.PopPath();
		}
	}

	void OnLoadProfile(LoadProfileUtil profile)
	{
		// Clearing first stops loaded helicopters being added on top of existing ones. The ID
		// counter is restored before the loop, and each CreateHelicopter call then advances it, so
		// loading 3 helicopters with a saved counter of 5 leaves it at 8.
		Clear();
		profile.SerialiseValue("m_nextHelicopterID", ref m_nextHelicopterID);
		var numHelicopters = profile.GetInt("m_helicoptersCount", 0);
		for(int i=0; i<numHelicopters; ++i)
		{
			profile.PushPath("Helicopter" + i);
			var equipID = profile.GetString("helicopterEquipID");
			var equip = EquipmentDatabase.Instance().FindEquipment(equipID);
			// An equipment ID the database cannot find skips that entry, but the path is still
			// popped, so the next index reads from the right place.
			if(equip != null)
			{
				var helicopterEquip = equip.GetComponent<HelicopterEquipment>();
				var helicopterData = CreateHelicopter(
					string.Empty, 
					-1, 
					Quaternion.identity, 
					helicopterEquip.m_helicopterDataPrefab,
					equip
				);

				if(helicopterData != null)
				{
					helicopterData.LoadFromProfile(profile);
				}
			}
			profile.PopPath();
		}
	}

	void OnResetGlobe()
	{
		Clear();
	}

	void OnResetScenario()
	{
		// Helicopters are sent home but kept, unlike the profile and globe resets, which destroy
		// them through Clear.
		foreach(var helicopter in m_helicopters)
		{
			if(!helicopter.IsAtBase())
			{
				helicopter.ReturnToBase();
			}
		}
	}

	void OnStartScenario()
	{
	}

	void Clear()
	{
		// Destroys each helicopter's GameObject and empties the list without sending
		// OnHelicopterRemoved.
		while(m_helicopters.Count > 0)
		{
			Destroy(m_helicopters[0].gameObject);
			m_helicopters.RemoveAt(0);
		}
	}

	public HelicopterData CreateHelicopter(
		string squadName,
		int outpostLocationID, 
		Quaternion outpostCoords, 
		GameObject helicopterPrefab,
		Equipment equip)
	{
		var go = Instantiate(helicopterPrefab) as GameObject;
		
		var helicopterData = go.GetComponent<HelicopterData>();
		helicopterData.m_niceName = equip.GetNiceName();
		// The new object is parented under this controller with an identity local transform, so it
		// sits at the controller's origin at unit scale, whatever the prefab held.
		helicopterData.transform.parent = transform;
		helicopterData.transform.localScale = Vector3.one;
		helicopterData.transform.localPosition = Vector3.zero;
		helicopterData.transform.localRotation = Quaternion.identity;
		
		// Init receives the current counter, which is then incremented, so IDs run 0, 1, 2 and so
		// on and are not reused after a removal.
		helicopterData.Init(
			squadName,
			m_nextHelicopterID, 
			equip.name, 
			outpostLocationID, 
			outpostCoords
			);
		++m_nextHelicopterID;
		
		m_helicopters.Add(helicopterData);
		
		// Sent only once the helicopter is in the list, so listeners can already find it through
		// GetHelicopter.
		SigslotController.SendSignal("OnHelicopterCreated", helicopterData);
		return helicopterData;
	}

	public void RemoveHelicopter(int id)
	{
		var helicopter = GetHelicopter(id);
		RemoveHelicopter(helicopter);
	}

	public void RemoveHelicopter(HelicopterData helicopter)
	{
		// Unity defers Destroy to the end of the frame, so listeners to OnHelicopterRemoved can
		// still read the object.
		m_helicopters.Remove(helicopter);	
		SigslotController.SendSignal("OnHelicopterRemoved", helicopter);
		Destroy(helicopter.gameObject);
	}
	
	public HelicopterData GetHelicopterByIndex(int i)
	{
		return m_helicopters[i];
	}

	public HelicopterData GetHelicopter(int id)
	{
		// Linear search by ID; it logs an error and returns null when no helicopter has that ID.
		foreach(var helicopter in m_helicopters)
		{
			if(helicopter.GetID() == id)
			{
				return helicopter;
			}
		}
		
		Debug.LogError("Couldn't find helicopter with ID " + id);
		return null;
	}

	public int GetNumHelicopters()
	{
		return m_helicopters.Count;	
	}

	public int GetNumFreeHelicopters()
	{
		int count = 0;
		foreach(var helicopter in m_helicopters)
		{
			if(helicopter.IsAtBase())
			{
				++count;
			}
		}
		
		return count;
	}

	public bool IsAHelicopterOnRoute()
	{
		foreach(var helicopter in m_helicopters)
		{
			if(helicopter.IsOnRouteToMission())
			{
				return true;
			}
		}
		
		return false;
	}

	public int GetTotalResourceValue()
	{
		int total = 0;
		foreach(var helicopter in m_helicopters)
		{
			// Adds the selling price of each helicopter's equipment type, looked up again by its
			// stored equipment ID.
			var equip = EquipmentDatabase.Instance().FindEquipment(helicopter.GetEquipmentID());
			total += equip.GetSellingPrice();
		}
		
		return total;
	}

	void OnApplyTimeLapse(float dt)
	{
		foreach(var helicopter in m_helicopters)
		{
			helicopter.ApplyTimeLapse(dt);
		}
	}
	
	void OnMissionCancelled(GlobeLocationData location)
	{
		var helicopterID = location.GetHelicopterID();
		// An ID of -1 means no helicopter is assigned to the location.
		if(helicopterID != -1)
		{
			var helicopter = GetHelicopter(helicopterID);
			helicopter.ReturnToBase();
		}
	}
	
	void OnMissionFinished(GlobeLocationData location)
	{
		var helicopterID = location.GetHelicopterID();
		if(helicopterID != -1)
		{
			var helicopter = GetHelicopter(helicopterID);
			// The helicopter returns home only when the location's infection is at or below zero;
			// either way it is told that the mission finished.
			if(location.GetInfectionLevel() <= 0.0f)
			{
				helicopter.ReturnToBase();
			}
			helicopter.OnMissionFinished();
		}
	}
}
