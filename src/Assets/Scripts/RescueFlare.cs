// Marks a rescue flare in a level; CivilianController pairs each civilian with the closest one and puts its particles out once the civilian is found.
using UnityEngine;

public class RescueFlare : MonoBehaviour
{
}
