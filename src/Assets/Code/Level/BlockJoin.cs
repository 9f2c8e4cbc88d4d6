/*
 * Links one exit of a WorldGridBlock to one exit of another. The constructor registers the join
 * with both blocks, and DeleteLinks unregisters it from both and drops the references. The query
 * methods combine both exits' door requirements, or read geometry mostly from block A's exit, so
 * they need both blocks still set.
 */
using UnityEngine;

public class BlockJoin
{
  public BlockJoin( WorldGridBlock blockA, int exitIndexA, WorldGridBlock blockB, int exitIndexB )
  {
    m_blockA    = blockA;
    m_blockB    = blockB;
    m_exitIndexA = exitIndexA;
    m_exitIndexB = exitIndexB;

    m_blockA.SetExitJoin( m_exitIndexA, this );
    m_blockB.SetExitJoin( m_exitIndexB, this );
  }

  public void DeleteLinks()
  {
    if( m_blockA != null )
    {
      m_blockA.RemoveExitJoin( m_exitIndexA );
    }

    if( m_blockB != null )
    {
      m_blockB.RemoveExitJoin( m_exitIndexB );
    }

    m_blockA = null;
    m_blockB = null;
  }

  public bool ForceDoor()
  {
    eDoorRequirements doorReqA = m_blockA.GetExitDoorRequirements( m_exitIndexA );
    eDoorRequirements doorReqB = m_blockB.GetExitDoorRequirements( m_exitIndexB );

    // A FORCE requirement on either side means the join gets a door.
    return (doorReqA == eDoorRequirements.FORCE) || (doorReqB == eDoorRequirements.FORCE);
  }

  public bool ForceNoDoor()
  {
    eDoorRequirements a = m_blockA.GetExitDoorRequirements( m_exitIndexA );
    eDoorRequirements b = m_blockB.GetExitDoorRequirements( m_exitIndexB );

    // No door only when neither side forces one and at least one side is NO_DOOR. For example,
    // FORCE with NO_DOOR makes ForceDoor true and this false.
    return ( a != eDoorRequirements.FORCE && b != eDoorRequirements.FORCE ) &&
           ( a == eDoorRequirements.NO_DOOR || b == eDoorRequirements.NO_DOOR );
  }

  public bool IsConntectedTo( WorldGridBlock block )
  {
    return m_blockA == block || m_blockB == block;
  }

  public Vector3 GetCentrePosition()
  {
    // Midpoint between the two exits' world positions.
    return ( m_blockA.GetWorldSpaceExitPosition( m_exitIndexA ) + m_blockB.GetWorldSpaceExitPosition( m_exitIndexB ) ) * 0.5f;
  }

  public Vector3 GetDirection()
  {
    return m_blockA.GetExitDirectionVector( m_exitIndexA );
  }

  public float GetMetreWidth()
  {
    // Twice the exit width that block A reports for its exit.
    return m_blockA.GetExitWidth( m_exitIndexA ) * 2.0f;
  }

  public WorldGridBlock m_blockA;
  public WorldGridBlock m_blockB;

  public int m_exitIndexA = -1;
  public int m_exitIndexB = -1;
}
