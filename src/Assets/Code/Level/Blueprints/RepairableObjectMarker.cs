/*
 * Marker component with a settable float score; its gizmo hook draws nothing.
 */
using UnityEngine;

class RepairableObjectMarker: MonoBehaviour
{
  public float m_creationScore { get; set; }

  void OnDrawGizmos()
  {
  }
}
