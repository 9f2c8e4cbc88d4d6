/*
 * Holds two public flags: whether spawning is allowed, and in small rooms.
 */
using UnityEngine;

public class EnemySpec : MonoBehaviour
{
    public bool m_allowSpawning = true;
    public bool m_allowInSmallRooms = true;
}
