/*
 * Empty component with no fields or behaviour; adding it does nothing.
 */
using UnityEngine;

class TouchScreenPlayerInput : MonoBehaviour
{
}
