/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;

internal class DroidBase : MonoBehaviour {

}
