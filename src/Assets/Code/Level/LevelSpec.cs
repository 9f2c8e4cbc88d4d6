/*
 * Defines Coords, a mutable integer grid position on the x and z axes that can be moved by compass
 * direction, and LevelSpec, an inspector-editable set of level settings. LevelSpec covers grid
 * size, room, civilian and objective counts, money rewards, and lists of pickup and enemy specs.
 * It has helpers that append specs, a lookup of pickup counts by type, and an optional gizmo that
 * draws the grid cells.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Coords
{
  /// <summary>
  /// Compass directions numbered 0 to 3, going clockwise from north.
  /// </summary>
  public enum Direction
  {
    NORTH = 0,
    EAST,
    SOUTH,
    WEST
  }

  // Need these constructors to make list<Coords> initialisation workable in Inspector
  public Coords( Coords copy )
  {
    m_x = copy.m_x;
    m_z = copy.m_z;
  }
  
  public Coords( int x, int z )
  {
    m_x = x;
    m_z = z;
  }

  /// <summary>
  /// NORTH adds to z, SOUTH subtracts from z, EAST adds to x, and any other value subtracts from x.
  /// For example, (2,3) moved EAST by 2 becomes (4,3).
  /// </summary>
  public void Move( Direction dir, int spaces )
  {
    if( dir == Direction.NORTH )
      m_z += spaces;
    else if( dir == Direction.SOUTH )
      m_z -= spaces;
    else if( dir == Direction.EAST )
      m_x += spaces;
    else 
      m_x -= spaces;
  }

  public void Move( Direction dir )
  {
    Move( dir, 1 );
  }

  /// <summary>
  /// Subtracts the other coordinates in place, axis by axis.
  /// </summary>
  public void Sub( Coords right )
  {
    m_x -= right.m_x;
    m_z -= right.m_z;
  }

  /// <summary>
  /// Compares by value, but it overloads rather than overrides object.Equals, so collection lookups
  /// such as List.Contains still compare references.
  /// </summary>
  public bool Equals( Coords other )
  {
    return ( m_x == other.m_x ) && ( m_z == other.m_z );
  }

  public int m_x;
  public int m_z;
}

public class LevelSpec : MonoBehaviour 
{
  public string m_localeName = "DevTestLevel";
  public eLocaleOld m_locale = eLocaleOld.NUM_LOCALS;

  public eMode m_ModeType;
  public float m_progressionLevel;
  public float m_difficultyScale = 0.5f;
  public int m_moneyPerCivilian = 3000;
  public int m_moneyPerRepairedObject = 3000;
  public int m_moneyPerIntelCollected = 500;
  public int m_moneyForNeutralization = 200;
  public int m_moneyForCompleteSuccess = 5000;

  public int m_gridRows    = 16;
  public int m_gridColumns = 16;

  /// <summary>
  /// World size of one grid cell along x and z; the gizmo uses it to lay out the grid.
  /// </summary>
  public const float BLOCK_SIZE = 2.0f;

  public int m_numRooms = 5;
  public int m_numSpawnBlocks = 2;

  public int m_numCivilians = 2;
  public int m_numEscortees = 0;

  public List<GameObject> m_specificCivilians = new List<GameObject>(8);

  public int m_numObjectsToRepair = 2;
  public float m_objectiveDistance = 10.0f;
  public int m_oddsOfSpawningExplosiveObject = 4;

  public int m_numIntelDroppers = 0;

  /// <summary>
  /// INVALID is the default type of a new pickup spec.
  /// </summary>
  public enum ePickupType
  {
    CALBEMEX = 0,
    CREDITS,
    RESEARCH_POINTS,
    PICKUPS,
    WAR_POINTS,
    AMMO,
    INVALID
  };

  [System.Serializable]
  public class PickupCreationSpec
  {
    public ePickupType  m_pickupType = ePickupType.INVALID;
    public GameObject   m_pickupPrefab;
    public float        m_minDistanceToOtherPickup = 30.0f;
    public int          m_numToCreate;
  }

  public List<PickupCreationSpec> m_pickups = new List<PickupCreationSpec>(8);

  public float m_enemyCoverage = 1.0f;
  public float m_timeBetweenRespawns = 1.0f;
  public int m_maxNumRespawns = 1000;
  public int m_numPodsToSpawn = 20;
  public float m_podSpread = 1.0f;

  [System.Serializable]
  public class EnemyCreationSpec
  {
    public EnemySpec    m_enemySpec;
    public float        m_maxCoverage = 0.1f;
  }

  public List<EnemyCreationSpec> m_enemies = new List<EnemyCreationSpec>(8);
  public List<EnemyCreationSpec> m_spawnEnemies = new List<EnemyCreationSpec>(8);
  public List<EnemyCreationSpec> m_LargeEnemyWeapons = new List<EnemyCreationSpec>(8);

  public bool m_buildAroundSpawnBlock = true;

  public bool   m_debugRender = false;

  /// <summary>
  /// Returns the count from the first spec whose type matches; later specs of the same type are
  /// ignored. Returns 0 when no spec matches.
  /// </summary>
  public int GetNumPickups( ePickupType type )
  {
    foreach( PickupCreationSpec i in m_pickups )
    {
      if( i.m_pickupType == type )
      {
        return i.m_numToCreate;
      }
    }
    return 0;
  }

  public int GetNumEnemies()
  {
    Debug.LogWarning("REMOVE");
    return 0;
  }

  public int GetTotalMoneyValue()
  {
    Debug.LogError( "Legacy" );
    return 0;
  }

  /// <summary>
  /// Appends an enemy spec with the given maximum coverage to the regular enemy list.
  /// </summary>
  public void AddEnemyType( EnemySpec enemy, float maxCoverage )
  {
    EnemyCreationSpec spec = new EnemyCreationSpec();
    spec.m_enemySpec = enemy;
    spec.m_maxCoverage = maxCoverage;

    m_enemies.Add( spec );
  }

  /// <summary>
  /// Spawn-list enemies always get a maximum coverage of 1.0.
  /// </summary>
  public void AddSpawnEnemyType( EnemySpec enemy )
  {
    EnemyCreationSpec spec = new EnemyCreationSpec();
    spec.m_enemySpec = enemy;
    spec.m_maxCoverage = 1.0f;

    m_spawnEnemies.Add( spec );
  }

  /// <summary>
  /// Appends a new pickup spec; an existing spec of the same type is kept, and GetNumPickups still
  /// reads the earlier one.
  /// </summary>
  public void AddPickup( ePickupType type, GameObject pickupPrefab, float minDistanceToOtherPickup, int numToCreate )
  {
    PickupCreationSpec pickupSpec = new PickupCreationSpec();
    pickupSpec.m_pickupType = type;
    pickupSpec.m_pickupPrefab = pickupPrefab;
    pickupSpec.m_minDistanceToOtherPickup = minDistanceToOtherPickup;
    pickupSpec.m_numToCreate = numToCreate;

    m_pickups.Add( pickupSpec );
  }

  void OnDrawGizmos()
  {
    if( m_debugRender == false )
      return;

    Vector3 size = new Vector3( BLOCK_SIZE, 0, BLOCK_SIZE );

    // Draws columns along x and rows along z, starting at this object's position. With BLOCK_SIZE
    // 2, cell (0,0) is centred at offset (1,0,1).
    for( int x=0; x<m_gridColumns; x++ )
    {
      for( int z=0; z<m_gridRows; z++ )
      {
        Vector3 pos = transform.position;
        pos.x += ( x + 0.5f ) * BLOCK_SIZE;
        pos.z += ( z + 0.5f ) * BLOCK_SIZE;

        Gizmos.DrawWireCube( pos, size );
      }
    }
  }
}
