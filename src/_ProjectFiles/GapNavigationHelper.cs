/*
 * Declares an empty component with no fields or behaviour.
 */
using UnityEngine;

class GapNavigationHelper : MonoBehaviour {
}
