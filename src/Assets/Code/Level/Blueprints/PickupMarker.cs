/*
 * Marker component with a settable float property; its gizmo hook draws nothing.
 */
using UnityEngine;

class PickupMarker: MonoBehaviour
{
  public float m_closestPickupDistanceSq { get; set; }

  void OnDrawGizmos()
  {
  }
}
