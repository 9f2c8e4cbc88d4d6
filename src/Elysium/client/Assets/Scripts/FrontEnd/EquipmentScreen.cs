/*
 * Declares an empty Unity component whose class body holds no members.
 */
using UnityEngine;

internal class EquipmentScreen : MonoBehaviour
{
}
