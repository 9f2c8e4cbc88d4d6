/*
 * Pools one screen-space blood effect per configured screen position and places each through the
 * HUD camera once that camera exists. OnHurt shows a random free effect for m_effectTime seconds,
 * at most once per m_minTimeBetweenEffects. Update returns expired effects to the free list, and
 * OnKilled returns all of them. Both lists stay null until Start has finished building the pool,
 * which is why Update and OnHurt check for null first.
 */
using UnityEngine;
using System.Collections;

class ScreenBloodSplatter : MonoBehaviour
{
  /// <summary>
  /// x and y are fractions of screen width and height, and z is the distance in front of the HUD
  /// camera. For example, (0.5, 0.5, 10) is the screen centre, 10 units deep.
  /// </summary>
  public Vector3[] m_bloodSplatterPositions;
  public GameObject m_effectPrefab;

  public float m_effectTime = 6.0f;
  public float m_minTimeBetweenEffects = 1.0f;

  IEnumerator Start()
  {
    // Waits one frame per loop until the HUD camera exists, because positions are converted
    // through it.
    while( HUDCamera.Instance() == null )
      yield return 0;

    m_usedEffects = new System.Collections.Generic.List<BloodEffect>( m_bloodSplatterPositions.Length );
    m_freeEffects = new System.Collections.Generic.List<BloodEffect>( m_bloodSplatterPositions.Length );
    
    for( int i=0; i<m_bloodSplatterPositions.Length; i++ )
    {
      GameObject effectGO = Instantiate( m_effectPrefab ) as GameObject;
      GameObjectUtils.ForceMaterialsToLoad( effectGO.transform );

      effectGO.transform.parent = transform.parent;
      effectGO.transform.position = HUDCamera.Instance().GetCamera().ScreenToWorldPoint( new Vector3( m_bloodSplatterPositions[i].x * Screen.width, m_bloodSplatterPositions[i].y * Screen.height, m_bloodSplatterPositions[i].z ) );
      
      BloodEffect effect = new BloodEffect();
      effect.m_gameObject = effectGO;
      effect.m_effectEndTime = 0.0f;
      effect.m_emitters = effectGO.GetComponentsInChildren<ParticleEmitter>();

      m_freeEffects.Add( effect );

      SetEffectEnabled( effect, false );
    }
  }

  void Update()
  {
    if( m_usedEffects == null )
      return;

    // Iterates backwards so that RemoveAt does not shift entries that have not been visited yet.
    for( int i=m_usedEffects.Count-1; i>=0; i-- )
    {
      BloodEffect effect = m_usedEffects[ i ];

      // A time scale of zero also clears every active effect, not only the expired ones.
      if( Time.time > effect.m_effectEndTime || Time.timeScale == 0.0f )
      {
        SetEffectEnabled( effect, false );
        m_usedEffects.RemoveAt( i );
        m_freeEffects.Add( effect );
      }
    }
  }

  void OnHurt( OnHurtParams info )
  {
    if( m_freeEffects == null )
      return;

    // The initial last-splatter time of -1000 lets the first hit pass the gap check.
    if( Time.time - m_timeOfLastSplatter > m_minTimeBetweenEffects && m_freeEffects.Count > 0 )
    {
      int index = Random.Range( 0, m_freeEffects.Count );
      BloodEffect effect = m_freeEffects[ index ];
      
      m_freeEffects.RemoveAt( index );
      m_usedEffects.Add( effect );

      SetEffectEnabled( effect, true );
      effect.m_effectEndTime = Time.time + m_effectTime;

      m_timeOfLastSplatter = Time.time;
    }
  }

  void OnKilled( bool causedByPlayer )
  {
    for( int i=m_usedEffects.Count-1; i>=0; i-- )
    {
      BloodEffect effect = m_usedEffects[ i ];

      SetEffectEnabled( effect, false );

      m_usedEffects.RemoveAt( i );
      m_freeEffects.Add( effect );
    }
  }

  /// <summary>
  /// Toggles each particle emitter, skipping null entries, and then the whole object hierarchy.
  /// </summary>
  void SetEffectEnabled( BloodEffect effect, bool state )
  {
    foreach( ParticleEmitter em in effect.m_emitters )
    {
      if( em != null )
      {
        em.enabled = state;
      }
    }

    effect.m_gameObject.SetActiveRecursively( state );
  }

  class BloodEffect
  {
    public GameObject   m_gameObject;
    public ParticleEmitter[] m_emitters = new ParticleEmitter[1];
    public float        m_effectEndTime;
  }

  /// <summary>
  /// Time of the last shown effect, used to enforce the minimum gap between effects.
  /// </summary>
  private float m_timeOfLastSplatter = -1000.0f;

  private System.Collections.Generic.List<BloodEffect> m_usedEffects;
  private System.Collections.Generic.List<BloodEffect> m_freeEffects;
}
