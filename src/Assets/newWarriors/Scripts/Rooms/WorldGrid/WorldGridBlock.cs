/*
 * Models a placed room tile at run time. It pairs a WorldGridBlockSpec layout with its transform's
 * world position, and keeps one slot per spec exit for the BlockJoin that links it to a neighbour.
 * Awake sizes those slots from the spec, so exit index i in every method here refers to
 * m_spec.m_exitCoords[i]. SetExitJoin and RemoveExitJoin fill and clear the slots, and the
 * connection queries read them. Grid and world conversions add the spec's local cell coordinates
 * to the transform position, scaled by WorldGrid.BLOCK_SIZE. Visibility comes from callbacks that
 * a child RelayVisibilityMessages relays.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGridBlock : MonoBehaviour
{
	public WorldGridBlockSpec m_spec;
	
	/// <summary>
	/// One slot per spec exit, where null means the exit is unjoined. The count below assumes each
	/// slot is set once before it is cleared once, since neither method checks the slot's previous
	/// value.
	/// </summary>
	BlockJoin[] m_exitJoins;
	int m_numJoinedExits = 0;
	
	bool m_hasBeenSeen = false;
	bool m_isVisible = false;
	
	public int m_maxNumToAllowPerLevel = 100000;
	int m_maxNumEnemies = 10000;
	
	public static bool g_ignoreVisibilityMessages = true;
	
	void Awake()
	{
		m_exitJoins = new BlockJoin[m_spec.m_exitCoords.Count];
	}
	
	void Start()
	{
		// Without a relaying child the callbacks are never hooked up, so m_isVisible and
		// m_hasBeenSeen both stay false.
		RelayVisibilityMessages comp = gameObject.GetComponentInChildren<RelayVisibilityMessages>();
		if(comp != null) {
			comp.m_visibleCallbacks.Add(OnBecameVisible);
			comp.m_invisibleCallbacks.Add(OnBecameInvisible);
		}
	}
	
	public void OverrideMaxNumEnemies(int maxEnemies)
	{
		m_maxNumEnemies = maxEnemies;
	}
	public int GetOverridenMaxNumEnemies()
	{
		return m_maxNumEnemies;
	}
	
	void OnBecameVisible()
	{
		m_isVisible = true;
		// While g_ignoreVisibilityMessages is true, the seen flag is cleared here and never set,
		// so HasBeenSeen reports only current visibility. When the flag is false, becoming visible
		// marks the block seen, and it stays seen.
		m_hasBeenSeen = !g_ignoreVisibilityMessages;
	}
	void OnBecameInvisible()
	{
		m_isVisible = false;
		m_hasBeenSeen |= !g_ignoreVisibilityMessages;
	}	
	
	public bool HasBeenSeen()
	{
		return m_hasBeenSeen || m_isVisible;
	}
		
	public void SetExitJoin(int i, BlockJoin join)
	{
		m_exitJoins[i] = join;
		++m_numJoinedExits;		
	}
	
	public void RemoveExitJoin(int i)
	{
		m_exitJoins[i] = null;
		--m_numJoinedExits;
	}
	
	public bool IsExitConnected(int exitIndex)
	{
		return m_exitJoins[exitIndex] != null;
	}
	
    public GameObject GetCustomExitBlocker(int exitIndex)
	{
		return m_spec.m_exitCoords[exitIndex].m_customBlocker;
	}
	
	public eDoorRequirements GetExitDoorRequirements(int exitIndex)
	{
		return m_spec.m_exitCoords[exitIndex].m_doorRequirements;
	}
	
	public bool IsConnectedTo(WorldGridBlock other)
	{
		return GetConnectedExitIndex(other) != -1;
	}
	
	public int GetConnectedExitIndex(WorldGridBlock other)
	{
		for(int i = 0; i < m_exitJoins.Length; ++i) {
			if(m_exitJoins[i] != null) {
				// A join holds this block on one side, so the other block may sit on either side.
				// The first matching exit wins, and passing this block itself matches any joined
				// exit.
				if(m_exitJoins[i].m_blockA == other || m_exitJoins[i].m_blockB == other) {
					return i;
				}
			}
		}
		
		return -1;
	}
	
	public WorldGridBlock GetConnectedBlock(int exitIndex)
	{
		// Precondition: the exit must be joined (see IsExitConnected), because a null slot is
		// dereferenced here. The join does not fix which side this block is on, so the opposite
		// side is returned.
		if(m_exitJoins[exitIndex].m_blockA == this) {
			return m_exitJoins[exitIndex].m_blockB;
		}
		return m_exitJoins[exitIndex].m_blockA; 
	}
	
	public int GetConnectedBlocksExitIndex(int exitIndex)
	{
		if(m_exitJoins[exitIndex].m_blockA == this) {
			return m_exitJoins[exitIndex].m_exitIndexB;
		}
		return m_exitJoins[exitIndex].m_exitIndexA; 
	}
	
	public bool IsExitConnectedTo(List<WorldGridBlock> others)
	{
		foreach(WorldGridBlock other in others) {
			if(IsConnectedTo(other)) {
				return true;
			}
		}
		
		return false;
	}
	
	public Coords GetWorldCoords()
	{
		// The cast truncates toward zero, so a position of -0.5 blocks gives cell 0, not -1.
		return new Coords((int)(transform.position.x/WorldGrid.BLOCK_SIZE), 
							(int)(transform.position.z/WorldGrid.BLOCK_SIZE));
	}
	
	public Coords GetLocalExitGridCoords(int i)
	{
		return new Coords(m_spec.m_exitCoords[i].m_Coords);
	}
	
	public Coords GetWorldExitGridCoords(int i)
	{
		return new Coords((int)(transform.position.x/WorldGrid.BLOCK_SIZE + m_spec.m_exitCoords[i].m_Coords.m_x),
							(int)(transform.position.z/WorldGrid.BLOCK_SIZE + m_spec.m_exitCoords[i].m_Coords.m_z));
	}
	
	public Vector3 GetWorldSpaceGridSpacePosition(int blockIndex)
	{		
		Vector3 w = Vector3.zero;
		w.x = transform.position.x + (m_spec.m_gridSpaceBlocks[blockIndex].m_x + 0.5f) * WorldGrid.BLOCK_SIZE;
		w.z = transform.position.z + (m_spec.m_gridSpaceBlocks[blockIndex].m_z + 0.5f) * WorldGrid.BLOCK_SIZE;
		
		return w;
	}
	
	public Vector3 GetWorldSpaceExitPosition(int exitIndex)
	{
		Vector3 w = Vector3.zero;
		// Starts from the exit cell's corner, without the +0.5 centring used for grid cells, then
		// moves to the midpoint of the exit's outer edge. With B = BLOCK_SIZE, a NORTH exit of
		// width 2 at local (3,4) ends at x = 3B + 2*0.5*B = 4B and z = 4B + B = 5B from the block
		// origin.
		w.x = transform.position.x + m_spec.m_exitCoords[exitIndex].m_Coords.m_x * WorldGrid.BLOCK_SIZE;
		w.z = transform.position.z + m_spec.m_exitCoords[exitIndex].m_Coords.m_z * WorldGrid.BLOCK_SIZE;
		
		Coords.Direction exitDirection = GetExitDirection(exitIndex);

		if(exitDirection == Coords.Direction.NORTH) {
			w.x += GetExitWidth(exitIndex) * 0.5f * WorldGrid.BLOCK_SIZE;
			w.z += WorldGrid.BLOCK_SIZE;
		}
		else if(exitDirection == Coords.Direction.EAST) {
			w.x += WorldGrid.BLOCK_SIZE;
			w.z += GetExitWidth(exitIndex) * 0.5f * WorldGrid.BLOCK_SIZE;
		}
		else if(exitDirection == Coords.Direction.SOUTH) {
			w.x += GetExitWidth(exitIndex) * 0.5f * WorldGrid.BLOCK_SIZE;
		}
		else {
			w.z += GetExitWidth(exitIndex) * 0.5f * WorldGrid.BLOCK_SIZE;
		}

		return w;
	}
	
	public Vector3 GetWorldSpaceCivilanSpawnPoint(int spawnPointIndex)
	{		
		Vector3 w = Vector3.zero;
		w.x = transform.position.x + (m_spec.m_civilianSpawnPoints[spawnPointIndex].m_x + 0.5f) * WorldGrid.BLOCK_SIZE;
		w.z = transform.position.z + (m_spec.m_civilianSpawnPoints[spawnPointIndex].m_z + 0.5f) * WorldGrid.BLOCK_SIZE;
		
		return w;
	}
	
	public int GetNumExits()
	{
		return m_exitJoins.Length;
	}
	
	public int GetNumExitsAvailable()
	{
		return m_exitJoins.Length - m_numJoinedExits;
	}
	
	public Coords.Direction GetEntranceDirection(int i)
	{
		Coords.Direction exitDirection = GetExitDirection(i);
		
		if(exitDirection == Coords.Direction.NORTH) {
			return Coords.Direction.SOUTH;
		}
		if(exitDirection == Coords.Direction.SOUTH) {
			return Coords.Direction.NORTH;
		}
		if(exitDirection == Coords.Direction.EAST) {
			return Coords.Direction.WEST;
		}
		
		return Coords.Direction.EAST; // should be west
	}
	
	public Coords.Direction GetExitDirection(int i)
	{
		return m_spec.GetExitDirection(i);
	}
	
	public Vector3 GetExitDirectionVector(int i)
	{
		return m_spec.GetExitDirectionVector(i);
	}
	
	public int GetExitWidth(int i)
	{
		return m_spec.GetExitWidth(i);
	}
}
