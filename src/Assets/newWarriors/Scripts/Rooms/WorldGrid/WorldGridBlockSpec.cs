/*
 * Holds a room tile's layout as lists of local cell coordinates. It answers which cells belong to
 * the tile, which are collision, exits or civilian spawn points, and which way each exit faces.
 * Every lookup is a linear scan using Coords.Equals. In the editor it builds child
 * WorldGridBlockInternalBlock objects, either a blank m_columns by m_rows grid or one child per
 * stored cell with exit and collision roles restored. An exit's position in m_exitCoords is the
 * index other code uses for it.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * 
 * 	A spec object and monobehaviour for creating WorldGridTiles
 * 
 */ 

public class WorldGridBlockSpec : MonoBehaviour 
{
	public List<Coords> m_gridSpaceBlocks = new List<Coords>(64);	// list of block coordinates that belong to this tile, if the block is not in this list, its empty
	public List<Coords> m_collision = new List<Coords>(32); 		// block coordinates, a list of blocks in this tile that are considered collision
	public List<Coords> m_civilianSpawnPoints = new List<Coords>(16); // block coordinates, a list of blocks that can spawn civilians
	public List<ExitCoords> m_exitCoords = new List<ExitCoords>(16); // block coordinates, a list of blocks exits
	
	public bool m_canBeUsedAsCivilianHideout;
	public int m_maxNumEnemies;
	public bool m_isSmallRoom;
	
	/// <summary>
	/// Sizes the blank grid that CreateNewBlock builds.
	/// </summary>
	public int m_columns = 20;
	public int m_rows = 20;
	
	public int m_maxNumZomPodsInRoom = 5;
	
	public void Clear()
	{
		m_exitCoords.Clear();
		m_gridSpaceBlocks.Clear();
		m_collision.Clear();
		m_civilianSpawnPoints.Clear();
	}
	
	public void CreateNewBlock(Transform tempParent)
	{
		// Moving the parent onto the tile first makes each child's local position its offset
		// within the tile. Cells are centred, so column 2 sits at 2.5 blocks.
		tempParent.position = transform.position;
		
		Vector3 offset = Vector3.zero;
		for (int z=0; z<m_rows; ++z) {
			for (int x=0; x<m_columns; ++x) {
				offset.x = (x+0.5f) * WorldGrid.BLOCK_SIZE;
				offset.z = (z+0.5f) * WorldGrid.BLOCK_SIZE;
				
				GameObject child = new GameObject("Block"+x+"_"+z);
				child.transform.parent = tempParent;
				child.transform.localPosition = offset;
				child.AddComponent<WorldGridBlockInternalBlock>();
			}
		}			
	}
	
	public void CreateGridSpaceBlocks(Transform tempParent)
	{
		tempParent.position = transform.position;
		
		Vector3 localOffset = Vector3.zero;
		
		foreach(Coords coord in m_gridSpaceBlocks) {
						
			localOffset.x = (coord.m_x + 0.5f) * WorldGrid.BLOCK_SIZE;
			localOffset.z = (coord.m_z + 0.5f) * WorldGrid.BLOCK_SIZE;
			
			GameObject child = new GameObject("Block"+coord.m_x+"_"+coord.m_z);
			child.transform.parent = tempParent;
			child.transform.localPosition = localOffset;
			WorldGridBlockInternalBlock comp = child.AddComponent<WorldGridBlockInternalBlock>();
			
			// Civilian spawn points are not restored here. An exit cell gets both the EXIT type
			// and a WorldGridExitSpec filled from its ExitCoords, the pairing that ToggleBlockType
			// otherwise keeps.
			foreach(ExitCoords exit in m_exitCoords) {
				if(coord.Equals(exit.m_Coords)) {
					comp.SetType(WorldGridBlockInternalBlock.BlockType.EXIT);
					
					WorldGridExitSpec exitComp = child.AddComponent<WorldGridExitSpec>();
					exitComp.CreateFromExitCood(exit);
				}
			}
			foreach(Coords coll in m_collision) {
				if(coord.Equals(coll)) {
					comp.SetType(WorldGridBlockInternalBlock.BlockType.COLLISION);
				}
			}
		}				
	}
	
	public bool IsBlockUsed(Coords coord)
	{
		foreach(Coords checkCoord in m_gridSpaceBlocks) {
			if(checkCoord.Equals(coord)) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsExit(Coords coord)
	{
		foreach(ExitCoords exit in m_exitCoords) {
			if(exit.m_Coords.Equals(coord)) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsCollision(Coords coord)
	{
		foreach(Coords coll in m_collision) {
			if(coll.Equals(coord)) {
				return true;
			}
		}
		
		return false;
	}
	
	public bool IsCivilianSpawnPoint(Coords coord)
	{
		foreach(Coords civ in m_civilianSpawnPoints) {
			if(civ.Equals(coord)) {
				return true;
			}
		}		
		
		return false;
	}
	
	public bool IsBlockEmpty(int i)
	{
		// Index i is into m_gridSpaceBlocks, not m_exitCoords. A cell counts as empty only when it
		// has none of the three roles.
		return !IsCollision(m_gridSpaceBlocks[i]) && !IsExit(m_gridSpaceBlocks[i]) && !IsCivilianSpawnPoint(m_gridSpaceBlocks[i]);
	}
	
	public bool IsCivilianSpawnPoint(int i)
	{
		return IsCivilianSpawnPoint(m_gridSpaceBlocks[i]);
	}
	
	public Coords.Direction GetExitDirection(Coords coords)
	{
		for(int i = 0; i < m_exitCoords.Count; ++i) {
			if(m_exitCoords[i].m_Coords.Equals(coords)) {
				return GetExitDirection(i);
			}
		}
		
		Debug.LogError("Couldn't find exit " + gameObject.name + " " + coords.m_x + " " + coords.m_z);
		// For a coordinate with no exit entry, the error is logged and NORTH is returned, so
		// callers still get a direction.
		return Coords.Direction.NORTH;
	}
	
	public Coords.Direction GetExitDirection(int i)
	{
		// An exit faces the side where the tile has no cell. If both neighbours along one axis
		// belong to the tile, the exit opens on the missing side across it, checking west before
		// east and north before south. For example, an exit with tile cells to the north, south
		// and east but not the west faces WEST. A corner exit, or one surrounded on all four
		// sides, falls through to the logged NORTH default.
		Coords testCoord = m_exitCoords[i].m_Coords;
		
		// check N opening
		Coords testCoord1 = new Coords(testCoord);
		testCoord1.Move(Coords.Direction.NORTH);
		bool north 	= IsBlockUsed(testCoord1);
		
		// check S opening
		Coords testCoord2 = new Coords(testCoord);
		testCoord2.Move(Coords.Direction.SOUTH);
		bool south 	= IsBlockUsed(testCoord2);
		
		// check E opening
		Coords testCoord3 = new Coords(testCoord);
		testCoord3.Move(Coords.Direction.EAST);
		bool east 	= IsBlockUsed(testCoord3);
		
		// check W opening
		Coords testCoord4 = new Coords(testCoord);
		testCoord4.Move(Coords.Direction.WEST);
		bool west 	= IsBlockUsed(testCoord4);
		
		if(north && south) {
			// need to have points both east and west
			if(!west) {
				return Coords.Direction.WEST;
			}
			if(!east) {
				return Coords.Direction.EAST;
			}
		}
		
		if(east && west) {
			// need to have points both north and south
			if(!north) {
				return Coords.Direction.NORTH;
			}
			if(!south) {
				return Coords.Direction.SOUTH;
			}
		}
		
		Debug.LogError("Couldn't find exit direction EXIT = " + i + ", SPEC = " + gameObject.name + "     N="+north + " E="+east + " S="+south + " W="+west + "       " + testCoord.m_x + " " + testCoord.m_z);
		return Coords.Direction.NORTH;
	}
	
	public Vector3 GetExitDirectionVector(int i)
	{
		Coords.Direction exitDirection = GetExitDirection(i);
		
		if(exitDirection == Coords.Direction.NORTH) {
			return Vector3.forward;
		}
		if(exitDirection == Coords.Direction.SOUTH) {
			return Vector3.back;
		}
		if(exitDirection == Coords.Direction.EAST) {
			return Vector3.right;
		}
		
		return Vector3.left; // shoould be west
	}
	
	public Vector3 GetExitDirectionVector(Coords coords)
	{
		for(int i = 0; i < m_exitCoords.Count; ++i) {
			if(m_exitCoords[i].m_Coords.Equals(coords)) {
				return GetExitDirectionVector(i);
			}
		}
		
		Debug.LogError("Couldn't find exit EXIT " + gameObject.name + " " + coords.m_x + " " + coords.m_z);
		// No real exit direction yields Vector3.up, so callers can tell this fallback apart.
		return Vector3.up;
	}
	
	public int GetExitWidth(int i)
	{
		return m_exitCoords[i].m_gridWidth;
	}
	
	public Coords GetExitExtentCoordinate(int i)
	{
		// Finds the last cell of a wide exit. The span runs east for NORTH and SOUTH exits and
		// north for EAST and WEST ones, so width 3 moves two cells and width 1 returns the exit
		// cell itself.
		Coords coords = m_exitCoords[i].m_Coords;
		
		Coords.Direction exitDirection = GetExitDirection(i);
		
		if(exitDirection == Coords.Direction.NORTH) {
			exitDirection = Coords.Direction.EAST;
		}
		else if(exitDirection == Coords.Direction.SOUTH) {
			exitDirection = Coords.Direction.EAST;
		}
		else if(exitDirection == Coords.Direction.EAST) {
			exitDirection = Coords.Direction.NORTH;
		}
		else {
			exitDirection = Coords.Direction.NORTH;
		}
		
		coords.Move(exitDirection, m_exitCoords[i].m_gridWidth-1);
						
		return coords;
	}
}
