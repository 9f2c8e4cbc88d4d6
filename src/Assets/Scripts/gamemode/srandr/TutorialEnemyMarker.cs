/*
 * Holds three inspector flags that tag an enemy; it has no behaviour of its own.
 */
using UnityEngine;

public class TutorialEnemyMarker : MonoBehaviour
{
    public bool m_melleeKill = false;
    public bool m_killRoomEnemy = false;
    public bool m_grenadeEnemy = false;
}
