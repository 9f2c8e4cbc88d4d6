/*
 * Empty component that only tags a game object by its type.
 */
using UnityEngine;

public class RoomDressingSetup : MonoBehaviour 
{
}
