using System.Collections.Generic;
using UnityEngine;

public class GlobeLocationLinkData : MonoBehaviour
{
	private const float SPREAD_INTERP_SPEED = 0.1f;

	int m_id = -1;
	GlobeLocationData[] m_locations = new GlobeLocationData[2];

	float[] m_infectionSpread = new float[2];
	float[] m_targetSpread = new float[2];
	List<int>[] m_infectionNodes = new List<int>[2];
	int[] m_numOutbreakInfectionNodesToFire = new int[2];

	/*
	===============
	Init
	===============
	*/
	public void Init(int id, GlobeLocationData locationA, GlobeLocationData locationB)
	{
		m_id = id;
		m_locations[0] = locationA;
		m_locations[1] = locationB;
		m_infectionNodes[0] = new List<int>(8);
		m_infectionNodes[1] = new List<int>(8);		
	}

	/*
	===============
	Reset

	Remove all infection
	===============
	*/
	public void Reset()
	{
		m_infectionSpread[0] = 0.0f;
		m_infectionSpread[1] = 0.0f;
		m_targetSpread[0] = 0.0f;
		m_targetSpread[1] = 0.0f;
		m_numOutbreakInfectionNodesToFire[0] = 0;
		m_numOutbreakInfectionNodesToFire[1] = 0;
		m_infectionNodes[0].Clear();
		m_infectionNodes[1].Clear();
	}

	/*
	===============
	SaveToProfile
	===============
	*/
	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_infectionSpread", ref m_infectionSpread);
		profile.SerialiseValue("m_targetSpread", ref m_targetSpread);
		profile.SerialiseValue("m_numOutbreakInfectionNodesToFire", ref m_numOutbreakInfectionNodesToFire);

		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();

		for (int i=0 ; i<2 ; ++i)
		{
			profile.PushPath("Nodes" + i);
			
			int nodesCount = m_infectionNodes[i].Count;
			profile.AddInt("nodesCount", nodesCount);
			for (int j=0 ; j<nodesCount ; ++j)
			{
				profile.PushPath("NodesIndex" + j);
				InfectionNodeData node = infectionNodeDataController.GetNode(m_infectionNodes[i][j]);
				node.SaveToProfile(profile);
				profile.PopPath();
			}
			
			profile.PopPath();
		}
	}
	
	/*
	===============
	LoadFromProfile
	===============
	*/
	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_id", ref m_id);
		profile.SerialiseValue("m_infectionSpread", ref m_infectionSpread);
		profile.SerialiseValue("m_targetSpread", ref m_targetSpread);
		profile.SerialiseValue("m_numOutbreakInfectionNodesToFire", ref m_numOutbreakInfectionNodesToFire);

		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();

		for (int i=0 ; i<2 ; ++i)
		{
			m_infectionNodes[i].Clear();
			profile.PushPath("Nodes" + i);

			int nodesCount = profile.GetInt("nodesCount", 0);
			for (int j=0 ; j<nodesCount ; ++j)
			{
				profile.PushPath("NodesIndex" + j);
				InfectionNodeData node = infectionNodeDataController.CreateInfection(profile);
				m_infectionNodes[i].Add(node.GetID());
				profile.PopPath();
			}

			profile.PopPath();
		}
	}

	/*
	===============
	GetID
	===============
	*/
	public int GetID()
	{
		return m_id;
	}

	/*
	===============
	IsActive
	===============
	*/
	public bool IsActive()
	{
		return m_locations[0].IsActive() && m_locations[1].IsActive();
	}

	/*
	===============
	IsDoomsdayProtected
	===============
	*/
	public bool IsDoomsdayProtected()
	{
		return m_locations[0].IsDoomsdayProtected() && m_locations[1].IsDoomsdayProtected();
	}

	/*
	===============
	IsFullyInfected
	===============
	*/
	public bool IsFullyInfected()
	{
		return (m_infectionSpread[0] + m_infectionSpread[1]) >= 1.0f;
	}

	/*
	===============
	IsTargetSpreadFullyInfected
	===============
	*/
	public bool IsTargetSpreadFullyInfected()
	{
		return (m_targetSpread[0] + m_targetSpread[1]) >= 1.0f;
	}

	/*
	===============
	IsInfectedA
	===============
	*/
	public bool IsInfectedA()
	{
		return m_locations[0].IsInfected();
	}

	/*
	===============
	IsInfectedB
	===============
	*/
	public bool IsInfectedB()
	{
		return m_locations[1].IsInfected();
	}

	/*
	===============
	GetLocationNameA
	===============
	*/
	public string GetLocationNameA()
	{
		return m_locations[0].GetLocationName();
	}

	/*
	===============
	GetLocationNameB
	===============
	*/
	public string GetLocationNameB()
	{
		return m_locations[1].GetLocationName();
	}

	/*
	===============
	GetLocationA
	===============
	*/
	public GlobeLocationData GetLocationA()
	{
		return m_locations[0];
	}

	/*
	===============
	GetLocationB
	===============
	*/
	public GlobeLocationData GetLocationB()
	{
		return m_locations[1];
	}

	/*
	===============
	FullyInfect
	===============
	*/
	public void FullyInfect()
	{
		m_targetSpread[0] = 0.55f;
		m_targetSpread[1] = 0.55f;
	}

	/*
	===============
	StartInfectionA
	===============
	*/
	public void StartInfectionA(float min, float max)
	{
		StartInfection(0, 1, min, max);
	}

	/*
	===============
	StartInfectionB
	===============
	*/
	public void StartInfectionB(float min, float max)
	{
		StartInfection(1, 0, min, max);
	}

	/*
	===============
	StartInfection
	===============
	*/
	void StartInfection(int i, int otherEnd, float min, float max)
	{
		m_targetSpread[i] = Mathf.Max(m_targetSpread[i], Random.Range(min, max));
	}
	
	/*
	===============
	AddOutbreakNodesToFire
	===============
	*/
	public void AddOutbreakNodesToFire(int i, int num)
	{
		m_numOutbreakInfectionNodesToFire[i] += num;
	}
	
	/*
	===============
	HasOutbreakNodesToFire
	===============
	*/
	public bool HasOutbreakNodesToFire(int i)
	{
		return m_numOutbreakInfectionNodesToFire[i] > 0;
	}

	/*
	===============
	UpdateInfectionA
	===============
	*/
	public void UpdateInfectionA(float dt)
	{
		UpdateInfection(0, 1, dt);
	}

	/*
	===============
	UpdateInfectionB
	===============
	*/
	public void UpdateInfectionB(float dt)
	{
		UpdateInfection(1, 0, dt);
	}

	/*
	===============
	UpdateInfectionSpreadA
	===============
	*/
	public void UpdateInfectionSpreadA(float dt)
	{
		UpdateInfectionSpread(0, 1, dt);
	}

	/*
	===============
	UpdateInfectionSpreadB
	===============
	*/
	public void UpdateInfectionSpreadB(float dt)
	{
		UpdateInfectionSpread(1, 0, dt);
	}

	/*
	===============
	CreateOutbreakInfectionNode
	===============
	*/
	public bool CreateOutbreakInfectionNode(int startIndex, int targetIndex, float infection, float speed)
	{
		bool created = CreateInfectionNode(startIndex, targetIndex, infection, speed, true);
		if (created)
		{
			// decrement remaining
			m_numOutbreakInfectionNodesToFire[startIndex]--;
			return true;
		}
		return false;
	}

	/*
	===============
	CreateInfectionNode
	
	Create the start of a route to the target 
	with a relative speed, start infection amount
	and if it was created by a zom-pod
	===============
	*/
	public bool CreateInfectionNode(int startIndex, int targetIndex, float infection, float speed, bool createdByZomPod)
	{
		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();
		InfectionNodeData node = infectionNodeDataController.CreateInfection(m_id, speed, infection, m_locations[startIndex].GetID(), m_locations[startIndex].transform.position, m_locations[targetIndex].GetID(), m_locations[targetIndex].transform.position, createdByZomPod);

		if (node != null)
		{
			m_infectionNodes[startIndex].Add(node.GetID());
			return true;
		}

		return false;
	}

	/*
	===============
	NodeHit
	
	Called when an infection node lands at 
	one end of the link, this will add spread
	to the link or find a new link if fully infected.
	===============
	*/
	void NodeHit(InfectionNodeData node, int i, int otherEnd)
	{
		GlobeLocationData global = m_locations[otherEnd];
		if (global.IsZompod())
		{
		}
		else if (IsFullyInfected())
		{
			MoveNodeToNewLink(node, i, otherEnd);
		}
		else
		{
			m_targetSpread[i] += GlobeLocationData.g_infectionParams.m_maxLinkSpreadOnHit * node.GetInfection();
			m_targetSpread[i] = Mathf.Min(m_targetSpread[i], 1.0f);
		}
	}

	/*
	===============
	UpdateInfection

	Update the Infection nodes, so that they move, 
	and cause infected links
	===============
	*/
	void UpdateInfection(int i, int otherEnd, float dt)
	{
		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();

		// if we are fully infected link, make sure the nodes are as well.
		float nodeSpread;
		if (IsFullyInfected())
		{
			nodeSpread = 1.0f;
		}
		else
		{
			nodeSpread = m_infectionSpread[i];
		}

		for (int j=m_infectionNodes[i].Count-1 ; j>=0 ; --j)
		{
			int nodeID = m_infectionNodes[i][j];
			InfectionNodeData node = infectionNodeDataController.GetNode(nodeID);

			// if the gameobject has been disabled then dont update its time lapse because
			// that will cause it to hit a node when it shouldnt.
			if (!node.gameObject.active || node.GetStartLocationID() != m_locations[i].GetID())
			{// remove if we shouldnt be updating the link ( e.g. if a pod has been moved ) or the node has become diabled
				m_infectionNodes[i].RemoveAt(j);
			}
			else if (node.ApplyTimeLapse(dt, nodeSpread))
			{
				NodeHit(node, i, otherEnd);
				m_infectionNodes[i].RemoveAt(j);
			}
		}
	}

	/*
	===============
	UpdateInfectionSpread	
	===============
	*/
	void UpdateInfectionSpread(int i, int otherEnd, float dt)
	{
		float targetSpread = m_targetSpread[i];

		// if we are fully infected, make sure we visually are as well
		if (IsTargetSpreadFullyInfected())
		{
			targetSpread = 1.0f;
		}

		// interpolate towards our targetSpread
		if (m_infectionSpread[i] != targetSpread)
		{
			m_infectionSpread[i] = Mathf.MoveTowards(m_infectionSpread[i], targetSpread, dt * SPREAD_INTERP_SPEED);

			//if our interpolated spread is complete ( and our target spread is ) then inform anyone listening that we are fully infected
			if (m_infectionSpread[0] + m_infectionSpread[1] >= 1.0f && m_targetSpread[0] + m_targetSpread[1] >= 1.0f)
			{
				if (!m_locations[otherEnd].IsInfected() || !m_locations[otherEnd].IsAttachedToZomPod())
				{
					m_locations[otherEnd].Infect();
					SigslotController.SendSignal("OnLinkFullyInfected", new object[]{this});
				}
				this.SetFullyInfectedLinkSpread();
			}

			// if we are empty of spread nuke all of our infection nodes
			if (m_infectionSpread[i] <= 0.0f && m_targetSpread[i] <= 0.0f)
			{
				KillAllInfectionNodes(i);
			}

			SigslotController.SendSignal("OnLinkInfectionUpdated", new object[]{this});
		}
	}
	
	/*
	===============
	SetFullyInfectedLinkSpread
	===============
	*/
	void SetFullyInfectedLinkSpread()
	{
		m_targetSpread[0] = 0.55f;
		m_targetSpread[1] = 0.55f;
	}
	
	/*
	===============
	MoveNodeToNewLink

	Find another link to move this node
	to, or kills the node if there is
	no where to go.	
	===============
	*/
	void MoveNodeToNewLink(InfectionNodeData node, int i, int otherEnd)
	{
		GlobeLocationData globalLocation = m_locations[otherEnd];

		GlobeLocationLinkData bestLink = null;
		int linkIndex;
		int bestEnd;

		// if from zom pods find the first node with blank land as the new target else its just nearest node to target
		if (node.IsFromZomPod())
		{
			bestLink = globalLocation.GetBestLinkForSendingInfectionNodeOut(out linkIndex, out bestEnd, m_locations[i]);
		}
		else
		{
			bestLink = globalLocation.GetBestLinkForSendingInfectionNodeBack(out linkIndex, out bestEnd);
		}

		if (bestLink != null)
		{
			GlobeLocationData dest = bestLink.m_locations[bestEnd];
			node.Create(node.GetSpeed(), node.GetInfection(), globalLocation.GetID(), globalLocation.transform.position, dest.GetID(), dest.transform.position, node.IsFromZomPod());
			node.gameObject.SetActiveRecursively(true);

			bestLink.m_infectionNodes[linkIndex].Add(node.GetID());
		}
	}

	/*
	===============
	KillAllInfectionNodes
	===============
	*/
	public void KillAllInfectionNodes(int i)
	{
		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();

		for (int j=m_infectionNodes[i].Count-1 ; j>=0 ; --j)
		{
			int nodeID = m_infectionNodes[i][j];
			InfectionNodeData node = infectionNodeDataController.GetNode(nodeID);
			node.Kill();
		}
		m_infectionNodes[i].Clear();
	}

	/*
	===============
	GetInfectionTravellingA
	===============
	*/
	public float GetInfectionTravellingA()
	{
		return GetInfectionTravelling(0);
	}

	/*
	===============
	GetInfectionTravellingB
	===============
	*/
	public float GetInfectionTravellingB()
	{
		return GetInfectionTravelling(1);
	}

	/*
	===============
	GetInfectionTravelling
	===============
	*/
	private float GetInfectionTravelling(int i)
	{
		float result = 0.0f;
		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();
		foreach (int nodeId in m_infectionNodes[i])
		{
			InfectionNodeData node = infectionNodeDataController.GetNode(nodeId);
			result += node.GetInfection();
		}
		return result;
	}

	public int GetNumInfectionNodesA() { return m_infectionNodes[0].Count; }
	public int GetNumInfectionNodesB() { return m_infectionNodes[1].Count; }

	/*
	===============
	ReduceA
	===============
	*/
	public void ReduceA(float amount)
	{
		Reduce(0, 1, amount);
	}

	/*
	===============
	ReduceB
	===============
	*/
	public void ReduceB(float amount)
	{
		Reduce(1, 0, amount);
	}

	/*
	===============
	Reduce
	===============
	*/
	void Reduce(int i, int otherEnd, float amount)
	{
		m_targetSpread[i] = Mathf.Max(m_targetSpread[i] - amount, 0.0f);
	}

	/*
	===============
	GetSpreadFromA
	
	Get the infection spread from location A
	===============
	*/
	public float GetSpreadFromA()
	{
		return m_infectionSpread[0];
	}

	/*
	===============
	GetSpreadFromB
	
	Get the infection spread from location B
	===============
	*/
	public float GetSpreadFromB()
	{
		return m_infectionSpread[1];
	}

	/*
	===============
	GetTargetSpreadFromA
	===============
	*/
	public float GetTargetSpreadFromA()
	{
		return m_targetSpread[0];
	}

	/*
	===============
	GetTargetSpreadFromB
	===============
	*/
	public float GetTargetSpreadFromB()
	{
		return m_targetSpread[1];
	}

	/*
	===============
	GetTotalSpread
	===============
	*/
	public float GetTotalSpread()
	{
		return m_infectionSpread[0] + m_infectionSpread[1];
	}

	/*
	===============
	GetInfectionNodesInRange

	Get all the infection nodes within the
	given angle of the coords.	
	*/
	public void GetInfectionNodesInRange(Vector3 coords, float maxAngle, ref List<InfectionNodeData> nodesOut)
	{
		GetInfectionNodesInRange(0, coords, maxAngle, ref nodesOut);
		GetInfectionNodesInRange(1, coords, maxAngle, ref nodesOut);
	}

	/*
	===============
	GetInfectionNodesInRange
	===============
	*/
	void GetInfectionNodesInRange(int dirIndex, Vector3 coords, float maxAngle, ref List<InfectionNodeData> nodesOut)
	{
		InfectionNodeDataController infectionNodeDataController = InfectionNodeDataController.Instance();
		for (int i=0 ; i<m_infectionNodes[dirIndex].Count ; ++i)
		{			
			int nodeID = m_infectionNodes[dirIndex][i];
			InfectionNodeData node = infectionNodeDataController.GetNode(nodeID);
			float angle = Vector3.Angle(node.GetCurrentPosition(), coords);

			if (angle < maxAngle)
			{
				nodesOut.Add(node);
			}
		}
	}
}
