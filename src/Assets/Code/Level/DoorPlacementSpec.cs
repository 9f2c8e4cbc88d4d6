/*
 * Component holding one integer grid span, which defaults to one.
 */
using UnityEngine;

public class DoorPlacementSpec : MonoBehaviour
{
	public int m_gridSpan = 1;
}
