/*
 * Builds a procedural level at runtime by joining room prefabs (WorldGridBlock templates) exit to
 * exit on a WorldGrid of 2-unit cells, then adds filler walls, scenery, ground, doors, AI
 * waypoints, enemies, civilians, pickups and mode objectives. CreateProceduralLevel drives the
 * pass: PopulateRoomBlocks picks a layout routine from the LevelSpec mode, and each routine grows
 * rooms through CreateBlockOnExit, which fits a template's footprint into free grid cells and
 * records a BlockJoin. The shared m_availableExits scratch list and the per-template budgets in
 * m_blocksToNumRemaining carry state between routines, so most routines clear and refill the list
 * first. Start must run before a build.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;

public class LevelCreator : MonoBehaviour 
{
	/// <summary>
	/// Names one exit of a placed block by pairing the block with an exit index; every geometry
	/// query goes to that block, so an ExitID is only meaningful while its owning block exists.
	/// </summary>
	class ExitID
	{
		public WorldGridBlock m_owningBlock;
		public int m_exitIndex;

		public ExitID(WorldGridBlock block, int exitIndex)
		{
			m_owningBlock = block;
			m_exitIndex = exitIndex;
		}

		/// <summary>
		/// True when the two exits face each other across a cell boundary. This exit's direction
		/// must equal the other's entrance direction, and one step from this exit's grid cell must
		/// land on the other exit's cell; only x and z are compared. Example: an exit at (10,4)
		/// facing +x steps to (11,4), so an exit of the other block at (11,4) with entrance
		/// direction +x matches.
		/// </summary>
		public bool AreMatching(ExitID other)
		{
			Coords.Direction thisDir = m_owningBlock.GetExitDirection(m_exitIndex);
			Coords.Direction otherDir = other.m_owningBlock.GetEntranceDirection(other.m_exitIndex);
			if (thisDir == otherDir)
			{
				Coords thisEntrance = m_owningBlock.GetWorldExitGridCoords(m_exitIndex);
				thisEntrance.Move(thisDir);
				Coords otherEntrance = other.m_owningBlock.GetWorldExitGridCoords(other.m_exitIndex);
				if (thisEntrance.m_x == otherEntrance.m_x && thisEntrance.m_z == otherEntrance.m_z)
				{
					return true;
				}
			}
			return false;
		}

		public Vector3 GetWorldPosition()
		{
			return m_owningBlock.GetWorldSpaceExitPosition(m_exitIndex);
		}

		public Vector3 GetWorldExitDirection()
		{
			return m_owningBlock.GetExitDirectionVector(m_exitIndex);
		}

		/// <summary>
		/// Reads the per-exit flag from the owning block's spec, so m_exitIndex must be within that
		/// spec's m_exitCoords.
		/// </summary>
		public bool CanEnemySpawnerBeAttached()
		{
			return m_owningBlock.m_spec.m_exitCoords[m_exitIndex].m_allowEnemySpawner;
		}
	};

	/// <summary>
	/// Pairs an exit with a precomputed score so SortExitsForEnemySpawnBlocks can sort without
	/// rescoring inside the comparer.
	/// </summary>
	class ExitIndexToScore
	{
		public ExitID m_exitID;
		public float m_score;

		public ExitIndexToScore(){}
	};

	public bool m_overrideAmbientLight;
	public Color m_ambientLightColour = Color.black;

	/// <summary>
	/// World-unit band used by ScoreZomPodMarker: a marker whose nearest bias point lies strictly
	/// between these distances gets the highest scores.
	/// </summary>
	public float m_minDistanceBetweenPods = 60.0f;
	public float m_maxDistanceBetweenPods = 120.0f;

	public List<WorldGridBlock> m_spawnBlocks;
	public List<WorldGridBlock> m_escortEndBlocks;
	public List<WorldGridBlock> m_enemySpawnBlocks;
	public List<WorldGridBlock> m_rescueBlocks;
	public List<WorldGridBlock> m_blocks;
    public List<WorldGridBlock> m_sceneryGapBlocks;

	public List<DoorPlacementSpec> m_doorFillerBlocks;
	public List<DoorPlacementSpec> m_doors;

	public List<Civilian> m_civilians;

	public List<GameObject> m_groundPlanes;

    /// <summary>
    /// Per-template placement budget, copied from m_maxNumToAllowPerLevel at the start of each
    /// build. InstantiateBlock counts it down and DestroyBlock counts it back up, and the prefab
    /// field itself is left unchanged.
    /// </summary>
    Dictionary<WorldGridBlock, int> m_blocksToNumRemaining;
    /// <summary>
    /// Templates whose budget reached zero. They are taken out of m_blocks so they are no longer
    /// picked, and CreateProceduralLevel puts them back before the next build.
    /// </summary>
    List<WorldGridBlock> m_removedBlocks;

    /// <summary>
    /// Set at the end of Start, once the width lookups exist; IsReady reports it.
    /// </summary>
    private bool m_isReady = false;

    /// <summary>
    /// Indexed by exit width in grid cells (DoorPlacementSpec.m_gridSpan), so only widths 0 to 9
    /// can have entries. A slot stays null when no prefab of that width was supplied.
    /// </summary>
    private List<GameObject>[] m_exitWidthToFillerList = new List<GameObject>[10];
	private List<GameObject>[] m_exitWidthToSlidingDoorList = new List<GameObject>[10];

    /// <summary>
    /// Shared scratch list of unconnected exits. SpawnLinearRoomsForDistance, AddBlockToAnyExit,
    /// CreateObjectToRepair and others clear and refill it, so its contents are only meaningful
    /// until the next such call.
    /// </summary>
    private List<ExitID> m_availableExits;

    private WorldGrid m_worldGrid;
    private LevelSpec m_levelSpec;

    /// <summary>
    /// Reused by CalculateRepairableMakerSpawnerScore for its sphere cast.
    /// </summary>
    private Ray ray = default(Ray);

	/// <summary>
	/// Applies the optional ambient colour and builds the width lookups that FillExitHoles and
	/// CreateDoors index into. Until this runs, every slot in those arrays is null.
	/// </summary>
	private void Start()
    {
		if (m_overrideAmbientLight)
        {
			RenderSettings.ambientLight = m_ambientLightColour;
		}
		AddDoorObjectsToWidthList(m_doorFillerBlocks, m_exitWidthToFillerList);
		AddDoorObjectsToWidthList(m_doors, m_exitWidthToSlidingDoorList);

        m_isReady = true;
    }

	/// <summary>
	/// Groups prefabs by grid span and creates each slot's list on first use. A span of 10 or more
	/// lies outside the 10-slot array and throws.
	/// </summary>
	private void AddDoorObjectsToWidthList(List<DoorPlacementSpec> objectList, List<GameObject>[] exitWidthToObjectList)
    {
        foreach(DoorPlacementSpec doorObj in objectList)
        {
			if (exitWidthToObjectList[doorObj.m_gridSpan] == null)
            {
				exitWidthToObjectList[doorObj.m_gridSpan] = new List<GameObject>(8);
			}
			exitWidthToObjectList[doorObj.m_gridSpan].Add(doorObj.gameObject);
        }
    }

    // Create level
    public void CreateProceduralLevel()
    {
		// Build order matters. Rooms must exist before open exits can be matched and walled off,
		// exit walls and room registration must be in place before the scenery pass fills the
		// remaining free cells, and enemies and pickups are placed last.
		m_availableExits = new List<ExitID>(1024);

        /*** Re add blocks that were removed**/
        if(m_removedBlocks != null && m_removedBlocks.Count > 0)
        {
            // Templates used up in a previous build are restored, so each build starts with the
            // full template set.
            foreach(WorldGridBlock b in m_removedBlocks)
            {
                m_blocks.Add(b);
            }
        }

        m_removedBlocks = new List<WorldGridBlock>(16);

        /** Init dictionary 
         * make copy of the count, thats so when we are removing and adding this doesnt interfere with the FillLevelHoles function **/
        m_blocksToNumRemaining = new Dictionary<WorldGridBlock, int>(m_blocks.Count);
        foreach(WorldGridBlock b in m_blocks)
        {
            m_blocksToNumRemaining.Add(b, b.m_maxNumToAllowPerLevel);
        }

        // Settings come from whichever LevelSpec is in the scene. FindObjectOfType returns null
        // when there is none, and the next line then throws.
        m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
		this.InitiateGrid(m_levelSpec.m_gridColumns, m_levelSpec.m_gridRows);

		PopulateRoomBlocks();
		CreateExplosiveObjects();
		FillExitHoles();

        // Only player-spawn and extraction-end blocks keep their ExtractionArea and
        // PlayerSpawnPoint children. Each removed object is deactivated before Destroy because
        // Destroy takes effect only at the end of the frame, while deactivation takes it out of
        // play at once.
        foreach(WorldGridBlock block in m_worldGrid.m_blocks)
        {
            if(!m_worldGrid.IsPlayerSpawnBlock(block) && !m_worldGrid.IsExtractionEndBlock(block))
            {
                ExtractionArea extractionArea = block.GetComponentInChildren<ExtractionArea>();
                if(extractionArea != null)
                {
                    extractionArea.gameObject.SetActiveRecursively(false);
                    Destroy(extractionArea.gameObject);
                }

                PlayerSpawnPoint[] playerSpawnPoints = block.GetComponentsInChildren<PlayerSpawnPoint>();
                for(int i = 0; i < playerSpawnPoints.Length; i++)
                {
                    playerSpawnPoints[i].gameObject.SetActiveRecursively(false);
                    Destroy(playerSpawnPoints[i].gameObject);
                }
            }
        }

        FillSceneryGaps();
        CreateDoors();
        CreateEnemiesAndCivilians();
        CreatePickups();
    }

    /// <summary>
    /// Replaces any existing WorldGrid with a new empty one of the given size. DestroyImmediate
    /// removes the old grid and its child blocks at once rather than at the end of the frame.
    /// </summary>
    public void InitiateGrid(int columns, int rows)
    {
        m_worldGrid = WorldGrid.Instance();
		if(m_worldGrid != null)
		{
			DestroyImmediate(m_worldGrid.gameObject);
		}
        GameObject worldGridGameObject = new GameObject("WorldGrid");
        m_worldGrid = worldGridGameObject.AddComponent<WorldGrid>();
        m_worldGrid.Create(columns, rows);
    }

    /// <summary>
    /// Separate public step that lets every InstantiatePrefabOnLevelBuilt under the grid react to
    /// the finished level. It reads m_worldGrid, so a build or InitiateGrid must have run first.
    /// </summary>
    public void Finalise()
    {
        InstantiatePrefabOnLevelBuilt[] prefabInstanters = m_worldGrid.GetComponentsInChildren<InstantiatePrefabOnLevelBuilt>();
        foreach(InstantiatePrefabOnLevelBuilt prefabInstanter in prefabInstanters)
        {
            prefabInstanter.OnLevelBuilt();
        }
    }

    /// <summary>
    /// Appends an ExitID for each exit of the block that is not yet joined. Duplicates are not
    /// filtered, so calling it twice for one block lists its free exits twice.
    /// </summary>
    void AddAvailableExits(WorldGridBlock block, List<ExitID> list)
    {
        for (int i = 0; i < block.GetNumExits(); ++i)
        {
            //  check for head with unconnected
            if (!block.IsExitConnected(i))
            {
                list.Add(new ExitID(block, i));
            }
        }
    }

    /// <summary>
    /// Closes the level's open ends in two passes. First, outside escort mode, pairs of free exits
    /// that happen to face each other are recorded as joins. Second, each exit still unconnected
    /// gets a wall: the block's own custom blocker if it has one, or else a random filler prefab of
    /// the exit's width.
    /// </summary>
    void FillExitHoles()
    {
        List<ExitID> allExits = new List<ExitID>(128);
        WorldGridBlock[] blocks = m_worldGrid.GetComponentsInChildren<WorldGridBlock>();
        foreach (WorldGridBlock block in blocks)
        {
            AddAvailableExits(block, allExits);
        }

		// Fill in any holes between exits that potentially overlap
		if (m_levelSpec.m_ModeType != eMode.ESCORT)
		{
			// Walks backwards so removals never shift an element that has not been visited yet.
			// Index i is removed before j because j is smaller, which keeps j's position valid.
			for (int i = allExits.Count-1; i >= 0; i--)
			{
				// After a match the list shrinks by two while i drops by only one, so i can point
				// past the end. Example: with 5 exits, i=4 matches j=3, the count becomes 3, and
				// the next i=3 is skipped here.
				if (i >= allExits.Count)
				{
					continue;
				}

				for (int j = i-1; j >= 0; j--)
				{
					if (allExits[i].AreMatching(allExits[j]))
					{
						// The join goes into the grid's join list, so CreateDoors later handles it
						// like any join made during layout.
						BlockJoin join = new BlockJoin(allExits[i].m_owningBlock, allExits[i].m_exitIndex, allExits[j].m_owningBlock, allExits[j].m_exitIndex);
						m_worldGrid.m_blockJoins.Add(join);
						allExits.RemoveAt(i);
                        allExits.RemoveAt(j);
                        break;
					}
				}
			}
		}

        // Fill in any holes
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            for (int i = 0; i < block.GetNumExits(); ++i)
            {
                //  check for head with unconnected
                if (!block.IsExitConnected(i))
                {
					// A custom blocker defined for this exit takes priority over the width-matched
					// fillers.
					GameObject customExit = block.GetCustomExitBlocker(i);
					if(customExit == null)
					{
                        Vector3 position = block.GetWorldSpaceExitPosition(i);

                        int width = block.GetExitWidth(i);
						// The filler faces back into the block, opposite the exit's outward
						// direction.
						Vector3 direction = block.GetExitDirectionVector(i)*-1.0f;

						// Widths with no filler list, including widths of 10 or more, are left
						// open instead of throwing.
						if (width < m_exitWidthToFillerList.Length && m_exitWidthToFillerList[width] != null)
						{
							GameObject wallTemplate = m_exitWidthToFillerList[width][UnityEngine.Random.Range(0, m_exitWidthToFillerList[width].Count)];
							GameObject wall = (GameObject)GameObject.Instantiate(wallTemplate, position, Quaternion.LookRotation(direction));
							wall.transform.parent = block.transform;

                            GameObjectUtils.SetDefaultLayersRecursive(wall.transform, LayerMask.NameToLayer("World"));
						}
					}
					else
					{
						// The custom blocker lives in the block's spec prefab, so its offset from
						// the spec root is reapplied at the placed block's position. Placed blocks
						// use Quaternion.identity (see InstantiateBlock), so copying the blocker's
						// rotation unchanged keeps it aligned.
						Vector3 diff = customExit.transform.position - block.m_spec.transform.position;
						Vector3 position = diff + block.transform.position;
						GameObject wall = (GameObject)GameObject.Instantiate(customExit, position, customExit.transform.rotation);
						wall.transform.parent = block.transform;
                        GameObjectUtils.SetDefaultLayersRecursive(wall.transform, LayerMask.NameToLayer("World"));
					}
                }
            }
        }
    }

    public bool IsReady()
    {
        return m_isReady;
    }

    /// <summary>
    /// Around every placed room, it first fills free grid cells with random scenery blocks and then
    /// covers cells that are still free with ground planes. Every room's scenery pass finishes
    /// before any ground goes down, so ground only lands on footprints that still have a free cell.
    /// </summary>
    void FillSceneryGaps()
    {
        // A 50-unit margin on x and z is 25 grid cells on each side of the room's mesh bounds.
        Vector3 sizeExtent = new Vector3(50.0f, 0.0f, 50.0f);

        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            Bounds bounds = GameObjectUtils.GetMeshBounds(block.gameObject);

            if(m_worldGrid.IsPlayerSpawnBlock(block))
            {
                FillSceneryGapsWithFillerBlocks(bounds.min - sizeExtent, bounds.max + sizeExtent);
            }
            else
            {
                FillSceneryGapsWithFillerBlocks(bounds.min - sizeExtent, bounds.max + sizeExtent);
            }
        }

        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            Bounds bounds = GameObjectUtils.GetMeshBounds(block.gameObject);

            if(m_worldGrid.IsPlayerSpawnBlock(block))
            {
                FillSceneryGapsWithGround(bounds.min - sizeExtent, bounds.max + sizeExtent);
            }
            else
            {
                FillSceneryGapsWithGround(bounds.min - sizeExtent, bounds.max + sizeExtent);   
            }
        }
    }

    /// <summary>
    /// Scans the grid cells under a world rectangle. Cells are 2 units wide, so world x is divided
    /// by 2; CeilToInt on the minimum and FloorToInt on the maximum keep the range inside the
    /// rectangle, and both ends are clamped to the grid. Example: x from -50 to 130 gives columns 0
    /// to 64, because the upper bound of 65 is exclusive.
    /// </summary>
    void FillSceneryGapsWithFillerBlocks(Vector3 minExtent, Vector3 maxExtents)
    {
        List<WorldGridBlock> blocksToPlace = new List<WorldGridBlock>(m_sceneryGapBlocks);

        int minColumn = Mathf.Max(0, Mathf.CeilToInt(minExtent.x / 2.0f));
        int maxColumn = Mathf.Min(m_levelSpec.m_gridColumns, Mathf.FloorToInt(maxExtents.x / 2.0f));
        int minRow = Mathf.Max(0, Mathf.CeilToInt(minExtent.z / 2.0f));
        int maxRow = Mathf.Min(m_levelSpec.m_gridRows, Mathf.FloorToInt(maxExtents.z / 2.0f));

        for (int i = minColumn; i < maxColumn; i++)
        {
            for (int j = minRow; j < maxRow; j++)
            {
                if (m_worldGrid.IsGridSpaceFree(i, j))
                {
                    bool canFit = true;

                    // For each free cell, templates are drawn at random without replacement until
                    // one fits. Templates that fail are dropped for this cell only, because the
                    // list is refilled afterwards, and if none fits the cell stays free.
                    // playableArea false writes the block into the grid as 254 and skips
                    // m_worldGrid.AddBlock.
                    while (blocksToPlace.Count > 0)
                    {
                        int blockIndex = UnityEngine.Random.Range(0, blocksToPlace.Count);
                        WorldGridBlock worldBlock = blocksToPlace[blockIndex];
                        canFit = CanFit(i, j, worldBlock);
                        if (canFit)
                        {
                            GameObject blockObject = InstantiateBlock(worldBlock, new Coords(i, j), false);
                            blockObject.layer = LayerManager.m_sceneryLayerBit;
                            break;
                        }
                        else
                        {
                            blocksToPlace.RemoveAt(blockIndex);
                        }
                    }
                    blocksToPlace = new List<WorldGridBlock>(m_sceneryGapBlocks);
                }
            }
        }
    }

    /// <summary>
    /// Tiles ground planes over the rectangle. The tile size comes from the first ground prefab's
    /// renderer bounds, rounded to whole units, so every ground prefab is treated as that size.
    /// </summary>
    void FillSceneryGapsWithGround(Vector3 minExtent, Vector3 maxExtents)
    {
        if (m_groundPlanes.Count > 0)
        {
            int minColumn = Mathf.Max(0, Mathf.CeilToInt(minExtent.x / 2.0f));
            int maxColumn = Mathf.Min(m_levelSpec.m_gridColumns, Mathf.FloorToInt(maxExtents.x / 2.0f));
            int minRow = Mathf.Max(0, Mathf.CeilToInt(minExtent.z / 2.0f));
            int maxRow = Mathf.Min(m_levelSpec.m_gridRows, Mathf.FloorToInt(maxExtents.z / 2.0f));

            GameObject groundHolder = new GameObject("GroundPlanes");
            groundHolder.transform.parent = m_worldGrid.transform;

            // Example: columns 10 to 40 span 60 world units, so a 20-unit plane gives numWidth = 3
            // tiles, each 10 grid cells wide.
            float widthGridSpaces = (maxColumn - minColumn) * 2;
            float lengthGridSpaces = (maxRow - minRow) * 2;
            
            Vector3 groundPlaneSize = m_groundPlanes[0].renderer.bounds.extents * 2.0f;
            groundPlaneSize.x = Mathf.Round(groundPlaneSize.x);
            groundPlaneSize.z = Mathf.Round(groundPlaneSize.z);

            int numWidth = Mathf.CeilToInt(widthGridSpaces / groundPlaneSize.x);
            int numLength = Mathf.CeilToInt(lengthGridSpaces / groundPlaneSize.z);
            
            int gridWidth = Mathf.CeilToInt(groundPlaneSize.x/2.0f);
            int gridLength = Mathf.CeilToInt(groundPlaneSize.z/2.0f);

            for (int i = 0; i < numWidth; i++)
            {
                // Tiles start at the rectangle's minimum cell in world units and step by whole
                // plane sizes, so the last tile may overhang the rectangle.
                Vector3 position = new Vector3(minColumn*2 + groundPlaneSize.x * i, 0.0f, 0.0f);
                for (int j = 0; j < numLength; j++)
                {
                    position.z = minRow*2 + groundPlaneSize.z * j;

                    int gridStartColumn = (int)(position.x / 2.0f);
                    int gridStartRow = (int)(position.z/2.0f);
                    // A tile is placed when any cell of its footprint is free. Its whole footprint
                    // is then written as 254, so later tiles and passes see that area as taken.
                    if(IsASpaceFreeInRange(gridStartColumn, gridStartRow, gridWidth, gridLength))
                    {
                        int index = UnityEngine.Random.Range(0, m_groundPlanes.Count);
                        GameObject plane = GameObject.Instantiate(m_groundPlanes[index], position, Quaternion.identity) as GameObject;
                        plane.transform.parent = groundHolder.transform;
                        plane.layer = LayerManager.m_sceneryLayerBit;
                        FillGrid(gridStartColumn, gridStartRow, gridWidth, gridLength, 254);
                    }
                }
            }
            groundHolder.AddComponent<CombineChildren>();
        }
    }

    void CreatePeekAreas()
    {
    }

    /// <summary>
    /// Places doors, AI waypoints and gap helpers at every recorded join. A sliding door goes in
    /// when either side is a civilian hideout or a player spawn block, or the join forces one. It
    /// is skipped if the join forces no door, if either side is an enemy spawn block, or if no door
    /// prefab exists for the exit's width.
    /// </summary>
    void CreateDoors()
    {
		GameObject gapNavPrefab = Resources.Load("Gameplay/GapNavigationHelper", typeof(GameObject)) as GameObject;

		int blockIndex = 0;
        foreach (BlockJoin join in m_worldGrid.m_blockJoins)
        {
			// Width, position and facing all come from side A: the door is centred on the join and
			// looks along A's exit direction.
			int width = join.m_blockA.GetExitWidth(join.m_exitIndexA);
            Vector3 position = join.GetCentrePosition();
            Vector3 direction = join.m_blockA.GetExitDirectionVector(join.m_exitIndexA);
            Quaternion rotation = Quaternion.LookRotation(direction);
            if(m_worldGrid.IsCivilianHideout(join.m_blockA) ||
               m_worldGrid.IsCivilianHideout(join.m_blockB) ||
               m_worldGrid.IsPlayerSpawnBlock(join.m_blockA) ||
               m_worldGrid.IsPlayerSpawnBlock(join.m_blockB) ||
               join.ForceDoor()
               )
            {
                if (!join.ForceNoDoor() && !m_worldGrid.IsEnemySpawnBlock(join.m_blockA) && !m_worldGrid.IsEnemySpawnBlock(join.m_blockB)
					&& m_exitWidthToSlidingDoorList[width] != null)
                {
					// The width indexes the 10-slot lookup directly here, so it must be below 10.
					GameObject doorTemplate = m_exitWidthToSlidingDoorList[width][(int)UnityEngine.Random.Range(0, m_exitWidthToSlidingDoorList[width].Count)];
					GameObject door = GameObject.Instantiate(doorTemplate, position, rotation) as GameObject;
					// The counter advances only when a door is made, so door names are numbered
					// consecutively.
					door.name = "SlidingDoor" + blockIndex;
					door.transform.parent = m_worldGrid.transform;
					blockIndex++;
                }
			}

            // Waypoints sit 3 units either side of the join: A's side is behind the exit and B's
            // side is beyond it. A side that belongs to an enemy spawn block gets none, and the
            // centre waypoint is always placed.
            if(!m_worldGrid.IsEnemySpawnBlock(join.m_blockA))
            {
                GameObject aiWayPoint = new GameObject("AIDoorWayPoint");
                aiWayPoint.transform.position = position - direction * 3.0f;
                aiWayPoint.transform.parent = m_worldGrid.transform;
                aiWayPoint.AddComponent<AIWayPoint>();
            }

            if (!m_worldGrid.IsEnemySpawnBlock(join.m_blockB))
            {
                GameObject aiWayPoint = new GameObject("AIDoorWayPoint");
                aiWayPoint.transform.position = position + direction * 3.0f;
                aiWayPoint.transform.parent = m_worldGrid.transform;
                aiWayPoint.AddComponent<AIWayPoint>();
            }

            // at joins(junctions) place an ai waypoint
            GameObject aiWayPoint2 = new GameObject("AIDoorWayPoint");
            aiWayPoint2.transform.position = position;
            aiWayPoint2.transform.parent = m_worldGrid.transform;
            aiWayPoint2.AddComponent<AIWayPoint>();

            // Single-cell-wide joins also get a copy of the GapNavigationHelper loaded once at the
            // top of the method.
            if (width == 1)
            {
                GameObject gapNavTemplate = Instantiate(gapNavPrefab, position, rotation) as GameObject;
                gapNavTemplate.transform.parent = m_worldGrid.transform;
            }
        }
    }

	/// <summary>
	/// Places a random spawn template at the grid centre. Unlike CreateStartingBlock, it neither
	/// adds PlayerSpawnBlock nor registers the room in m_playerSpawnBlocks.
	/// </summary>
	GameObject CreateSpawnBlock()
	{
		int index = UnityEngine.Random.Range(0, m_spawnBlocks.Count);
		GameObject block = InstantiateBlock(m_spawnBlocks[index], new Coords(m_levelSpec.m_gridColumns/2, m_levelSpec.m_gridRows/2), true);
		return block;
	}

    /// <summary>
    /// Populates rooms in stages. Civilians go into the hideouts chosen during layout, and regular
    /// enemies are scattered over empty footprint cells of the other blocks. A subset of enemies
    /// then become intel droppers, a pool of spawnable enemies is prebuilt, and the controller
    /// objects for each enemy family are created.
    /// </summary>
    void CreateEnemiesAndCivilians()
    {
        // A copy of the block list, so hideouts can be removed from it without changing the grid's
        // own list.
        List<WorldGridBlock> blocks = new List<WorldGridBlock>(m_worldGrid.m_blocks);
        List<Vector3> spawnPoints = new List<Vector3>(1024);

        // Create civilians
        GameObject civilianController = new GameObject("CivilianController");
        civilianController.transform.parent = m_worldGrid.transform;
        if (m_levelSpec.m_numCivilians > 0)
        {
            int numCivCreated = 0;
            //  create civilians in safe naboos
            for (int i = 0; i < m_worldGrid.m_civilianHideouts.Count; i++)
            {
                spawnPoints.Clear();
                WorldGridBlock block = m_worldGrid.m_civilianHideouts[i];
				// Hideout-capable rooms offer every empty footprint cell and are taken out of the
				// enemy pass. Other hideouts keep their enemies and offer only their authored
				// civilian spawn points.
				if (block.m_spec.m_canBeUsedAsCivilianHideout)
                {
					for (int j = 0; j < block.m_spec.m_gridSpaceBlocks.Count; j++)
					{
						if (block.m_spec.IsBlockEmpty(j))
						{
							spawnPoints.Add(block.GetWorldSpaceGridSpacePosition(j));
						}
					}
					blocks.Remove(block);
				}
				else
				{
					for(int j = 0; j < block.m_spec.m_civilianSpawnPoints.Count; j++)
					{
						spawnPoints.Add(block.GetWorldSpaceCivilanSpawnPoint(j));
					}
				}
                // fail safe
                if (spawnPoints.Count == 0)
                {
                    // Fallback point 2 units inside the block's exit 0, so the block must have at
                    // least one exit.
                    spawnPoints.Add(block.GetWorldSpaceExitPosition(0) - (block.GetExitDirectionVector(0) * 2.0f));
                }

                // Spreads civilians so each later hideout can still get at least one. Example:
                // with 5 civilians over 3 hideouts, the first sees max 5-3=2 and takes 1 or 2. If
                // it takes 2, the second sees max 1 and takes 1, and the last hideout takes
                // everything left regardless of its spawn point count.
                int hidoutsRemaining = m_worldGrid.m_civilianHideouts.Count - i;
                int civsRemaining = m_levelSpec.m_numCivilians - numCivCreated;

                int maxToCreate = civsRemaining - hidoutsRemaining;
                maxToCreate = Mathf.Min(maxToCreate, spawnPoints.Count);

                int numThisIteration;
                if (hidoutsRemaining == 1)
                {
                    numThisIteration = civsRemaining;
                }
                else
                {
                    numThisIteration = UnityEngine.Random.Range(1, maxToCreate + 1);
                }

                // One prefab per hideout. With a specific civilian list, index numCivCreated picks
                // the prefab, falling back to the first entry once the count passes the list's
                // end; otherwise a random entry of m_civilians is used.
                GameObject civilianPrefab;
                if (m_levelSpec.m_specificCivilians != null && m_levelSpec.m_specificCivilians.Count > 0)
                {
                    int index = numCivCreated;
                    if (index >= m_levelSpec.m_specificCivilians.Count)
                    {
                        index = 0;
                    }

                    civilianPrefab = m_levelSpec.m_specificCivilians[index];
                }
                else
                {
                    int civIndex = UnityEngine.Random.Range(0, m_civilians.Count);
                    civilianPrefab = m_civilians[civIndex].gameObject;
                }

                // Placement can create fewer than requested when spawn points run out or are
                // blocked, but numCivCreated still advances by the full request.
                RandomlyPlaceObjects(spawnPoints, 0.25f, civilianController.transform, civilianPrefab, numThisIteration, numCivCreated);
                numCivCreated += numThisIteration;
            }
        }
        civilianController.AddComponent<CivilianController>();

        // Create Enemies
        GameObject updateController = new GameObject("EnemyUpdateController");
        updateController.transform.parent = m_worldGrid.transform;
        EnemyUpdateController enemyUpdateCtrl = updateController.AddComponent<EnemyUpdateController>();
        enemyUpdateCtrl.Init(m_levelSpec.m_timeBetweenRespawns, m_levelSpec.m_maxNumRespawns);

        // create ai controller
        GameObject aiController = new GameObject("AIController");
        aiController.transform.parent = m_worldGrid.transform;
        aiController.AddComponent(typeof(AIController));

        List<LevelSpec.EnemyCreationSpec> enemies = m_levelSpec.m_enemies;
        int[] numToCreate = new int[enemies.Count];
        List<int> typesToCreate = new List<int>(enemies.Count);
        List<GameObject> createdEnemies = new List<GameObject>(256);
        
		// Player position from the first player spawn block; it is used to keep limited-type
		// enemies at least 30 units away. That list must be non-empty and its first block must
		// contain a PlayerSpawnPoint.
		PlayerSpawnPoint spawnPoint = m_worldGrid.m_playerSpawnBlocks[0].GetComponentInChildren<PlayerSpawnPoint>() as PlayerSpawnPoint;
		Vector3 spawnPointPosition = spawnPoint.transform.position;
        for (int i = 0 ; i < blocks.Count; ++i)
        {
            spawnPoints.Clear();
			WorldGridBlock block = blocks[i] as WorldGridBlock;

            // Dont spawn in fail safe civilian area
			if(m_worldGrid.m_escortEndBlocks.Contains(block))
			{
				continue;
			}

			// Every empty footprint cell of the block is a candidate enemy position.
			for (int j = 0; j < block.m_spec.m_gridSpaceBlocks.Count; j++)
			{
				if (block.m_spec.IsBlockEmpty(j))
				{
					spawnPoints.Add(block.GetWorldSpaceGridSpacePosition(j));
				}
			}

            // Scale total num to create
            int blockNumToCreate = Mathf.RoundToInt(block.m_spec.m_maxNumEnemies * m_levelSpec.m_enemyCoverage);
            // Example: m_maxNumEnemies 8 with m_enemyCoverage 0.5 rounds to 4, which is then
            // capped by the block's override; the tutorial rooms overridden to 0 get none.
            blockNumToCreate = Mathf.Min(blockNumToCreate, block.GetOverridenMaxNumEnemies());
            
			Debug.Log(block.name + " creating " + blockNumToCreate + " enemies");

            // First fill up the limited placements
            typesToCreate.Clear();
            // Types with coverage strictly between 0 and 1 get a quota of blockNumToCreate times
            // coverage, rounded, and join the first pass. Types barred from small rooms get a
            // quota of zero. Example: a budget of 10 and coverage 0.3 give a quota of 3.
            for (int j = 0; j < enemies.Count; j++)
            {
                if (block.m_spec.m_isSmallRoom && !enemies[j].m_enemySpec.m_allowInSmallRooms)
                {
                    numToCreate[j] = 0;
                }
                else
                {
                    numToCreate[j] = Mathf.RoundToInt(blockNumToCreate * enemies[j].m_maxCoverage);

                    if (enemies[j].m_maxCoverage < 1.0f && enemies[j].m_maxCoverage > 0.0f)
                    {                                                                            
                        typesToCreate.Add(j);
                    }
                }
            }

            // Each candidate cell is used up whether or not an enemy goes there. Cells with
            // spawn-layer colliders within 1 unit, or within 30 units of the player spawn, are
            // skipped, and a type leaves the draw once its quota is spent.
            while (blockNumToCreate > 0 && spawnPoints.Count > 0 && typesToCreate.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, spawnPoints.Count);
                Vector3 position = spawnPoints[index];
                spawnPoints.RemoveAt(index);
                if (DoesBlockHaveCollision(position))
                {
                    continue;
                }

				if ((spawnPointPosition - position).sqrMagnitude <= 30.0f*30.0f)
				{
					continue;
				}

                // create enemy;
                int enemyType = typesToCreate[UnityEngine.Random.Range(0, typesToCreate.Count)];

                EnemySpec spec = enemies[enemyType].m_enemySpec;
                GameObject enemy = GameObject.Instantiate(spec.gameObject, position, Quaternion.identity) as GameObject;
                createdEnemies.Add(enemy);
                // Appending the running count gives every enemy in the build a distinct name
                // suffix.
                enemy.name += createdEnemies.Count;

                numToCreate[enemyType]--;
                if (numToCreate[enemyType] <= 0)
                {
                    typesToCreate.Remove(enemyType);
                }
                blockNumToCreate--;
            }

            // Fill up the rest
            typesToCreate.Clear();
            // The second pass spends the remaining budget on types with coverage of 1 or more,
            // drawing from cells the first pass did not use. The 30-unit distance check against
            // the player spawn is not applied here.
            for (int j = 0; j < enemies.Count; j++)
            {
                if (enemies[j].m_maxCoverage >= 1.0f && !(block.m_spec.m_isSmallRoom && !enemies[j].m_enemySpec.m_allowInSmallRooms))
                {
                    typesToCreate.Add(j);
                }
            }

            while (blockNumToCreate > 0 && spawnPoints.Count > 0 && typesToCreate.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, spawnPoints.Count);
                Vector3 position = spawnPoints[index];
                spawnPoints.RemoveAt(index);
                if (DoesBlockHaveCollision(position))
                {
                    continue;
                }

                // create enemy;
				int enemyType = typesToCreate[UnityEngine.Random.Range(0, typesToCreate.Count)];

                EnemySpec spec = enemies[enemyType].m_enemySpec;
                GameObject enemy = GameObject.Instantiate(spec.gameObject, position, Quaternion.identity) as GameObject;
                createdEnemies.Add(enemy);
                enemy.name += createdEnemies.Count;

                blockNumToCreate--;
            }
        }

        // Setup intel drops
        m_worldGrid.m_numIntelSpawned = 0;
        // Intel droppers are distinct random enemies. Each chosen one gets DropIntelWhenKilled,
        // loses respawning and is removed from createdEnemies, so m_numIntelSpawned can end below
        // m_numIntelDroppers when enemies run out.
        int intelToSpawn = m_levelSpec.m_numIntelDroppers;
        while(intelToSpawn > 0 && createdEnemies.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, createdEnemies.Count);
            createdEnemies[index].AddComponent<DropIntelWhenKilled>();
            Enemy enemy = createdEnemies[index].GetComponent<Enemy>();
            enemy.m_allowRespawning = false;
            createdEnemies.RemoveAt(index);
            intelToSpawn--;
            m_worldGrid.m_numIntelSpawned++;
        }

        GameObject enemyPool = new GameObject("EnemySpawnPool");
        enemyPool.transform.parent = m_worldGrid.transform;
        EnemySpawnPool pool = enemyPool.AddComponent<EnemySpawnPool>();

        List<LevelSpec.EnemyCreationSpec> enemiesWithSpawning = new List<LevelSpec.EnemyCreationSpec>(8);
        // Only m_spawnEnemies entries whose spec allows spawning are pooled. Each gets 15
        // instances with respawning off, and then pool.Randomise is called.
        foreach (LevelSpec.EnemyCreationSpec spec in m_levelSpec.m_spawnEnemies)
        {
            if (spec.m_enemySpec.m_allowSpawning)
            {
                enemiesWithSpawning.Add(spec);
            }
        }
        if (enemiesWithSpawning.Count > 0)
        {
            foreach (LevelSpec.EnemyCreationSpec spec in enemiesWithSpawning)
            {
                // Create lots to have as pool to spawn
                for (int i = 0; i < 15; i++)
                {
                    GameObject enemy = GameObject.Instantiate(spec.m_enemySpec.gameObject) as GameObject;
                    enemy.name += "Spawned" + i;
                    pool.AddEnemy(enemy);
                    Enemy enemyScript = enemy.GetComponent<Enemy>();
                    enemyScript.m_allowRespawning = false;
                }
            }
            pool.Randomise();
        }

        // Only enemies still in createdEnemies receive the difficulty scale. Intel droppers were
        // taken out of that list above, and pooled enemies were never in it.
        foreach (GameObject obj in createdEnemies)
        {
            obj.SendMessage("ApplyDifficultyScale", m_levelSpec.m_difficultyScale, SendMessageOptions.DontRequireReceiver);
        }

        //  Create enemy update controllers
        GameObject zombyController = new GameObject("EnemyController");
        zombyController.transform.parent = m_worldGrid.transform;
        zombyController.AddComponent(typeof(ZombieEnemyController));

        GameObject bullController = new GameObject("BullEnemyController");
        bullController.transform.parent = m_worldGrid.transform;
        bullController.AddComponent(typeof(BullEnemyController));

        GameObject soldierController = new GameObject("SoldierEnemyController");
        soldierController.transform.parent = m_worldGrid.transform;
        soldierController.AddComponent(typeof(SoldierEnemyController));

        GameObject bombController = new GameObject("BombEnemyController");
        bombController.transform.parent = m_worldGrid.transform;
        bombController.AddComponent(typeof(BombEnemyController));

        GameObject blenderController = new GameObject("BlenderEnemyController");
        blenderController.transform.parent = m_worldGrid.transform;
        blenderController.AddComponent(typeof(BlenderEnemyController));
    }

    /// <summary>
    /// Spawn-blocking test used for enemies and pickups: any collider on LayerManager.m_spawnLayers
    /// within 1 unit.
    /// </summary>
    bool DoesBlockHaveCollision(Vector3 position)
    {
        return Physics.CheckSphere(position, 1.0f, (int)LayerManager.m_spawnLayers);
    }

    /// <summary>
    /// The same test with a caller-chosen radius; civilians use 0.25.
    /// </summary>
    bool IsCollisionInSphere(Vector3 position, float radius)
    {
        return Physics.CheckSphere(position, radius, (int)LayerManager.m_spawnLayers);
    }

    /// <summary>
    /// Places pickups on PickupMarker objects so each new pickup keeps clear of earlier ones. The
    /// player spawn point is seeded as a used position, so the first pickups are also ranked by
    /// distance from it.
    /// </summary>
    void CreatePickups()
    {
        List<PickupMarker> potentialMarkers = new List<PickupMarker>(m_worldGrid.GetComponentsInChildren<PickupMarker>());
        List<Vector3> usedSpawnPositions = new List<Vector3>(32);

        if (m_worldGrid.m_playerSpawnBlocks.Count > 0)
        {
            PlayerSpawnPoint spawnPoint = m_worldGrid.m_playerSpawnBlocks[0].GetComponentInChildren<PlayerSpawnPoint>() as PlayerSpawnPoint;
            if (spawnPoint != null)
            {
                usedSpawnPositions.Add(spawnPoint.transform.position);
            }
        }

        GameObject controller = new GameObject("PickupController");
        controller.transform.parent = m_worldGrid.transform;
        controller.AddComponent<PickupController>();
        controller.AddComponent<PickupIconController>();

        for (int i = 0; i < m_levelSpec.m_pickups.Count; i++)
        {
            LevelSpec.PickupCreationSpec spec = m_levelSpec.m_pickups[i];
            
            int numToCreate = spec.m_numToCreate;
            // numToChooseFrom is the length of the sorted prefix of markers farther than the
            // spec's minimum distance from every used position. Picks are made only inside that
            // prefix.
            int numToChooseFrom = SortSpawnPointsForPickups(ref potentialMarkers, usedSpawnPositions, spec.m_minDistanceToOtherPickup);
            while (potentialMarkers.Count > 0 && numToCreate > 0 && numToChooseFrom > 0)
            {
                int index = UnityEngine.Random.Range(0, numToChooseFrom);
                Vector3 spawnPosition = potentialMarkers[index].transform.position;
                potentialMarkers.RemoveAt(index);

                // A blocked marker was inside the prefix and has now been removed, so the prefix
                // simply shrinks by one. The remaining order is still valid, and no re-sort is
                // needed until a pickup is actually placed.
                if (DoesBlockHaveCollision(spawnPosition))
                {
                    numToChooseFrom--;
                    continue;
                }

                GameObject pickup = GameObjectUtils.InstanitateUnderParent(controller.transform, spec.m_pickupPrefab);
                pickup.transform.position = spawnPosition;

                usedSpawnPositions.Add(spawnPosition);
                numToCreate--;

                numToChooseFrom = SortSpawnPointsForPickups(ref potentialMarkers, usedSpawnPositions, spec.m_minDistanceToOtherPickup);
            }
        }
    }

    /// <summary>
    /// Scores each marker by its squared distance to the nearest used position, sorts farthest
    /// first and returns how many leading markers exceed the squared minimum range. With no used
    /// positions, markers get random scores from 1000 to 4000 instead, which shuffles them and
    /// treats them as about 32 to 63 units clear, so a minimum range above about 63 admits none.
    /// </summary>
    int SortSpawnPointsForPickups(ref List<PickupMarker> potentialMarkers, List<Vector3> usedPositions, float desiredMinRange)
    {
        if (usedPositions.Count == 0)
        {
            foreach (PickupMarker marker in potentialMarkers)
            {
                marker.m_closestPickupDistanceSq = UnityEngine.Random.Range(1000.0f, 4000.0f); 
            }
        }
        else
        {
            foreach (PickupMarker marker in potentialMarkers)
            {
                marker.m_closestPickupDistanceSq = float.MaxValue;
                Vector3 markerPos = marker.transform.position;
                foreach (Vector3 pos in usedPositions)
                {
                    marker.m_closestPickupDistanceSq = Mathf.Min((pos - markerPos).sqrMagnitude, marker.m_closestPickupDistanceSq);
                }
            }
        }

        // Returns 1 when a is nearer, which sorts the list in descending order of distance.
        potentialMarkers.Sort(delegate (PickupMarker a, PickupMarker b) {
            float aDistance = a.m_closestPickupDistanceSq;
            float bDistance = b.m_closestPickupDistanceSq;
            if (aDistance < bDistance)
            {
                return 1;
            }
            else if (aDistance > bDistance)
            {
                return -1;
            }
            return 0;
        });

        float desiredMinRangeSq = desiredMinRange * desiredMinRange;        
        int numValid = 0;
        // Stops at the first marker that is not clear of the range; this gives the right count
        // only because the list is sorted descending.
        foreach (PickupMarker marker in potentialMarkers)
        {
            if (marker.m_closestPickupDistanceSq > desiredMinRangeSq)
            {
                numValid++;
            }
            else
            {
                return numValid;
            }
        }
        return numValid;
    }

    /// <summary>
    /// Each ExplosiveObjectMarker under the grid is either spawned or removed. Only a roll of zero
    /// from Random.Range(0, odds) spawns the object, and odds of zero or below remove every marker.
    /// Removed markers are reparented to the grid root and destroyed at once; markers that spawn an
    /// object stay where they are, and the spawned object is parented to the grid.
    /// </summary>
    void CreateExplosiveObjects()
    {
        ExplosiveObjectMarker[] potentialMarkers = m_worldGrid.GetComponentsInChildren<ExplosiveObjectMarker>();

        for (int i = potentialMarkers.Length - 1; i >= 0; i--)
        {
            if (m_levelSpec.m_oddsOfSpawningExplosiveObject <= 0 || UnityEngine.Random.Range(0, m_levelSpec.m_oddsOfSpawningExplosiveObject) > 0)
            {
                potentialMarkers[i].transform.parent = m_worldGrid.transform;
                potentialMarkers[i].gameObject.SetActiveRecursively(false);
                DestroyImmediate(potentialMarkers[i].gameObject);
                continue;
            }

            GameObject explosiveObj = GameObject.Instantiate(potentialMarkers[i].m_prefab, potentialMarkers[i].transform.position, potentialMarkers[i].transform.rotation) as GameObject;
            explosiveObj.transform.parent = m_worldGrid.transform;
        }
    }

    /// <summary>
    /// Instantiates up to numToCreate copies of one prefab at distinct random points, removing each
    /// from spawnPoints, and returns how many were made. No collision check is done.
    /// </summary>
    int SpawnEnemies(List<Vector3> spawnPoints, GameObject enemyPrefab, int numToCreate, ref List<GameObject> createdEnemies)
    {
        int i;
        for (i = 0; spawnPoints.Count > 0 && i < numToCreate; i++)
        {
            int index = UnityEngine.Random.Range(0, spawnPoints.Count);
            GameObject enemy = GameObject.Instantiate(enemyPrefab, spawnPoints[index], Quaternion.identity) as GameObject;
            enemy.name += i;
            createdEnemies.Add(enemy);
            spawnPoints.RemoveAt(index);
        }

        Debug.Log("Created " + i + " " + enemyPrefab.name);
        return i;
    }

    /// <summary>
    /// Each tried point is removed whether or not it was free, so a crowded list can run out before
    /// numObjects are placed. Names continue from startIndex, so objects from successive calls get
    /// distinct suffixes.
    /// </summary>
    void RandomlyPlaceObjects(List<Vector3> spawnPoints, float collisionRadius, Transform parentTransform, GameObject objectPrefab, int numObjects, int startIndex)
    {
        int numCreated = 0;
        while (spawnPoints.Count > 0 && numCreated < numObjects)
        {
            int index = UnityEngine.Random.Range(0, spawnPoints.Count);

            if (IsCollisionInSphere(spawnPoints[index], collisionRadius) == false)
            {
                GameObject obj = GameObject.Instantiate(objectPrefab, spawnPoints[index], Quaternion.identity) as GameObject;
                obj.transform.parent = parentTransform;
                obj.name += startIndex+numCreated;
                numCreated++;
            }

            spawnPoints.RemoveAt(index);
        }
    }

    /// <summary>
    /// Places a template with its origin at grid coordinates times 2 world units, records its
    /// footprint in the grid index, adds one random room dressing and charges the template's
    /// budget. Playable blocks get the index returned by m_worldGrid.AddBlock; non-playable ones
    /// are written as 254 and not added.
    /// </summary>
    GameObject InstantiateBlock(WorldGridBlock blockPrefab, Coords gridCoords, bool playableArea = true)
    {
        Vector3 position = new Vector3(gridCoords.m_x * 2.0f, 0.0f, gridCoords.m_z * 2.0f);
        GameObject blockObject = GameObject.Instantiate(blockPrefab.gameObject, position, Quaternion.identity) as GameObject;
        blockObject.transform.parent = m_worldGrid.transform;

        // Update spatial partitioning
        WorldGridBlock block = blockObject.GetComponent<WorldGridBlock>();
        byte gridIndex = 254;
        if(playableArea)
        {
            gridIndex = m_worldGrid.AddBlock(block);
        }

        AddBlockToGrid(blockObject, gridIndex);

        // Add in any randomisation
        WorldGridBlockSpec blockSpec = blockPrefab.m_spec;
        List<GameObject> randomDressings = new List<GameObject>(16);
        // Dressing candidates are direct children of the template's spec that carry
        // RoomDressingSetup. One is copied per placement, so blocks from the same template can
        // differ.
        for (int i = 0; i < blockSpec.transform.GetChildCount(); i++)
        {
            Transform child = blockSpec.transform.GetChild(i);
            if (child.GetComponent<RoomDressingSetup>() != null)
            {
                randomDressings.Add(child.gameObject);
            }
        }
        if (randomDressings.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, randomDressings.Count);
            GameObject dressing = GameObject.Instantiate(randomDressings[index], position, Quaternion.identity) as GameObject;
            dressing.transform.parent = blockObject.transform;
        }

        // Dont remove start/end block templates
        if(blockPrefab.m_maxNumToAllowPerLevel < 50 && m_blocksToNumRemaining.ContainsKey(blockPrefab))
        {
            // Templates allowing 50 or more, and templates with no budget entry, are never
            // charged. Example: a template limited to 2 is pulled from m_blocks after its second
            // placement and kept in m_removedBlocks.
            int numRemaining = m_blocksToNumRemaining[blockPrefab];
            numRemaining--;
            m_blocksToNumRemaining[blockPrefab] = numRemaining;

            if(numRemaining == 0)
            {
                m_removedBlocks.Add(blockPrefab);
                m_blocks.Remove(blockPrefab);
            }
        }

        return blockObject;
    }

    /// <summary>
    /// Undoes InstantiateBlock for a playable block: it clears its grid cells, removes it from the
    /// world grid, refunds its template's budget and destroys it at once. The template is found by
    /// name plus Unity's "(Clone)" suffix, first among available templates and then among used-up
    /// ones, and a template at zero budget returns to m_blocks. With no match, both lists are only
    /// logged and nothing is refunded.
    /// </summary>
    void DestroyBlock(WorldGridBlock block)
    {
        RemoveBlockFromGrid(block.gameObject);
        m_worldGrid.RemoveBlock(block);

        WorldGridBlock blockMatch = null;
        foreach(WorldGridBlock searchBlock in m_blocks)
        {
            if(block.name == searchBlock.name + "(Clone)")
            {
                blockMatch = searchBlock;
                break;
            }
        }


        // Check removed blocks
        if (blockMatch == null)
        {
            foreach (WorldGridBlock searchBlock in m_removedBlocks)
            {
                if (block.name == searchBlock.name + "(Clone)")
                {
                    blockMatch = searchBlock;
                    break;
                }
            }
        }

        if(blockMatch == null)
        {
            foreach(WorldGridBlock b in m_removedBlocks)
            {
                Debug.Log("Removed =  " + b.name);
            }
            foreach(WorldGridBlock b in m_blocks)
            {
                Debug.Log("Available =  " + b.name);
            }


        }
        else
        {
            // Add back into the pool if its a valid match
            int numRemaining = m_blocksToNumRemaining[blockMatch];
            if(numRemaining == 0)
            {
                m_blocks.Add(blockMatch);
                m_removedBlocks.Remove(blockMatch);
            }
            m_blocksToNumRemaining[blockMatch] = numRemaining + 1;
        }

        DestroyImmediate(block.gameObject);
    }

    /// <summary>
    /// Moves the whole hierarchy onto the World layer, then writes blockIndex into every cell the
    /// spec's footprint covers, offset by the block's grid coordinates. Cells are overwritten
    /// without a check, which is why CreateBlockOnExit runs CanFit first.
    /// </summary>
    void AddBlockToGrid(GameObject blockGameObj, byte blockIndex)
    {
        GameObjectUtils.SetDefaultLayersRecursive(blockGameObj.transform, LayerMask.NameToLayer("World"));

        WorldGridBlock block = blockGameObj.GetComponent<WorldGridBlock>();

        WorldGridBlockSpec spec = block.m_spec;
        Coords blockWorldCoords = block.GetWorldCoords();
        Coords specWorldCoords = new Coords(0, 0);
        foreach (Coords coord in spec.m_gridSpaceBlocks)
        {
            specWorldCoords.m_x = blockWorldCoords.m_x + coord.m_x;
            specWorldCoords.m_z = blockWorldCoords.m_z + coord.m_z;
            m_worldGrid.m_gridToBlockIndex[specWorldCoords.m_x, specWorldCoords.m_z] = blockIndex;
        }
    }

    /// <summary>
    /// Writes 255 into the block's footprint cells, the reverse of AddBlockToGrid.
    /// </summary>
    void RemoveBlockFromGrid(GameObject blockGameObj)
    {
        WorldGridBlock block = blockGameObj.GetComponent<WorldGridBlock>();
        WorldGridBlockSpec spec = block.m_spec;
        Coords blockWorldCoords = block.GetWorldCoords();
        Coords specWorldCoords = new Coords(0, 0);
        foreach (Coords coord in spec.m_gridSpaceBlocks)
        {
            specWorldCoords.m_x = blockWorldCoords.m_x + coord.m_x;
            specWorldCoords.m_z = blockWorldCoords.m_z + coord.m_z;
            m_worldGrid.m_gridToBlockIndex[specWorldCoords.m_x, specWorldCoords.m_z] = 255;
        }
    }

    /// <summary>
    /// True as soon as any cell in the width by height rectangle is free; ground tiling uses this
    /// to cover partly occupied areas.
    /// </summary>
    bool IsASpaceFreeInRange(int baseColumn, int baseRow, int width, int height)
    {
        for (int i = baseColumn; i < baseColumn + width; ++i)
        {
            for (int j = baseRow; j < baseRow + height; ++j)
            {
                if (m_worldGrid.IsGridSpaceFree(i, j))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Writes value into every cell of the rectangle with no range check, so the rectangle must lie
    /// within the grid array.
    /// </summary>
    void FillGrid(int baseColumn, int baseRow, int width, int height, byte value)
    {
        for (int i = baseColumn; i < baseColumn + width; ++i)
        {
            for (int j = baseRow; j < baseRow + height; ++j)
            {
                m_worldGrid.m_gridToBlockIndex[i, j] = value;
            }
        }
    }

    /// <summary>
    /// Checks each footprint offset against the grid bounds and IsGridSpaceFree. The local named
    /// column holds the z cell and is checked against the row count, and row holds the x cell
    /// checked against the column count, so the final call still passes (x, z). Example: base
    /// (17,15) with offset (3,0) tests cell (20,15).
    /// </summary>
    bool CanFit(int baseColumn, int baseRow, WorldGridBlock block)
    {
        WorldGridBlockSpec spec = block.m_spec;
        foreach (Coords coords in spec.m_gridSpaceBlocks)
        {
            int column = coords.m_z + baseRow;
            int row = coords.m_x + baseColumn;
            if (column < 0 || column >= m_levelSpec.m_gridRows)
            {
                return false;
            }
            if (row < 0 || row >= m_levelSpec.m_gridColumns)
            {
                return false;
            }
            if (!m_worldGrid.IsGridSpaceFree(row, column))
            {
                return false;
            }
        }

        return true;
    }

	/// <summary>
	/// Puts the first room at the grid centre. With useSpawnBlocks it uses a random spawn template,
	/// makes sure the room carries PlayerSpawnBlock and registers it as a player spawn block;
	/// otherwise a random regular template is placed and nothing is registered.
	/// SpawnRoomsForLinearMap and SpawnRoomsForReinforcement start from m_worldGrid.m_blocks[0].
	/// </summary>
	public void CreateStartingBlock(bool useSpawnBlocks)
	{
		if (useSpawnBlocks)
		{
			int index = UnityEngine.Random.Range(0, m_spawnBlocks.Count);
			GameObject block = InstantiateBlock(m_spawnBlocks[index], new Coords(m_worldGrid.GetNumColumns() / 2, m_worldGrid.GetNumRows() / 2));
            if(block.GetComponent<PlayerSpawnBlock>() == null)
            {
                block.AddComponent<PlayerSpawnBlock>();
            }
            m_worldGrid.m_playerSpawnBlocks.Add(block.GetComponent<WorldGridBlock>());
		}
		else
		{
			int index = UnityEngine.Random.Range(0, m_blocks.Count);
			InstantiateBlock(m_blocks[index], new Coords(m_levelSpec.m_gridColumns/2, m_levelSpec.m_gridRows/2));
		}
	}

    /// <summary>
    /// Grows the level from open exits at random until m_numRooms blocks exist or no exits remain.
    /// Each exit is tried once and dropped whether or not a room fits, and each new room's open
    /// exits join the pool.
    /// </summary>
    void SpawnRoomsRandomly()
    {
        m_availableExits.Clear();
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            AddAvailableExits(block, m_availableExits);
        }

        while (m_worldGrid.GetNumBlocks() < m_levelSpec.m_numRooms && m_availableExits.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit(m_blocks, m_availableExits[index]);
            m_availableExits.RemoveAt(index);

            if (newBlock != null)
            {
                AddAvailableExits(newBlock, m_availableExits);
            }
        }
    }

    /// <summary>
    /// Grows rooms the way SpawnRoomsRandomly does but stops on the ZomPod count, placing pods in
    /// each new room as it appears. Markers are ranked by ScoreZomPodMarker against bias points,
    /// which are the player spawn plus every pod placed so far, so pods favour the band between
    /// m_minDistanceBetweenPods and m_maxDistanceBetweenPods.
    /// </summary>
    void SpawnRoomsForExterminate()
    {
        m_availableExits.Clear();
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            AddAvailableExits(block, m_availableExits);
        }

        GameObject zomPodController = new GameObject("ZomPodController");
        GameObject zomPodPrefab = Resources.Load("ZomPod/ZomPod", typeof(GameObject)) as GameObject;
        int numToCreate = m_levelSpec.m_numPodsToSpawn;
        int numCreated = 0;

        List<Vector3> zomPodBiasPoints = new List<Vector3>(64);
        // Seeding with the first player spawn block means the first pod is scored by its distance
        // from the spawn.
        zomPodBiasPoints.Add(m_worldGrid.m_playerSpawnBlocks[0].transform.position);

        while (numCreated < numToCreate && m_availableExits.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit(m_blocks, m_availableExits[index]);
            m_availableExits.RemoveAt(index);

            if (newBlock != null)
            {
                AddAvailableExits(newBlock, m_availableExits);

                List<ZomPodMarker> potentialPodMarkers = new List<ZomPodMarker>(newBlock.GetComponentsInChildren<ZomPodMarker>(true));
                // Per-room cap: the room's pod maximum divided by m_podSpread (floored at 0.1),
                // rounded up, then limited to the room's marker count. Example: a maximum of 2
                // with a spread of 0.5 allows 4.
                int numReservedForThisRoom = Mathf.CeilToInt(newBlock.m_spec.m_maxNumZomPodsInRoom / Mathf.Max(m_levelSpec.m_podSpread, 0.1f));
                numReservedForThisRoom = Mathf.Min(potentialPodMarkers.Count, numReservedForThisRoom);
                while (numCreated < numToCreate && numReservedForThisRoom > 0 && potentialPodMarkers.Count > 0)
                {
                    // Re-ranked before every pick because the newest pod has joined the bias
                    // points. Whichever marker ZomPodMarker.Sort puts at index 0 is used.
                    SortZompodMarkers(ref potentialPodMarkers, ref zomPodBiasPoints);

                    Transform podMarkerTransform = potentialPodMarkers[0].transform;
                    potentialPodMarkers.RemoveAt(0);

                    GameObject zomPod = GameObject.Instantiate(zomPodPrefab, podMarkerTransform.position, podMarkerTransform.rotation) as GameObject;
                    // lossyScale carries the marker's world scale, because the pod is parented to
                    // the controller rather than to the marker.
                    zomPod.transform.localScale = podMarkerTransform.lossyScale;
                    zomPod.transform.parent = zomPodController.transform;
                    zomPod.name += numCreated;
                    numCreated++;
                    numReservedForThisRoom--;
                    zomPodBiasPoints.Add(podMarkerTransform.position);
                }
            }
        }

        zomPodController.transform.parent = m_worldGrid.transform;
        zomPodController.AddComponent(typeof(ZomPodController));
    }

    /// <summary>
    /// Stores a fresh score on every marker, then sorts with ZomPodMarker.Sort. Scores live on the
    /// markers themselves, so they must be recomputed whenever the bias points change.
    /// </summary>
    void SortZompodMarkers(ref List<ZomPodMarker> zompodMarkers, ref List<UnityEngine.Vector3> zomPodBiasPoints)
    {
        foreach (ZomPodMarker zompodMarker in zompodMarkers)
        {
            zompodMarker.m_sortScore = ScoreZomPodMarker(zompodMarker.transform.position, ref zomPodBiasPoints);
        }

        zompodMarkers.Sort(ZomPodMarker.Sort);
    }

    /// <summary>
    /// Scores a marker by the distance to its nearest bias point: the square root of the smallest
    /// squared distance, first clamped to at least 0.1. Inside the open band (min, max) the score
    /// is random from 2 to 10. Nearer than min it ramps from 0 at 10 units to 0.5 at min, and
    /// otherwise from 0 at max to 1 at twice max. With 60 and 120: 90 scores 2 to 10, 35 scores
    /// 0.25, 180 scores 0.5, and exactly 60 falls through to the last case and scores 0.
    /// </summary>
    float ScoreZomPodMarker(UnityEngine.Vector3 markerPosition, ref List<UnityEngine.Vector3> zomPodBiasPoints)
    {
        float closestDistance = float.MaxValue;
        for (int i = 0; i < zomPodBiasPoints.Count; i++)
        {
            float distance = (markerPosition - zomPodBiasPoints[i]).sqrMagnitude;
            if (distance < closestDistance)
            {
                closestDistance = distance;
            }
        }

        closestDistance = Mathf.Max(closestDistance, 0.1f);

        float closestDistanceNormal = Mathf.Sqrt(closestDistance);
        float minDistance = m_minDistanceBetweenPods;
        float maxDistance = m_maxDistanceBetweenPods;
        if (closestDistanceNormal < maxDistance && closestDistanceNormal > minDistance)
        {
            return UnityEngine.Random.Range(2.0f, 10.0f);
        }
        else if (closestDistanceNormal < minDistance)
        {
            return Mathf.InverseLerp(10.0f, minDistance, closestDistanceNormal) * 0.5f;
        }

        // Further than max distance
        return Mathf.InverseLerp(maxDistance, maxDistance*2.0f, closestDistanceNormal);
    }

    /// <summary>
    /// Escort layout: a corridor of up to 16 rooms built from templates with more than one exit,
    /// starting at m_worldGrid.m_blocks[0] and aiming for m_objectiveDistance. Returns the exit
    /// where the escort end room should attach, or null.
    /// </summary>
    ExitID SpawnRoomsForLinearMap()
    {
        WorldGridBlock startBlock = m_worldGrid.m_blocks[0] as WorldGridBlock;
        List<WorldGridBlock> validTemplateBlocks = new List<WorldGridBlock>(m_blocks.Count);
        foreach (WorldGridBlock block in m_blocks)
        {
            if (block.GetNumExits() > 1)
            {
                validTemplateBlocks.Add(block);
            }
        }
        ExitID bestExit;
        SpawnLinearRoomsForDistance(startBlock, validTemplateBlocks, m_levelSpec.m_objectiveDistance, 16, out bestExit);
        return bestExit;
    }

    /// <summary>
    /// Exact name match, first in m_blocks and then in m_spawnBlocks. Templates moved to
    /// m_removedBlocks after using up their budget are not searched, and a miss logs an error and
    /// returns null.
    /// </summary>
    WorldGridBlock FindBlockWithName(string blockName)
    {
        foreach (WorldGridBlock blockTemplate in m_blocks)
        {
            if (blockTemplate.name == blockName)
            {
                return blockTemplate;                
            }
        }

        foreach (WorldGridBlock blockTemplate in m_spawnBlocks)
        {
            if (blockTemplate.name == blockName)
            {
                return blockTemplate;
            }
        }
        Debug.LogError("Failed to find room - " + blockName);
		return null;
    }

    /// <summary>
    /// Places the named template with a chosen entrance on one parent exit, with no fallback;
    /// returns null when it does not fit.
    /// </summary>
    WorldGridBlock AddBlockToExit(string blockNameToAdd, int entraceIndex, WorldGridBlock parentBlock, int parentExitIndex)
    {
        return CreateBlockOnExit(FindBlockWithName(blockNameToAdd), entraceIndex, parentBlock, parentExitIndex);
    }

    /// <summary>
    /// Same for one parent exit, but CreateBlockOnExit picks any matching entrance of the template.
    /// </summary>
    WorldGridBlock AddBlockToExit(string blockNameToAdd, WorldGridBlock parentBlock, int parentExitIndex)
    {
        List<WorldGridBlock> blockTemplates = new List<WorldGridBlock>(1);
        blockTemplates.Add(FindBlockWithName(blockNameToAdd));

        return CreateBlockOnExit(blockTemplates, new ExitID(parentBlock, parentExitIndex));
    }

    /// <summary>
    /// Tries the named template on the parent's open exits in random order, overwriting
    /// m_availableExits on the way.
    /// </summary>
    WorldGridBlock AddBlockToAnyExit(string blockNameToAdd, WorldGridBlock parentBlock)
    {
        List<WorldGridBlock> blockTemplates = new List<WorldGridBlock>(1);
        blockTemplates.Add(FindBlockWithName(blockNameToAdd));

        m_availableExits.Clear();
        AddAvailableExits(parentBlock, m_availableExits);

        int exitUsed;
        return CreateBlockOnRandomExit(blockTemplates, m_availableExits, out exitUsed);
    }

    /// <summary>
    /// Fixed tutorial layout. A start room gets a player spawn point at local (31, 0, 23), then a
    /// chain of named rooms follows, each attached to any open exit of the previous one with its
    /// enemy cap overridden as shown. Enemy spawn rooms then go on the open exits of the tutorial
    /// spawning room.
    /// </summary>
    void SpawnRoomsForTutorial()
    {
        WorldGridBlock startBlock = FindBlockWithName("Prison_Room_06");
        GameObject startBlockObject = InstantiateBlock(startBlock, new Coords(m_levelSpec.m_gridColumns/2, m_levelSpec.m_gridRows/2));
        GameObject spawnPointObject = new GameObject("SpawnPoint");
        spawnPointObject.AddComponent<PlayerSpawnPoint>();
        spawnPointObject.transform.parent = startBlockObject.transform;
        spawnPointObject.transform.localPosition = new Vector3(31.0f, 0.0f, 23.0f);
        WorldGridBlock currentBlock = startBlockObject.GetComponent<WorldGridBlock>();
        m_worldGrid.m_playerSpawnBlocks.Add(currentBlock);

        // Add end game room
        currentBlock = AddBlockToAnyExit("Prison_Room_10", currentBlock);
        currentBlock.OverrideMaxNumEnemies(0);

        // Add enemy spawn place
        WorldGridBlock enemySpawningRoom = currentBlock = AddBlockToAnyExit("Tutorial_SpawningRoom", currentBlock);
        currentBlock.OverrideMaxNumEnemies(4);

        // Add other stuff
        currentBlock = AddBlockToAnyExit("Prison_Room_11", currentBlock);
        currentBlock.OverrideMaxNumEnemies(4);

        currentBlock = AddBlockToAnyExit("Prison_Room_09", currentBlock);
        currentBlock.OverrideMaxNumEnemies(0);

        currentBlock = AddBlockToAnyExit("Prison_Room_05", currentBlock);
        currentBlock = AddBlockToAnyExit("Prison_Room_02", currentBlock);
        currentBlock = AddBlockToAnyExit("Prison_StartRoom", currentBlock);
        // Takes the last chain room out of the player spawn list; Remove does nothing if it is not
        // there.
        m_worldGrid.m_playerSpawnBlocks.Remove(currentBlock);

        // Spawn out enemy spawn rooms
        m_availableExits.Clear();
        AddAvailableExits(enemySpawningRoom, m_availableExits);
        // CreateBlockOnExit does not touch m_availableExits, so index i stays valid after the
        // call. Each spawner faces back into the room through the exit it is attached to.
        for (int i = 0; i < m_availableExits.Count; i++)
        {
            WorldGridBlock newBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[i]);
            if (newBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add(newBlock);
                EnemySpawner spawner = newBlock.GetComponentInChildren<EnemySpawner>() as EnemySpawner;
                spawner.SetDirection(m_availableExits[i].GetWorldExitDirection() * -1.0f);
            }
        }
    }

    /// <summary>
    /// Fixed boss layout: a start room, the office on one of its exits with no enemies, and enemy
    /// spawn rooms on the start room's remaining open exits. No player spawn is registered here;
    /// CreateSpawnBlocks, run afterwards by PopulateRoomBlocks, adds spawn rooms.
    /// </summary>
    void SpawnRoomsForBoss()
    {
        WorldGridBlock startBlock = FindBlockWithName("Prison_Room_02");
        GameObject startBlockObject = InstantiateBlock(startBlock, new Coords(m_levelSpec.m_gridColumns / 2, m_levelSpec.m_gridRows / 2));
        WorldGridBlock currentBlock = startBlockObject.GetComponent<WorldGridBlock>();

        // Add boss room
        WorldGridBlock office = AddBlockToAnyExit("Prison_Office", currentBlock);
        office.OverrideMaxNumEnemies(0);

        m_availableExits.Clear();
        AddAvailableExits(currentBlock, m_availableExits);
        for (int i = 0; i < m_availableExits.Count; i++)
        {
            WorldGridBlock newBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[i]);
            if (newBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add(newBlock);
                EnemySpawner spawner = newBlock.GetComponentInChildren<EnemySpawner>() as EnemySpawner;
                spawner.SetDirection(m_availableExits[i].GetWorldExitDirection() * -1.0f);
            }
        }
    }

    /// <summary>
    /// Reinforcement layout: enemy spawn rooms go on random open exits of the first room, and the
    /// rest of its exits get regular rooms.
    /// </summary>
    void SpawnRoomsForReinforcement()
    {
		WorldGridBlock startBlock = m_worldGrid.m_blocks[0];
		m_availableExits.Clear();
		AddAvailableExits(startBlock, m_availableExits);

		// The spawner count grows with progression: above 0.7 gives 3, above 0.3 gives 2, and
		// anything else gives 1. Example: 0.5 gives 2.
		int numReinforcementSpawns = 1;
		if (m_levelSpec.m_progressionLevel > 0.7f)
		{
			numReinforcementSpawns = 3;
		}
		else if (m_levelSpec.m_progressionLevel > 0.3f)
		{
			numReinforcementSpawns = 2;
		}

		// Exits are tried in random order and dropped after each attempt; only successful
		// placements reduce the count.
		while (numReinforcementSpawns > 0 && m_availableExits.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, m_availableExits.Count);
			WorldGridBlock newBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[index]);
			if (newBlock != null)
			{
				m_worldGrid.m_enemySpawnBlocks.Add(newBlock);
			
				EnemySpawner spawner = newBlock.GetComponentInChildren<EnemySpawner>() as EnemySpawner;
				spawner.SetDirection(m_availableExits[index].GetWorldExitDirection() * -1.0f);
				numReinforcementSpawns--;
			}
			m_availableExits.RemoveAt(index);
		}

        // Each exit not used for a spawner gets one attempt at a regular room, and failures are
        // ignored.
        for (int i = 0; i < m_availableExits.Count; i++)
        {
            WorldGridBlock newBlock = CreateBlockOnExit(m_blocks, m_availableExits[i]);
        }
    }

    /// <summary>
    /// Builds one corridor per civilian, each starting from a random existing room that is not yet
    /// a hideout and ending in a hideout room. A failed attempt destroys the corridor it built, and
    /// the room budget is recomputed from the grid after every attempt.
    /// </summary>
    void SpawnRoomsForSearchAndRescue()
    {
        List<WorldGridBlock> validTemplateBlocks = new List<WorldGridBlock>(32);
        foreach (WorldGridBlock block in m_blocks)
        {
            if(block.m_spec.m_canBeUsedAsCivilianHideout)
            {
                validTemplateBlocks.Add(block);
            }
        }

        foreach (WorldGridBlock block in m_rescueBlocks)
        {
            validTemplateBlocks.Add(block);
        }

        List<WorldGridBlock> createdBlocks = new List<WorldGridBlock>(32);
        List<WorldGridBlock> validCorridorStartBlocks = new List<WorldGridBlock>(m_blocks.Count);

        int blocksRemaining = m_levelSpec.m_numRooms;
        int emergencyCount = 0;
        // emergencyCount counts failed attempts, so the loop ends after 50 failures even if no
        // hideout can ever be placed.
        while (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians && blocksRemaining > 0 && emergencyCount < 50)
        {
            WorldGridBlock startBlock = m_worldGrid.m_blocks[UnityEngine.Random.Range(0, m_worldGrid.m_blocks.Count)] as WorldGridBlock;

            // A random start room is redrawn until it is not already a hideout.
            while(m_worldGrid.m_civilianHideouts.Contains(startBlock))
            {
                startBlock = m_worldGrid.m_blocks[UnityEngine.Random.Range(0, m_worldGrid.m_blocks.Count)] as WorldGridBlock;
            }

            validCorridorStartBlocks.Clear();
            foreach (WorldGridBlock block in m_blocks)
            {
                if (block.GetNumExits() > 1)
                {
                    validCorridorStartBlocks.Add(block);
                }
            }

            createdBlocks.Clear();
            // The corridor only needs to cover the distance that the start room's own distance
            // from the spawn does not. The result may be zero or negative, in which case
            // SpawnLinearRoomsForDistance builds nothing and returns a random open exit of the
            // start room.
            float distance = m_levelSpec.m_objectiveDistance - m_worldGrid.GetDistanceFromSpawnBlock(startBlock);
            ExitID outBlockExit;
            WorldGridBlock outLastProcedural = SpawnLinearRoomsForDistance(startBlock, validCorridorStartBlocks, ref createdBlocks, distance, blocksRemaining, out outBlockExit);
            WorldGridBlock hideout = outBlockExit != null ? CreateBlockOnExit(validTemplateBlocks, outBlockExit) : null;

            if(hideout == null)
            {
                // Try to create near exits first incase of small maps
                m_availableExits.Clear();
                AddAvailableExits(outLastProcedural, m_availableExits);
                if (m_worldGrid.m_civilianHideouts.Count > 0)
                {
                    // Exits of the last corridor room are ordered by how far the squared distance
                    // to the nearest hideout differs from m_objectiveDistance, largest difference
                    // first, and tried in that order.
                    m_availableExits.Sort(delegate(ExitID exitA, ExitID exitB)
                    {
                        float distA = GetClostestDistanceSqToCivilianHideOut(exitA.GetWorldPosition());
                        float distB = GetClostestDistanceSqToCivilianHideOut(exitB.GetWorldPosition());
                        float difA = Mathf.Abs(distA - m_levelSpec.m_objectiveDistance);
                        float difB = Mathf.Abs(distB - m_levelSpec.m_objectiveDistance);
                        if (difA > difB)
                        {
                            return -1;
                        }
                        else if (difA < difB)
                        {
                            return 1;
                        }
                        return 0;
                    });

                    while (hideout == null && m_availableExits.Count > 0)
                    {
                        hideout = CreateBlockOnExit(validTemplateBlocks, m_availableExits[0]);
                        m_availableExits.RemoveAt(0);
                    }
                }
                else
                {
                    int exitUsed;
                    // With no hideouts yet, any open exit of the last room is tried at random.
                    hideout = CreateBlockOnRandomExit(validTemplateBlocks, m_availableExits, out exitUsed);
                }
            }
            
            if (hideout != null)
            {
                m_worldGrid.m_civilianHideouts.Add(hideout);                
            }
            else
            {
                // Destroying through DestroyBlock refunds each removed room's template budget.
                foreach(WorldGridBlock deadBlock in createdBlocks)
                {
                    DestroyBlock(deadBlock);
                }
                emergencyCount++;
            }

            blocksRemaining = m_levelSpec.m_numRooms - m_worldGrid.m_blocks.Count;
        }
    }

    /// <summary>
    /// Smallest squared distance from position to any hideout's origin, or float.MaxValue when
    /// there are none.
    /// </summary>
    float GetClostestDistanceSqToCivilianHideOut(Vector3 position)
    {
        float closestDistance = float.MaxValue;
        foreach (WorldGridBlock block in m_worldGrid.m_civilianHideouts)
        {
            float distanceSq = (block.transform.position - position).sqrMagnitude;
            if(distanceSq < closestDistance)
            {
                closestDistance = distanceSq;
            }
        }
        return closestDistance;
    }

    /// <summary>
    /// Repeats until m_numObjectsToRepair repairables exist. Each round runs a corridor of up to 4
    /// rooms from the first player spawn block. The repairable goes in the corridor's last room if
    /// it has a RepairableObjectMarker and is not a player spawn, or else in a new marker-bearing
    /// room attached to it. If no such room fits, generation stops with a warning.
    /// </summary>
    void SpawnRoomsForSearchAndRepair()
    {
        List<WorldGridBlock> validTemplateKeyBlocks = new List<WorldGridBlock>(16);
        foreach (WorldGridBlock block in m_blocks)
        {
            if (block.GetComponentInChildren<RepairableObjectMarker>() != null)
            {
                validTemplateKeyBlocks.Add(block);
            }
        }

        // Get blocks with 1-3 exits for placing objects in corridors
        List<WorldGridBlock> validCorridorStartBlocks = new List<WorldGridBlock>(16);

        foreach (WorldGridBlock block in m_blocks)
        {
            // Rooms with two or three exits qualify.
            if (block.GetNumExits() < 4 && block.GetNumExits() > 1)
            {
                validCorridorStartBlocks.Add(block);
            }
        }

        while (m_worldGrid.m_objectsToRepair.Count < m_levelSpec.m_numObjectsToRepair)
        {
            ExitID lastExit;
            WorldGridBlock lastBlock = SpawnLinearRoomsForDistance(m_worldGrid.m_playerSpawnBlocks[0], validCorridorStartBlocks, m_levelSpec.m_objectiveDistance, 4, out lastExit);

            WorldGridBlock keyLocationBlock = null;
            
            // Check for a dead end or last block
            if (lastBlock.GetComponentInChildren<RepairableObjectMarker>() != null && !m_worldGrid.IsPlayerSpawnBlock(lastBlock))
            {
                keyLocationBlock = lastBlock;
            }
            else
            {
                // Try to create random block
                m_availableExits.Clear();
                AddAvailableExits(lastBlock, m_availableExits);
                int exitUsed;
                keyLocationBlock = CreateBlockOnRandomExit(validTemplateKeyBlocks, m_availableExits, out exitUsed);

                if (keyLocationBlock == null)
                {
                    Debug.LogWarning("Failed to create a repair block");
                    return;
                }
            }

            CreateObjectToRepair(keyLocationBlock);
        }
    }

    /// <summary>
    /// Convenience overload that discards the list of created rooms.
    /// </summary>
    WorldGridBlock SpawnLinearRoomsForDistance(WorldGridBlock startBlock, List<WorldGridBlock> templateBlocks, float distance, int maxNumBlocks, out ExitID exitIDAtDistance)
    {
        List<WorldGridBlock> dummyOutList = new List<WorldGridBlock>(32);
        return SpawnLinearRoomsForDistance(startBlock, templateBlocks, ref dummyOutList, distance, maxNumBlocks, out exitIDAtDistance);
    }

    /// <summary>
    /// Grows a chain of rooms from startBlock until the walked distance reaches
    /// totalDistanceRequired or maxNumBlocks rooms exist, and reports an exit at about that
    /// distance. Returns the chain's last room; exitIDAtDistance is null only when there are no
    /// templates or the last room has no open exit.
    /// </summary>
    WorldGridBlock SpawnLinearRoomsForDistance(WorldGridBlock startBlock, List<WorldGridBlock> templateBlocks, ref List<WorldGridBlock> createdBlocks, float totalDistanceRequired, int maxNumBlocks, out ExitID exitIDAtDistance)
    {
        if (templateBlocks.Count == 0)
        {
            exitIDAtDistance = null;
            return startBlock;
        }

		WorldGridBlock currentBlock = startBlock;
        float distanceFromStart = 0.0f;
        Vector3 lastExitPosotion = startBlock.transform.position;
        // Distance is summed exit to exit along the chain, not measured in a straight line from
        // the start.
        for (int i = 0; distanceFromStart < totalDistanceRequired && i < maxNumBlocks; i++)
        {
			m_availableExits.Clear();
            AddAvailableExits(currentBlock, m_availableExits);

            //Try find exit at approx distance
            if (!m_worldGrid.IsPlayerSpawnBlock(currentBlock))
            {
                // Rooms other than a player spawn are scanned for a single-width exit farther from
                // the previous exit than the distance still needed. The first such exit ends the
                // search: bestScore then becomes negative, and no later distance can be below it.
                exitIDAtDistance = null;
                float bestScore = float.MaxValue;
                float distanceLeft = totalDistanceRequired - distanceFromStart;
                foreach (ExitID exit in m_availableExits)
                {
                    if (exit.m_owningBlock.GetExitWidth(exit.m_exitIndex) != 1)
                    {
                        continue;
                    }

                    Vector3 exitPosition = exit.GetWorldPosition();
                    float distToLastExit = (exitPosition - lastExitPosotion).magnitude;
                    if (distToLastExit > distanceLeft && distToLastExit < bestScore)
                    {
                        exitIDAtDistance = exit;
                        bestScore = distanceLeft - distToLastExit;
                    }
                }
                if (exitIDAtDistance != null)
                {
                    return currentBlock;
                }
            }

            //  make a new room
            int exitUsed;
            WorldGridBlock newBlock = CreateBlockOnRandomExit(templateBlocks, m_availableExits, out exitUsed);
            if (newBlock == null)
            {
                break;
            }
            createdBlocks.Add(newBlock);
    
            //  update distance
            Vector3 nextExitPosition = m_availableExits[exitUsed].GetWorldPosition();
            // exitUsed indexes m_availableExits, which CreateBlockOnRandomExit leaves unchanged,
            // so this is the parent exit the new room joined. The first hop adds nothing because
            // lastExitPosotion starts at the start room's origin rather than at an exit.
            if (i > 0)
            {
                distanceFromStart += (nextExitPosition - lastExitPosotion).magnitude;                
            }
            lastExitPosotion = nextExitPosition;

            //  go to next exit
            currentBlock = newBlock;
        }

        // Reached whenever the loop ends without an early return, even when the distance was
        // covered. The fallback result is a random open exit of the last room.
        Debug.LogWarning("Failed to create rooms for distance " + distanceFromStart + "m out of the " + totalDistanceRequired+"m desired");

        m_availableExits.Clear();
        AddAvailableExits(currentBlock, m_availableExits);
        int exitIndex = UnityEngine.Random.Range(0, m_availableExits.Count);
        exitIDAtDistance = m_availableExits.Count > 0 ? m_availableExits[exitIndex] : null;
		return currentBlock;
    }

    /// <summary>
    /// Attaches an escort end room at the chosen exit, or, if that fails, at any open exit of the
    /// same room, and records it as an escort end block. A null exit only logs a warning.
    /// </summary>
    void CreateEscortBlock(ExitID bestExit)
    {
		if (bestExit == null || bestExit.m_owningBlock == null)
		{
			Debug.LogWarning("Failed to create escort block");
			return;
		}

		WorldGridBlock owningBlock = bestExit.m_owningBlock;
        WorldGridBlock newBlock = CreateBlockOnExit(m_escortEndBlocks, bestExit);

        // If it got placed in a bad position, add random
        if (newBlock == null)
        {
			m_availableExits.Clear();
			AddAvailableExits(owningBlock, m_availableExits);
			int exitUsed;
			newBlock = CreateBlockOnRandomExit(m_escortEndBlocks, m_availableExits, out exitUsed);
        }

        if (newBlock != null)
        {
            m_worldGrid.m_escortEndBlocks.Add(newBlock);
        }
    }

    /// <summary>
    /// Chooses hideouts until there is one per civilian. New hideout rooms go on open exits of
    /// non-spawn rooms, always one of the two exits ranked farthest from the spawns and the
    /// existing hideouts. If that falls short, existing rooms with civilian spawn points or hideout
    /// capability for which IsExitConnectedTo(m_playerSpawnBlocks) is false are adopted, and any
    /// surplus is removed at random.
    /// </summary>
    void CreateCivilianHideouts()
    {
        if (m_levelSpec.m_numCivilians == 0)
        {
            return;
        }

        List<WorldGridBlock> validTemplateBlocks = new List<WorldGridBlock>(32);
        foreach (WorldGridBlock block in m_blocks)
        {
            if(block.m_spec.m_canBeUsedAsCivilianHideout)
            {
                validTemplateBlocks.Add(block);
            }
        }

        foreach (WorldGridBlock block in m_rescueBlocks)
        {
            validTemplateBlocks.Add(block);
        }

        m_availableExits.Clear();
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            if (!m_worldGrid.m_playerSpawnBlocks.Contains(block))
            {
                AddAvailableExits(block, m_availableExits);
            }
        }

        SortAvailableExitsForCivilianGeneration();

        while (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians && m_availableExits.Count > 0)
        {
            // The exclusive upper bound means index 0 or 1, so one of the two best exits, or the
            // only one. The tried exit is dropped either way, and the list is re-ranked after each
            // success because a new hideout changes every score.
            int index = UnityEngine.Random.Range(0, Mathf.Min(m_availableExits.Count, 2));
            WorldGridBlock hideout = CreateBlockOnExit(validTemplateBlocks, m_availableExits[index]);
            if (hideout != null)
            {
                m_worldGrid.m_civilianHideouts.Add(hideout);
                SortAvailableExitsForCivilianGeneration();
            }
            m_availableExits.RemoveAt(index);
        }

        // Post failsafe
        if (m_worldGrid.m_civilianHideouts.Count < m_levelSpec.m_numCivilians)
        {
            for (int i = 0; i < m_worldGrid.m_blocks.Count; i++)
            {
                WorldGridBlock block = m_worldGrid.m_blocks[i] as WorldGridBlock;
                if (block.m_spec.m_civilianSpawnPoints.Count > 0 || block.m_spec.m_canBeUsedAsCivilianHideout)
                {
                    if (!block.IsExitConnectedTo(m_worldGrid.m_playerSpawnBlocks))
                    {
                        m_worldGrid.m_civilianHideouts.Add(block);

                        if (m_worldGrid.m_civilianHideouts.Count == m_levelSpec.m_numCivilians)
                        {
                            return;
                        }
                    }
                }
            }
        }

        // Remove excess
        while (m_worldGrid.m_civilianHideouts.Count > m_levelSpec.m_numCivilians)
        {
            // Trims back to m_numCivilians by dropping random entries from the list; the rooms
            // themselves stay in the level.
            int index = UnityEngine.Random.Range(0, m_worldGrid.m_civilianHideouts.Count);
            m_worldGrid.m_civilianHideouts.RemoveAt(index);
        }
    }

    /// <summary>
    /// Ranks m_availableExits by CalculateExitScore against the origins of the player spawn blocks
    /// and current hideouts, highest score first.
    /// </summary>
    void SortAvailableExitsForCivilianGeneration()
    {
        List<Vector3> points = new List<Vector3>(16);
        foreach (WorldGridBlock block in m_worldGrid.m_playerSpawnBlocks)
        {
            points.Add(block.transform.position);
        }
        foreach (WorldGridBlock block in m_worldGrid.m_civilianHideouts)
        {
            points.Add(block.transform.position);
        }

        // sort on relative distance
        m_availableExits.Sort(delegate(ExitID a, ExitID b)
        {
            float aScore = CalculateExitScore(a, points);
            float bScore = CalculateExitScore(b, points);

            if(aScore < bScore)
            {
                return 1;
            }
            else if(bScore < aScore)
            {
                return -1;
            }

            return 0;
        });
    }

    /// <summary>
    /// Sum of straight-line distances from the exit to every point. Example: distances of 30 and 50
    /// score 80.
    /// </summary>
    float CalculateExitScore(ExitID exit, List<Vector3> points)
    {
        float score = 0.0f;

        Vector3 position = exit.m_owningBlock.GetWorldSpaceExitPosition(exit.m_exitIndex);
        foreach (Vector3 point in points)
        {
            score += (position - point).magnitude;
        }

        return score;
    }

    /// <summary>
    /// Places a RepairableSentryGun loaded from Resources on the best-ranked marker of parentBlock
    /// and registers it. It then wires up enemy spawners: first neighbouring enemy spawn rooms
    /// whose shared exit passes CanExitWorkForSpawner, then new enemy spawn rooms on the best open
    /// exits until the gun has 4 spawners or the exits run out. parentBlock must contain at least
    /// one marker.
    /// </summary>
    void CreateObjectToRepair(WorldGridBlock parentBlock)
    {
        GameObject rescueObjectPrefab = Resources.Load("Gameplay/RepairableSentryGun", typeof(GameObject)) as GameObject;
        List<RepairableObjectMarker> potentialMarkers = new List<RepairableObjectMarker>(parentBlock.GetComponentsInChildren<RepairableObjectMarker>());
        SortPotentialRepairObjectMarkersForGeneration(potentialMarkers, parentBlock);

        RepairableObjectMarker marker = potentialMarkers[0];
        potentialMarkers.RemoveAt(0);

        // Place the object to repair
        Vector3 position = marker.transform.position;
        GameObject spawnedObject = GameObject.Instantiate(rescueObjectPrefab, position, marker.transform.rotation) as GameObject;
        spawnedObject.transform.parent = parentBlock.transform;
        RepairableObject repairable = spawnedObject.GetComponent<RepairableObject>();
        m_worldGrid.m_objectsToRepair.Add(repairable);

        // Add any connected markers
        m_availableExits.Clear();
        AddAvailableExits(parentBlock, m_availableExits);
        for (int i = 0; i < parentBlock.GetNumExits(); i++)
        {
            if (parentBlock.IsExitConnected(i))
            {
                // Get connected spawn block
                WorldGridBlock neighbourBlock = parentBlock.GetConnectedBlock(i);
                if (m_worldGrid.IsEnemySpawnBlock(neighbourBlock))
                {
                    Vector3 exitDirection = parentBlock.GetExitDirectionVector(i);
                    if(CanExitWorkForSpawner(position, parentBlock.GetWorldSpaceExitPosition(i), exitDirection))
                    {
                        // The spawner direction points back into parentBlock through the shared
                        // exit.
                        repairable.AddSpawner(neighbourBlock.gameObject.GetComponentInChildren<EnemySpawner>(), exitDirection*-1.0f);
                    }
                }
            }           
        }

        // Sort remaining 
        m_availableExits.Clear();
        AddAvailableExits(parentBlock, m_availableExits);
        // Highest-scoring exits come first, favouring spawn rooms near the gun with a clear line
        // of sight to it.
        SortExitsForEnemySpawnBlocks(m_availableExits, parentBlock, position);
        while (repairable.GetNumSpawners() < 4 && m_availableExits.Count != 0)
        {
            WorldGridBlock newBlock = CreateBlockOnExit(m_enemySpawnBlocks, m_availableExits[0]);
            if (newBlock != null)
            {
                m_worldGrid.m_enemySpawnBlocks.Add(newBlock);
                repairable.AddSpawner(newBlock.GetComponentInChildren<EnemySpawner>(), m_availableExits[0].GetWorldExitDirection() * -1.0f);
            }
            // Each tried exit is removed after the attempt, success or not, so index 0 is always
            // the next-best exit.
            m_availableExits.RemoveAt(0);
        }
    }

    /// <summary>
    /// True when the exit lies within 400 units of the protected point and its outward direction
    /// points away from that point (a positive dot product with the vector from point to exit).
    /// Example: with the point at the origin and the exit at (10,0,0), facing +x passes and facing
    /// -x fails.
    /// </summary>
    bool CanExitWorkForSpawner(Vector3 protectPosition, Vector3 exitPosition, Vector3 exitDirection)
    {
        Vector3 diff = exitPosition - protectPosition;
        return ((diff.sqrMagnitude < 400.0f * 400.0f) && Vector3.Dot(exitDirection, diff) > 0.0f);
    }

    /// <summary>
    /// Scores an exit as a spawner site for the protected point. It adds 40 when a radius-1 sphere
    /// cast from the exit position, stepped back by the exit direction, toward the point hits
    /// nothing on m_aiWayPointSightLayers. It adds 40 minus the distance, not below 0, when
    /// CanExitWorkForSpawner holds. Example: clear sight, facing out and 15 units away scores 40 +
    /// 25 = 65.
    /// </summary>
    float CalculateRepairableMakerSpawnerScore(Vector3 protectPosition, Vector3 exitPosition, Vector3 exitDirection)
    {
        float score = 0.0f;
        Vector3 diff = protectPosition - exitPosition;
        float distance = diff.magnitude;

        // Check line of sight
        ray.origin = exitPosition - exitDirection;
        // Ray normalises the direction it is given, so only distance limits the cast.
        ray.direction = diff;
        if (!Physics.SphereCast(ray, 1.0f, distance, LayerManager.m_aiWayPointSightLayers))
        {
            score += 40.0f;
        }
        if (CanExitWorkForSpawner(protectPosition, exitPosition, exitDirection))
        {
            score += Mathf.Max(0.0f, 40.0f - distance);
        }
        return score;
    }

    /// <summary>
    /// Scores each exit once, sorts highest first and writes the exits back into availableExits in
    /// that order.
    /// </summary>
    void SortExitsForEnemySpawnBlocks(List<ExitID> availableExits, WorldGridBlock parentBlock, Vector3 proctectPosition)
    {
        List<ExitIndexToScore> exitIndexToScore = new List<ExitIndexToScore>(availableExits.Count);
        for (int i = 0; i < availableExits.Count; i++)
        {
            ExitIndexToScore indexToScore = new ExitIndexToScore();
            indexToScore.m_exitID = availableExits[i];
            indexToScore.m_score = CalculateRepairableMakerSpawnerScore(proctectPosition, indexToScore.m_exitID.GetWorldPosition(), indexToScore.m_exitID.GetWorldExitDirection());
            exitIndexToScore.Add(indexToScore);
        }

        // Sort on index criteria
        exitIndexToScore.Sort(delegate(ExitIndexToScore a, ExitIndexToScore b)
        {
            float aScore = a.m_score;
            float bScore = b.m_score;
            if (aScore < bScore)
            {
                return 1;
            }
            else if (bScore < aScore)
            {
                return -1;
            }

            return 0;
        });

        // Grab out exits
        availableExits.Clear();
        foreach (ExitIndexToScore indexToScore in exitIndexToScore)
        {
            availableExits.Add(indexToScore.m_exitID);
        }
    }

    /// <summary>
    /// Each marker's score is the sum of CalculateRepairableMakerSpawnerScore over every exit of
    /// the block, connected or not. Markers are sorted highest first, so CreateObjectToRepair takes
    /// index 0.
    /// </summary>
    void SortPotentialRepairObjectMarkersForGeneration(List<RepairableObjectMarker> potentialMarkers, WorldGridBlock parentBlock)
    {
        foreach (RepairableObjectMarker marker in potentialMarkers)
        {
            marker.m_creationScore = 0.0f;
            for (int i = 0; i < parentBlock.GetNumExits(); i++)
            {
                Vector3 exitPosition = parentBlock.GetWorldSpaceExitPosition(i);
                Vector3 direction = parentBlock.GetExitDirectionVector(i);
                marker.m_creationScore += CalculateRepairableMakerSpawnerScore(marker.transform.position, exitPosition, direction);
            }
        }

        potentialMarkers.Sort(delegate(RepairableObjectMarker a, RepairableObjectMarker b)
        {
            float aScore = a.m_creationScore;
            float bScore = b.m_creationScore;
            if (aScore < bScore)
            {
                return 1;
            }
            else if (bScore < aScore)
            {
                return -1;
            }

            return 0;
        });
    }

    /// <summary>
    /// Sum of distances from position to each point, the same measure CalculateExitScore uses for
    /// an exit.
    /// </summary>
    float CalculatePositionScore(Vector3 position, List<Vector3> points)
    {
        float score = 0.0f;

        foreach (Vector3 point in points)
        {
            score += (position - point).magnitude;
        }

        return score;
    }

    /// <summary>
    /// Adds extra player spawn rooms on open exits of rooms that are not civilian hideouts, trying
    /// exits at random and dropping each after one attempt, and makes sure each new room carries
    /// PlayerSpawnBlock. The loop ends when m_playerSpawnBlocks reaches m_numSpawnBlocks or the
    /// exits run out; this method attaches the component but does not append to m_playerSpawnBlocks
    /// itself.
    /// </summary>
    void CreateSpawnBlocks()
    {
        m_availableExits.Clear();
        foreach (WorldGridBlock block in m_worldGrid.m_blocks)
        {
            if (m_worldGrid.IsCivilianHideout(block))
            {
                continue;
            }
            AddAvailableExits(block, m_availableExits);
        }

        while (m_worldGrid.m_playerSpawnBlocks.Count < m_levelSpec.m_numSpawnBlocks && m_availableExits.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, m_availableExits.Count);
            WorldGridBlock newBlock = CreateBlockOnExit(m_spawnBlocks, m_availableExits[index]);

            if (newBlock != null && newBlock.gameObject.GetComponent<PlayerSpawnBlock>() == null)
            {
                newBlock.gameObject.AddComponent<PlayerSpawnBlock>();
            }
            m_availableExits.RemoveAt(index);
        }
    }

    /// <summary>
    /// Chooses the room layout from the LevelSpec mode, where mode value 0 is the civilian layout.
    /// Every listed mode except tutorial and boss first places a spawn room at the grid centre.
    /// CreateSpawnBlocks runs after every mode, and for a mode not listed here it is the only
    /// layout step.
    /// </summary>
    void PopulateRoomBlocks()
    {
		if (m_levelSpec.m_ModeType == eMode.ESCORT)
		{
			CreateStartingBlock(true);
			ExitID escortPoint = SpawnRoomsForLinearMap();
			CreateEscortBlock(escortPoint);
		}
		else if ((int)m_levelSpec.m_ModeType == 0)//CIVILIAN
		{
			CreateStartingBlock(true);
			SpawnRoomsForSearchAndRescue();
			CreateCivilianHideouts();
		}
		else if (m_levelSpec.m_ModeType == eMode.REPAIR)//KEYCARD
		{
			CreateStartingBlock(true);
			SpawnRoomsForSearchAndRepair();
        }
        else if (m_levelSpec.m_ModeType == eMode.EXTERMINATE)//ZOMPOD
        {
            CreateStartingBlock(true);
            SpawnRoomsForExterminate();
        }
        else if (m_levelSpec.m_ModeType == eMode.REINFORCEMENT)//REINFCE
        {
            CreateStartingBlock(true);
            SpawnRoomsForReinforcement();
        }
		else if (m_levelSpec.m_ModeType == eMode.TUTORIAL)//TUTORIAL
        {
            SpawnRoomsForTutorial();
        }
		else if (m_levelSpec.m_ModeType == eMode.BOSS)//BOSS
		{
			SpawnRoomsForBoss();
		}

        CreateSpawnBlocks();
    }

	/// <summary>
	/// Tries the templates on the given exits in random order until one fits. Removals happen on a
	/// copy, so the caller's list is untouched; exitUsed is the winning exit's index in the
	/// caller's list, or -1 with a null result.
	/// </summary>
	WorldGridBlock CreateBlockOnRandomExit(List<WorldGridBlock> blockTemplates, List<ExitID> availableExits, out int exitUsed)
	{
		List<ExitID> availableExitsSafeCopy = new List<ExitID>(availableExits);
		while (availableExitsSafeCopy.Count > 0)
		{
			int index = UnityEngine.Random.Range(0, availableExitsSafeCopy.Count);
			ExitID exitID = availableExitsSafeCopy[index];

			WorldGridBlock newBlock = CreateBlockOnExit(blockTemplates, exitID);
			if (newBlock != null)
			{
				exitUsed = availableExits.IndexOf(exitID);
				return newBlock;
			}

			availableExitsSafeCopy.RemoveAt(index);
		}
		exitUsed = -1;
		return null;
	}

	/// <summary>
	/// Attaches one of the templates to an open exit. The target cell is the one just outside the
	/// exit. Templates are tried in random order, and for each template, entrances facing the same
	/// way with the same width are tried in random order. The first placement that CanFit accepts
	/// is instantiated and its BlockJoin recorded; the result is null if nothing fits.
	/// </summary>
	WorldGridBlock CreateBlockOnExit(List<WorldGridBlock> blockTemplates, ExitID exitID)
    {
        List<int> exitIndices = new List<int>(8);
		WorldGridBlock currentBlock = exitID.m_owningBlock;
		int exitIndex = exitID.m_exitIndex;
		int width = currentBlock.GetExitWidth(exitIndex);

        Coords exitGridCoords = currentBlock.GetWorldExitGridCoords(exitIndex);
        Coords.Direction exitGridDirection = currentBlock.GetExitDirection(exitIndex);
        exitGridCoords.Move(exitGridDirection);

		List<WorldGridBlock> blockTemplatesCopy = new List<WorldGridBlock>(blockTemplates);
		while (blockTemplatesCopy.Count > 0)
        {
			int index = UnityEngine.Random.Range(0, blockTemplatesCopy.Count);
			WorldGridBlock template = blockTemplatesCopy[index];
			// A template never attaches to a room built from the same spec.
			if (template.m_spec != currentBlock.m_spec)
			{
				exitIndices.Clear();
				for (int i = 0; i < template.GetNumExits(); i++)
				{
					if(template.GetEntranceDirection(i) == exitGridDirection && 
					   template.GetExitWidth(i) == width)
					{
						exitIndices.Add(i);
					}
				}

				while (exitIndices.Count > 0)
				{
					int exitIndicesIdx = UnityEngine.Random.Range(0, exitIndices.Count);
					int newExitIndex = exitIndices[exitIndicesIdx];

					// The entrance's local cell must land on the target cell, so the template
					// origin is the target minus that local offset. Example: a target of (20,15)
					// and an entrance at local (3,0) give an origin of (17,15).
					Coords entrance = template.GetLocalExitGridCoords(newExitIndex);
					entrance.m_x = exitGridCoords.m_x - entrance.m_x;
					entrance.m_z = exitGridCoords.m_z - entrance.m_z;
					if (CanFit(entrance.m_x, entrance.m_z, template))
					{
						GameObject blockObject = InstantiateBlock(template, entrance);
						WorldGridBlock newBlock = blockObject.GetComponent<WorldGridBlock>();
						BlockJoin join = new BlockJoin(newBlock, newExitIndex, currentBlock, exitIndex);
						m_worldGrid.m_blockJoins.Add(join);
						return newBlock;
					}

					exitIndices.RemoveAt(exitIndicesIdx);
				}
			}

			blockTemplatesCopy.RemoveAt(index);
        }
        return null;
    }

    /// <summary>
    /// Fixed variant: one template with one chosen entrance, placed only if it fits, with no
    /// fallback to other templates or entrances.
    /// </summary>
    WorldGridBlock CreateBlockOnExit(WorldGridBlock desiredBlockPrefab, int desiredEntranceIndex, WorldGridBlock parentBlock, int parentExitIndex)
    {
        Coords exitGridCoords = parentBlock.GetWorldExitGridCoords(parentExitIndex);
        Coords.Direction exitGridDirection = parentBlock.GetExitDirection(parentExitIndex);
        exitGridCoords.Move(exitGridDirection);

        Coords entrance = desiredBlockPrefab.GetLocalExitGridCoords(desiredEntranceIndex);
        entrance.m_x = exitGridCoords.m_x - entrance.m_x;
        entrance.m_z = exitGridCoords.m_z - entrance.m_z;
        if (CanFit(entrance.m_x, entrance.m_z, desiredBlockPrefab))
        {
            GameObject blockObject = InstantiateBlock(desiredBlockPrefab, entrance);
            WorldGridBlock newBlock = blockObject.GetComponent<WorldGridBlock>();
            BlockJoin join = new BlockJoin(newBlock, desiredEntranceIndex, parentBlock, parentExitIndex);
            m_worldGrid.m_blockJoins.Add(join);
            return newBlock;
        }
        return null;
    }
}
