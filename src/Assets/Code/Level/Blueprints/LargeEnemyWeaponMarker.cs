/*
 * Marker component known only by its type; its gizmo hook draws nothing.
 */
using UnityEngine;

class LargeEnemyWeaponMarker : MonoBehaviour 
{
  void OnDrawGizmos()
  {
  }
}
