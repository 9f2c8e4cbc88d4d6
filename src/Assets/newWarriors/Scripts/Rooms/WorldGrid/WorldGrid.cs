/*
 * Keeps a level's blocks and their role lists (player spawns, escort ends, enemy spawns, civilian
 * hideouts) alongside a column-by-row byte grid that classifies world positions. Create must run
 * before any cell lookup, and world x and z map to cells by dividing by BLOCK_SIZE. RemoveBlock
 * deletes a block's joins and takes it out of the block list and every role list. Distance queries
 * walk block connections depth-first through a shared visited set. A separate pass marks path-grid
 * cells solid near child colliders and then sets a flag that callers can poll.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WorldGrid : MonoBehaviour
{
	public List<WorldGridBlock> m_blocks = new List<WorldGridBlock>(128);
	public List<BlockJoin> m_blockJoins = new List<BlockJoin>(128);
	public List<WorldGridBlock> m_civilianHideouts = new List<WorldGridBlock>(16);
	
	public List<WorldGridBlock> m_playerSpawnBlocks = new List<WorldGridBlock>(2);
	public List<WorldGridBlock> m_escortEndBlocks = new List<WorldGridBlock>(2);
	public List<WorldGridBlock> m_enemySpawnBlocks = new List<WorldGridBlock>(16);
	public List<RepairableObject> m_objectsToRepair = new List<RepairableObject>(8);
	
	public int m_numEnemiesSpawned;
	public int m_numIntelSpawned;
	
	public const float BLOCK_SIZE = 2.0f;
	
	/// <summary>
	/// Indexed [column, row]. FREE_INDEX marks an unused cell, NON_PLAYABLE_AREA_INDEX marks an
	/// unplayable one, and any lower value counts as a room.
	/// </summary>
	public byte[,] m_gridToBlockIndex;
	public const byte FREE_INDEX = 255;
	public const byte NON_PLAYABLE_AREA_INDEX = 254;
	
	/// <summary>
	/// Assigned in Awake, so Instance returns null until some WorldGrid has woken.
	/// </summary>
	static WorldGrid g_instance = null;
	public static WorldGrid Instance()
	{
		return g_instance;
	}
	
	int m_numRows;
	int m_numColumns;
	bool m_isReady = false;
		
	bool m_simplePathComplete = false;
	
	HashSet<WorldGridBlock> m_visitedBlocks = new HashSet<WorldGridBlock>();
	
	/// <summary>
	/// Stores the dimensions and sets every cell to FREE_INDEX; for example, Create(10, 5) covers
	/// world x 0 to 20 and z 0 to 10.
	/// </summary>
	public void Create(int columns, int rows)
	{
		m_numRows = rows;
		m_numColumns = columns;
		m_gridToBlockIndex = new byte[columns, rows];
		
		for (int y=0; y<rows; ++y) {
			for (int x=0; x<columns; ++x) {
				m_gridToBlockIndex[x, y] = FREE_INDEX;
			}
		}
	}
	
	public int GetNumRows()
	{
		return m_numRows;
	}
	public int GetNumColumns()
	{
		return m_numColumns;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	void OnDisable()
	{
		m_isReady = false;
	}
	
	public bool IsReady()
	{
		return m_isReady;
	}
	public bool IsSimplePathComplete()
	{
		return m_simplePathComplete;
	}
	public void SetReady()
	{
		m_isReady = true;
	}

	/// <summary>
	/// Needs at least one player spawn block, because it reads element 0. A target that is the
	/// spawn block or is connected to it directly gives 0.
	/// </summary>
	public float GetDistanceFromSpawnBlock(WorldGridBlock targetBlock)
	{
		WorldGridBlock startBlock = m_playerSpawnBlocks[0];
		
		if(startBlock == targetBlock || startBlock.IsConnectedTo(targetBlock)) {
			return 0.0f;
		}
		
		// The visited set is shared with the recursion, so it is cleared before every search.
		m_visitedBlocks.Clear();
		return RecursivelyFindDistanceBetweenBlocks(startBlock, -1, targetBlock);
	}

	/// <summary>
	/// Depth-first search that returns the length of the first route it finds, which need not be
	/// the shortest. The result is -1 when the target is unreachable from this branch. An entry
	/// exit of -1 marks the spawn block, which has no entry exit.
	/// </summary>
	float RecursivelyFindDistanceBetweenBlocks(WorldGridBlock startBlock, int startBlockExitIndex, WorldGridBlock targetBlock)
	{
		// Add returns false for a block already on the search, which stops cycles.
		if(!m_visitedBlocks.Add(startBlock)) {
			return -1;
		}
		
		int connectedExitIndex = startBlock.GetConnectedExitIndex(targetBlock);
		
		if(connectedExitIndex != -1) {
			int connectedBlocksExitIndex = startBlock.GetConnectedBlocksExitIndex(connectedExitIndex);
			// Measures from this block's entry exit to the target's exit on the joining side.
			return (startBlock.GetWorldSpaceExitPosition(startBlockExitIndex) - targetBlock.GetWorldSpaceExitPosition(connectedBlocksExitIndex)).magnitude;
		}
		
		for(int i = 0; i < startBlock.GetNumExits(); ++i) {
			if(startBlock.IsExitConnected(i) && i != startBlockExitIndex) {
				float dist = RecursivelyFindDistanceBetweenBlocks(startBlock.GetConnectedBlock(i), startBlock.GetConnectedBlocksExitIndex(i), targetBlock);
	
				if(dist >= 0.0f) {
					// Each block contributes the span from its entry exit to the exit it leaves
					// by; the starting block has no entry exit, so it contributes nothing.
					return startBlockExitIndex == -1 ? dist : dist + (startBlock.GetWorldSpaceExitPosition(startBlockExitIndex) - startBlock.GetWorldSpaceExitPosition(i)).magnitude;
				}
			}
		}
		
		return -1;
	}
	
	public bool IsPositionInARoom(Vector3 worldPosition)
	{
		// The int cast truncates toward zero, so x = 5.3 gives column 2, and x = -1.0 also gives
		// column 0 and passes the bounds check.
		int c	= (int) (worldPosition.x / BLOCK_SIZE);
		int r	= (int) (worldPosition.z / BLOCK_SIZE);
		
		if (c < 0 || c >= m_numColumns || r < 0 || r >= m_numRows) {
			return false; // outside
		}
			
		return m_gridToBlockIndex[c, r] < NON_PLAYABLE_AREA_INDEX;
	}
	
	public int GetRoomIndex(Vector3 worldPosition)
	{
		int c = (int) (worldPosition.x / BLOCK_SIZE);
		int r = (int) (worldPosition.z / BLOCK_SIZE);
		
		if (c < 0 || c >= m_numColumns || r < 0 || r >= m_numRows) {
			// A position off the grid reports the non-playable marker.
			return NON_PLAYABLE_AREA_INDEX; // outside
		}
		
		return m_gridToBlockIndex[c, r];
	}
	
	/// <summary>
	/// Linear scan that matches on gameObject. It logs a warning and returns -1 when the block is
	/// absent.
	/// </summary>
	public int GetBlockIndex(WorldGridBlock block)
	{
		for(int i = 0; i < m_blocks.Count; ++i) {
			if(block.gameObject == m_blocks[i].gameObject) {
				return i;
			}
		}
		
		Debug.LogWarning("Couldnt find index of block " + block.name);
		return -1;
	}
	
	/// <summary>
	/// Has no bounds check, so out-of-range arguments throw.
	/// </summary>
	public bool IsGridSpaceFree(int column, int row)
	{
		return (m_gridToBlockIndex[column, row] == FREE_INDEX);
	}
		
	public int GetNumBlocks()
	{
		return m_blocks.Count;
	}
	
	public byte AddBlock(WorldGridBlock block)
	{	
		m_blocks.Add(block);
		
		// The index is cast to byte, so it stays below both marker values only while the list
		// holds fewer than 254 blocks.
		return (byte)(m_blocks.Count - 1);
	}
	
	public void RemoveBlock(WorldGridBlock block)
	{
		// Iterates backwards so that RemoveAt does not skip the entry that moves down into the
		// freed slot.
		for(int i = m_blockJoins.Count-1; i >= 0; --i) {
			if(m_blockJoins[i].m_blockA == block || m_blockJoins[i].m_blockB == block) {
				m_blockJoins[i].DeleteLinks();
				m_blockJoins.RemoveAt(i);
			}
		}
		
		m_blocks.Remove(block);
		m_civilianHideouts.Remove(block);
		m_playerSpawnBlocks.Remove(block);
		m_escortEndBlocks.Remove(block);
		m_enemySpawnBlocks.Remove(block);
	}
	
	public bool IsCivilianHideout(WorldGridBlock block)
	{
		return m_civilianHideouts.Contains(block);
	}
	
	public bool IsPlayerSpawnBlock(WorldGridBlock block)
	{
		return m_playerSpawnBlocks.Contains(block);
	}
	
	public bool IsExtractionEndBlock(WorldGridBlock block)
	{
		return m_escortEndBlocks.Contains(block);
	}
	
	public bool IsEnemySpawnBlock(WorldGridBlock block)
	{
		return m_enemySpawnBlocks.Contains(block);
	}
	
	public void CreateSimplePath()
	{
		CreatePathCoroutine();
	}
	
	/// <summary>
	/// Runs entirely within one call. It needs a PathGridComponent in the scene.
	/// </summary>
	void CreatePathCoroutine()
	{
		PathGridComponent pathGridComponent = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
		SimpleAI.Navigation.PathGrid path  = pathGridComponent.PathGrid;
		int count = 5000;
		
		int totalChecked = 0; 
		
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			if((collider.gameObject.layer & LayerManager.m_playerMovementLayers.value) != 0) {
				continue; // already matches player movement?
			}
			
			Bounds bounds = collider.bounds;

			int start_x 	= (int) ((bounds.min.x - path.Origin.x) / path.CellSize);
			int end_x		= (int) ((bounds.max.x - path.Origin.x) / path.CellSize);
			
			int start_z 	= (int) ((bounds.min.z - path.Origin.z) / path.CellSize);
			int end_z 		= (int) ((bounds.max.z - path.Origin.z) / path.CellSize);
			
			// Widens each collider's cell range by one cell on every side. The upper clamp equals
			// the column count because the loops below stop before the end value.
			start_x 		= Mathf.Clamp(start_x-1, 0, pathGridComponent.m_numberOfColumns);
			end_x 			= Mathf.Clamp(end_x+1, 0, pathGridComponent.m_numberOfColumns);
			
			start_z 		= Mathf.Clamp(start_z-1, 0, pathGridComponent.m_numberOfRows);
			end_z 			= Mathf.Clamp(end_z+1, 0, pathGridComponent.m_numberOfRows);
						
			for (int z = start_z; z < end_z; ++z)
			{
				for (int x = start_x; x < end_x; ++x)
				{
					// Row-major cell index; with 100 columns, x = 3 and z = 2 give cell 203.
					int cell = z * pathGridComponent.m_numberOfColumns + x;

					Vector3 cellCenter = path.GetCellCenter(cell);

					// The radius is just under half a cell, so the test sphere stays inside its
					// own cell.
					if (Physics.CheckSphere(cellCenter, pathGridComponent.m_cellSize*0.45f, (int)LayerManager.m_playerMovementLayers))
					{
						path.SetSolidity(cell, true);
					}
					
					--count;
					if(count == 0) {
						count = 5000;
					}	
					
					totalChecked++;
				}
			}
		}
		
		
		Debug.Log("Finished Generating Simple path " + totalChecked);
		// Callers poll this flag through IsSimplePathComplete.
		m_simplePathComplete = true;
	}
}
