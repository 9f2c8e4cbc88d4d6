/*
 * Serializable settings for one exit: door requirement, grid coordinates, width in grid cells,
 * spawner permission and an optional blocker object.
 */
using UnityEngine;

[System.Serializable]
public class ExitCoords
{
  public eDoorRequirements m_doorRequirements = eDoorRequirements.NO_DOOR;
  public Coords m_Coords = new Coords( 0, 0 );
  public int m_gridWidth = 1;
  public bool m_allowEnemySpawner = true;
  public GameObject m_customBlocker = null;
}
