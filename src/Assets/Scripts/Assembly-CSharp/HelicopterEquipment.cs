/*
 * Unity component holding one prefab reference, which is serialized and assignable in the
 * Inspector.
 */
using UnityEngine;

public class HelicopterEquipment : MonoBehaviour
{
    public GameObject m_helicopterDataPrefab;
}
