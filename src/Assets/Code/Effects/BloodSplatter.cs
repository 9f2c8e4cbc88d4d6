/*
 * Keeps three hidden blood particle objects, small, medium and large, loaded from Resources and
 * parented beside this object. When this object is hurt, the damage chooses a size, and that
 * effect is shown above the victim and turned to face away from the attacker.
 */
using UnityEngine;

class BloodSplatter : MonoBehaviour
{
  private GameObject[] m_splatterEffects;

  void Start()
  {
    m_splatterEffects = new GameObject[3];

    m_splatterEffects[ 0 ] = CreateEffect( "BloodSplatSmall" );
    m_splatterEffects[ 1 ] = CreateEffect( "BloodSplatMedium" );
    m_splatterEffects[ 2 ] = CreateEffect( "BloodSplatLarge" );
  }

  GameObject CreateEffect( string name )
  {
    GameObject effectPrefab = Resources.Load( "Particles/" + name, typeof( GameObject ) ) as GameObject;
    GameObject effectGO = Instantiate( effectPrefab ) as GameObject;
    effectGO.transform.parent = transform.parent;
    effectGO.gameObject.SetActiveRecursively( false );

    return effectGO;
  }

  void OnHurt( OnHurtParams info )
  {
    // Damage above 0.4 gives the large effect, above 0.3 up to 0.4 the medium one, and anything
    // else the small one. For example, 0.35 picks index 1.
    if( info.m_damage > 0.4f )
      CreateSplatter( 2, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
    else if( info.m_damage > 0.3f )
      CreateSplatter( 1, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
    else
      CreateSplatter( 0, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
  }

  void CreateSplatter( int level, Vector3 attackerPosition, Quaternion attackerRotation )
  {
    // The null check covers hits that arrive before Start has run. An effect that is already
    // active is not restarted, so a second hit of the same size while it plays shows nothing new.
    if( m_splatterEffects != null && !m_splatterEffects[ level ].active )
    {
      m_splatterEffects[ level ].SetActiveRecursively( true );
      m_splatterEffects[ level ].transform.position = transform.position + Vector3.up * 1.5f;
      
      // If the attacker stands almost on the victim (squared distance 0.1 or less, about 0.32
      // units), the direction between them is too short to aim with, so the attacker's own
      // rotation is used.
      if( ( transform.position - attackerPosition ).sqrMagnitude > 0.1f )
      {
        m_splatterEffects[ level ].transform.rotation = Quaternion.LookRotation( transform.position - attackerPosition );
      }
      else
        m_splatterEffects[ level ].transform.rotation = attackerRotation;
    }
  }
}
