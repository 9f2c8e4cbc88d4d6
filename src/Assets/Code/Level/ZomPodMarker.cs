/*
 * Flattens the marker to y = 0 on Awake and draws a sphere gizmo scaled by its world scale. Sort
 * orders markers by m_sortScore, highest first.
 */
using UnityEngine;

public class ZomPodMarker : MonoBehaviour 
{
  public float m_sortScore = 0.0f;

  void Awake()
  {
    Vector3 pos = transform.position;
    pos.y = 0.0f;
    transform.position = pos;
  }

  public static int Sort( ZomPodMarker a, ZomPodMarker b )
  {
    if( a.m_sortScore > b.m_sortScore )
      return -1;
    if( a.m_sortScore < b.m_sortScore )
      return 1;
    return 0;
  }

  void OnDrawGizmos()
  {
    Gizmos.DrawSphere( transform.position, transform.lossyScale.magnitude * 2.79f );
  }
}
