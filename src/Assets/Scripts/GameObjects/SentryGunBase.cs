/*
 * On OnKilled, disables the child SentryGun so it stops updating, and hides the child sight cone's
 * hierarchy.
 */
using UnityEngine;

class SentryGunBase : MonoBehaviour
{
	SentryGun m_gun;
	SightCone m_sight;
	
	void Awake()
	{
		m_gun = gameObject.GetComponentInChildren<SentryGun>();
		m_sight = gameObject.GetComponentInChildren<SightCone>();
	}
	
	void OnKilled( bool killedByPlayer )
	{
		m_gun.enabled = false;
		m_sight.gameObject.SetActiveRecursively( false );
	}
}
