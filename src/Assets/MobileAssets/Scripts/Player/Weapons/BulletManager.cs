using System;
using System.Collections.Generic;
using UnityEngine;

internal class BulletManager : MonoBehaviour {
	public GameObject m_bulletPrefab;
	public bool m_isLocal = true;
	public float m_range = 20.0f;
	public float m_bulletSpeed = 20.0f;
	public int m_layerMask = -1;

	List<Bullet> m_freeBullets = new List<Bullet>(16);
	List<Bullet> m_usedBullets = new List<Bullet>(16);

	void Awake() {
		//Create initial set of temporary bullets
		while(m_freeBullets.Count < m_freeBullets.Capacity) {
			GameObject clone = (GameObject)Instantiate (m_bulletPrefab);

			m_freeBullets.Add(clone.GetComponent<Bullet>());
			clone.transform.parent = transform;
			clone.SetActive(false);
		}
	}

	static int g_instanceNumber = 0;
	void Start() {
		g_instanceNumber++;
	}

	public void Shoot(Vector3 effectStartPosition, Vector3 playerPosition, Vector3 target, BulletHitCallback callback) {
		if (m_freeBullets.Count > 0) { /* there's a bullet we can use */
			Bullet b = m_freeBullets[0];
			b.gameObject.SetActive(true);
			b.Shoot(effectStartPosition, playerPosition, target, m_range, m_bulletSpeed, m_layerMask, callback);
			m_usedBullets.Add(b);
			m_freeBullets.RemoveAt(0);
		} else { //Could add more bullets here, but for the purposes of the demo this silently fails...
		}
	}

	void Update() {
		for(int i = m_usedBullets.Count - 1 ; i >= 0 ; i--) {
			if(!m_usedBullets[i].gameObject.active) {
				m_freeBullets.Add(m_usedBullets[i]);
				m_usedBullets.RemoveAt(i);
			}
		}
	}
}
