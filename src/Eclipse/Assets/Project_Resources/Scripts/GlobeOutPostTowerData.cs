using UnityEngine;

public class GlobeOutPostTowerData : MonoBehaviour 
{
	GlobeTowerData m_tower;

	string m_squadName = string.Empty;
	int m_helicopterID = -1;

	/*
	===============
	Awake
	===============
	*/
	void Awake()
	{
		m_tower = gameObject.GetComponent<GlobeTowerData>();
		m_squadName = TowerLocationDataController.Instance().CreateSquadName();
	}

	/*
	===============
	OnSaveToProfile
	
	Stuff to save exclusively for a specific type of tower
	===============
	*/
	void OnSaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_helicopterIndex", ref m_helicopterID);
		profile.SerialiseValue("m_squadName", ref m_squadName);
	}
	
	/*
	===============
	OnLoadFromProfile
	
	Stuff to load exclusively for a specific type of tower
	===============
	*/
	void OnLoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_helicopterIndex", ref m_helicopterID);
		profile.SerialiseValue("m_squadName", ref m_squadName);
	}

	/*
	===============
	CreateHelicopter
	
	Creates an helicopter using the stats of the equipped item - must have an
	helicopter equipment class ( if called at the wrong time, will throw errors )
	===============
	*/
	public HelicopterData CreateHelicopter(Equipment equipment)
	{
		if (m_helicopterID != -1)
		{
			HelicopterDataController.Instance().RemoveHelicopter(m_helicopterID);
		}

		HelicopterEquipment equippedHelicopter = equipment.GetComponent<HelicopterEquipment>();
		HelicopterData data = HelicopterDataController.Instance().CreateHelicopter(m_squadName, m_tower.GetLocationID(), m_tower.GetCoords(), equippedHelicopter.m_helicopterDataPrefab, equipment);
		m_helicopterID = data.GetID();
		return data;
	}

	public int GetHelicopterID() { return m_helicopterID; }
	public string GetSquadName() { return m_squadName; }

	/*
	===============
	GetHelicopter
	===============
	*/
	public HelicopterData GetHelicopter()
	{
		if (m_helicopterID != -1)
		{
			return HelicopterDataController.Instance().GetHelicopter(m_helicopterID);
		}
		return null;
	}

	/*
	===============
	GetLocationID
	===============
	*/
	public int GetLocationID()
	{
		return m_tower.GetLocationID();
	}

	/*
	===============
	GetSellingPrice
	===============
	*/
	public int GetSellingPrice()
	{
		return m_tower.GetSellingPrice();
	}

}
