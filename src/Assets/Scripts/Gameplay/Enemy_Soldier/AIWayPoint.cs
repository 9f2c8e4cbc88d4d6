// A node of the soldier enemies' patrol graph; AIController links the way points that can see each other.
using UnityEngine;
using System.Collections.Generic;

public class AIWayPoint : MonoBehaviour
{
	[System.NonSerialized]
	public List<AIWayPoint> m_links = new List<AIWayPoint>(8);
}
