/*
 * Holds a tower's prefabs and its build time in minutes as inspector data.
 */
using UnityEngine;

public class TowerEquipment : MonoBehaviour
{
    public GameObject m_purchasePrefab;
    public GameObject m_towerDataPrefab;
    public float m_minutesToBuild = 5f;
}
