/*
 * Prebuilds a fixed pool of 256 infection nodes by cloning a template child; each clone starts
 * inactive, with its pool index as its ID. CreateInfection hands out the first inactive node, set
 * up either from parameters or from a profile, and returns null when every node is active. A
 * scenario reset deactivates them all.
 */
using UnityEngine;

public class InfectionNodeDataController : MonoBehaviour {
	
	private static InfectionNodeDataController g_instance = null;
	public static InfectionNodeDataController Instance() {return g_instance;}
	
	void Awake()
	{
		g_instance = this;

		// The field initializer has already sized the array to 256 when Awake runs. The first
		// active InfectionNodeData beneath this object is the template for every clone, and the
		// clones are placed under a separate pool object.
		var child = gameObject.GetComponentsInChildren<InfectionNodeData>();
		var go = new GameObject("InfectionDataPool");
		go.transform.parent = transform;
		for(int i=0; i<m_infectionNodes.Length; ++i)
		{
			var newGo = Instantiate(child[0].gameObject) as GameObject;
			newGo.transform.parent = go.transform;
			newGo.SetActiveRecursively(false);
			
			var gamedata = newGo.GetComponent<InfectionNodeData>();
			gamedata.Init(i);
			
			m_infectionNodes[i] = gamedata;
		}
	}

	private InfectionNodeData[] m_infectionNodes = new InfectionNodeData[256];

	void OnResetScenario()
	{
		for(int i=0; i<m_infectionNodes.Length; ++i)
		{	
			m_infectionNodes[i].gameObject.SetActiveRecursively(false);
		}
	}

	public int GetMaxNumNodes()
	{
		return m_infectionNodes.Length;
	}
	
	public InfectionNodeData GetNode(int i)
	{
		return m_infectionNodes[i];
	}
	
	public InfectionNodeData CreateInfection(int linkID, float speed, float startHealth, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords, bool createdByZomPod)
	{
		foreach(var node in m_infectionNodes)
		{
			if(!node.gameObject.active)
			{
				// Activated before Create, so listeners to OnInfectionNodeCreated see an active
				// node.
				node.gameObject.SetActiveRecursively(true);
				node.Create(speed, startHealth, startLocationID, startCoords, targetLocationID, targetCoords, createdByZomPod);
				return node;
			}
		}

		return null;
	}

	public InfectionNodeData CreateInfection(LoadProfileUtil profile)
	{
		foreach(var node in m_infectionNodes)
		{
			if(!node.gameObject.active)
			{
				node.gameObject.SetActiveRecursively(true);
				node.LoadFromProfile(profile);
				return node;
			}
		}

		return null;
	}
}
