/*
 * Empty component on a Rigidbody object that PlayerInputManager can drag.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Draggable : MonoBehaviour 
{

}
