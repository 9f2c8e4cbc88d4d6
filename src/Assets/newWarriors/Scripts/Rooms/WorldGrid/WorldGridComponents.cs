/*
 * Holds an editor copy of one exit's settings: CreateFromExitCood loads width, blocker, door
 * requirements and spawner flag from an ExitCoords, and CopyToExitCood writes the same four fields
 * back.
 */
using UnityEngine;

public class WorldGridExitSpec : MonoBehaviour {
	
	public GameObject 			m_customBlocker;
	public eDoorRequirements 	m_doorRequirements;
	public int					m_width = 1;
	
	public bool					m_allowEnemySpawner = true;
	
	public void CreateFromExitCood(ExitCoords exitCo)
	{
		m_width = exitCo.m_gridWidth;
		m_customBlocker = exitCo.m_customBlocker;
		m_doorRequirements = exitCo.m_doorRequirements;
		
		m_allowEnemySpawner = exitCo.m_allowEnemySpawner;
	}
	
	public void CopyToExitCood(ExitCoords exitCo)
	{
		exitCo.m_gridWidth = m_width;
		exitCo.m_customBlocker = m_customBlocker;
		exitCo.m_doorRequirements = m_doorRequirements;
		exitCo.m_allowEnemySpawner = m_allowEnemySpawner;
	}
}
