/*
 * Assigns missions to the map markers among this object's children and tracks which markers are
 * free. Each time the object is enabled, a coroutine collects the markers and sorts them by name
 * to give them stable indices. It then waits until mission data exists and is ready, rebinds
 * missions that already carry a node index, and picks nodes for the rest by locale and XP level.
 * Binding moves a node from the available list to the used list and writes the index onto the
 * mission, and ReleaseMapNode reverses this. IsReady stays false from disable until the coroutine
 * finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionMapNodeController : MonoBehaviour
{
	// Singleton
	
	private static MissionMapNodeController	g_instance = null;
	public static MissionMapNodeController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		// Each Awake overwrites the static, so Instance returns the controller that woke last.
		g_instance = this;
	}
	
	// End Singleton
	
	
	// Map node data

	private MissionMapNode[]				m_mapNodes;
	/// <summary>
	/// Indices returned by FindBestAvailableNode point into this list, not m_mapNodes, and they
	/// shift as nodes are removed.
	/// </summary>
	private List<MissionMapNode>			m_availableMapNodes;
	private List<MissionMapNode>			m_usedMapNodes = new List<MissionMapNode>(32);
	
	private bool							m_isReady = false;
	
	private void OnEnable()
	{	
		StartCoroutine(ResetMapNodes());
	}
	
	private void OnDisable()
	{
		m_isReady = false;
	}

	private IEnumerator ResetMapNodes()
	{		
		MissionMapNode[] foundMapNodes = 
		transform.GetComponentsInChildren<MissionMapNode>(true);
		
		// Polls once per frame until child markers exist.
		while (foundMapNodes.Length == 0)
		{
			yield return 0;		
			foundMapNodes = transform.GetComponentsInChildren<MissionMapNode>(true);
		}

		m_availableMapNodes = new List<MissionMapNode>(foundMapNodes);
		// Name order fixes each node's index across runs, so a stored m_mapNodeIndex names the
		// same marker again.
		m_availableMapNodes.Sort
		(
			delegate(MissionMapNode a, MissionMapNode b)
			{
				return a.name.CompareTo(b.name);
			}
		);
		
		m_mapNodes = m_availableMapNodes.ToArray();
		for (int i = 0; i < m_mapNodes.Length; i++)
		{
			m_mapNodes[i].m_nodeIndex = i;
			m_mapNodes[i].m_mission = null;
		}
		m_usedMapNodes.Clear();
		
		MissionData missionData = GameData.GetMissionData();
		while(missionData == null)
		{
			yield return 0;	
			missionData = GameData.GetMissionData();		
		}
		
		while(!missionData.IsReady())
		{
			yield return 0;			
		}
		
		// Init this controller with all currenty generated missions
		int numMissions = missionData.GetNumMissions();
		// Pre-bound missions go first, so their nodes leave the free list before the second pass
		// picks free nodes for the rest.
		for (int i = 0; i < numMissions; i++)
		{
			AvailableMission mission = missionData.GetMission(i);
			if (mission.m_mapNodeIndex >= 0) // Bound to a specific map node, probably just loaded
			{
				BindMapNodeToMission(mission.m_mapNodeIndex, mission);
			}
		}
		
		// Assign free nodes to any unassigned missions
		for (int i = 0; i < numMissions; i++)
		{
			AvailableMission mission = missionData.GetMission(i);
			if (mission.m_mapNodeIndex < 0)
			{
				int bestNodeIndex = FindBestAvailableNode(mission.GetXPLevel(), mission.m_locale);
				if (bestNodeIndex >= 0)
				{
					// bestNodeIndex indexes m_availableMapNodes, so it is converted to the node's
					// fixed m_nodeIndex before binding.
					BindMapNodeToMission(m_availableMapNodes[bestNodeIndex].m_nodeIndex, mission);
				}
			}
		}
		
		// Turn off icons on unused
		for (int i = 0; i < m_mapNodes.Length; i++)
		{
			m_mapNodes[i].ToggleUnselectedIcon(m_mapNodes[i].m_mission != null);	
			m_mapNodes[i].ToggleSelectedIcon(false);
		}
		
		m_isReady = true;
	}
	
	/// <summary>
	/// Only nodes with the same locale qualify, at the mission's level or up to three below it. For
	/// example, a level 5 mission gets a random level 5 node, else a random level 4, then 3, then 2
	/// node, but never a level 6 or 1 node. The method returns -1 when nothing fits.
	/// </summary>
	private int FindBestAvailableNode(int xpLevel, eLocaleOld locale)
	{
		// Search for a node the the same locale and xp within range... of 3
		
		List<int> matchingNodes = new List<int>(16);	
		List<int> xp1Nodes 		= new List<int>(16);
		List<int> xp2Nodes 		= new List<int>(16);
		List<int> xp3Nodes 		= new List<int>(16);
		
		for (int i = 0; i < m_availableMapNodes.Count; i++)
		{
			MissionMapNode node = m_availableMapNodes[i];
			
			// Match locale
			if (node.m_locale == locale)
			{
				if (xpLevel == node.m_xpLevel)
				{
					matchingNodes.Add(i);
				}
				else if (xpLevel - 1 == node.m_xpLevel)
				{
					xp1Nodes.Add(i);
				}
				else if (xpLevel - 2 == node.m_xpLevel)
				{
					xp2Nodes.Add(i);
				}
				else if (xpLevel - 3 == node.m_xpLevel)
				{
					xp3Nodes.Add(i);
				}
			}
		}
		
    	if (matchingNodes.Count > 0)
		{
			return matchingNodes[Random.Range(0, matchingNodes.Count)];
		}
		
		if (xp1Nodes.Count > 0)
		{
			return xp1Nodes[Random.Range(0, xp1Nodes.Count)];
		}
		
		if (xp2Nodes.Count > 0)
		{
			return xp2Nodes[Random.Range(0, xp2Nodes.Count)];
		}
		
		if (xp3Nodes.Count > 0)
		{
			return xp3Nodes[Random.Range(0, xp3Nodes.Count)];
		}
				
		Debug.LogWarning("Couldn't find free map node for " + locale + " at level " + xpLevel);
		return -1;
	}
	
	private void BindMapNodeToMission(int nodeIndex, AvailableMission mission)
	{
		m_mapNodes[nodeIndex].m_mission = mission;
		mission.m_mapNodeIndex = nodeIndex;
		
		// Keeps the free and used lists disjoint, so a bound node cannot be picked again.
		m_availableMapNodes.Remove(m_mapNodes[nodeIndex]);
		m_usedMapNodes.Add(m_mapNodes[nodeIndex]);
	}
	
	public void ReleaseMapNode(int nodeIndex)
	{
		MissionMapNode mapNode = m_mapNodes[nodeIndex];
		mapNode.m_mission = null;
		
		m_availableMapNodes.Add(mapNode);
		m_usedMapNodes.Remove(mapNode);
	}
	
	public int GetNextAvailableMapNodeIndex()
	{
		// Assume they're ordered by XP
		if (m_availableMapNodes.Count > 0)
		{
			// Initially this list is in name order, but released nodes are appended at the end.
			return m_availableMapNodes[0].m_nodeIndex;
		}
		
		return -1;
	}
	
	public eLocaleOld GetNodeLocale(int nodeIndex)
	{
		return m_mapNodes[nodeIndex].m_locale;
	}
	
	public bool IsReady()
	{
		return m_isReady;
	}
}
