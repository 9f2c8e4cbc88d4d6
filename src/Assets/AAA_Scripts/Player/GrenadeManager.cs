/*
 * Keeps a pool of sixteen grenades, created inactive in Start under a pool object parented to the
 * WorldGrid instance. DoShoot activates and fires the first free one and moves it to the used
 * list. Update moves used grenades back to the free list once they are inactive again.
 */
using UnityEngine;
using System.Collections.Generic;

internal class GrenadeManager : MonoBehaviour
{
	public GameObject m_grenadePrefab;
    public bool m_isLocal = true;

    private List<Grenade> m_freeGrenades = new List<Grenade>(16);
    private List<Grenade> m_usedGrenades = new List<Grenade>(16);

    void Start()
    {
        GameObject grenadePool = new GameObject(transform.parent.name + "GrenadePool");
        grenadePool.transform.parent = WorldGrid.Instance().transform;

        // Fills to the list's initial capacity of 16. Start needs this object to have a parent,
        // whose name prefixes the pool's.
        while (m_freeGrenades.Count < m_freeGrenades.Capacity )
        {
	        GameObject grenade = (GameObject) Object.Instantiate(m_grenadePrefab);
	        m_freeGrenades.Add(grenade.GetComponent<Grenade>());
	        grenade.transform.parent = grenadePool.transform;
	        grenade.active = false;
        }
    }

    public void Shoot(Vector3 playerPosition, Vector3 targetPosition, float targetHeight, float hitT)
    {
        DoShoot(playerPosition, targetPosition, targetHeight, hitT);
    }

    public void DoShoot(Vector3 playerPosition, Vector3 targetPosition, float targetHeight, float hitT)
    {
        // With every grenade in flight, the shot is dropped.
        if (m_freeGrenades.Count > 0)
        {
            Grenade grenade = m_freeGrenades[0];
            grenade.gameObject.active = true;
            grenade.Shoot(playerPosition, targetPosition, targetHeight, hitT);
            m_usedGrenades.Add(grenade);
            m_freeGrenades.RemoveAt(0);
        }
    }
    void Update()
    {
        // Walks backwards so RemoveAt does not skip the next entry.
        for (int i = m_usedGrenades.Count - 1; i >= 0; --i )
        {
            if (!m_usedGrenades[i].gameObject.active)
            {
                m_freeGrenades.Add(m_usedGrenades[i]);
                m_usedGrenades.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Can lag by a frame, since a grenade stays counted until Update sees it inactive.
    /// </summary>
    public int GetNumActiveGrenades()
    {
        return m_usedGrenades.Count;
    }
}
