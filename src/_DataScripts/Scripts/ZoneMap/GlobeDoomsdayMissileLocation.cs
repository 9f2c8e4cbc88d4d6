/*
 * Draws a 25-unit sphere gizmo at this object's position when it is selected in the editor.
 */
using UnityEngine;

public class GlobeDoomsdayMissileLocation : MonoBehaviour
{
    void OnDrawGizmosSelected()
    {
        Gizmos.DrawSphere(transform.position, 25f);
    }
}
