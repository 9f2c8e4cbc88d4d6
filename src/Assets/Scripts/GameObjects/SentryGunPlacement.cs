/*
 * Keeps the child gun and base hidden until OnDeployed, which shows them, turns both to the sight
 * cone's aimed rotation, then resets the cone's local rotation; copying must come before that
 * reset.
 */
using UnityEngine;

class SentryGunPlacement : MonoBehaviour
{
	SentryGun m_gun;
	SentryGunBase m_base;
	SightCone m_sight;
	
	void Start()
	{
		m_gun = gameObject.GetComponentInChildren<SentryGun>();
		m_gun.gameObject.active = false;
		m_base = gameObject.GetComponentInChildren<SentryGunBase>();
		m_base.gameObject.active = false;
		m_sight = gameObject.GetComponentInChildren<SightCone>();	
	}
	
	void OnDeployed()
	{
		m_gun.gameObject.active = true;
		m_base.gameObject.active = true;
		m_gun.transform.rotation = m_sight.transform.rotation;
		m_base.transform.rotation = m_sight.transform.rotation;
		m_sight.transform.localRotation = Quaternion.identity;
	}
}
