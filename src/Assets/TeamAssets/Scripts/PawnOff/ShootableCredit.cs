/*
 * Shootable credit target. It caches its Health and CanBeShotByPlayer, reports death through
 * Health, and lets callers scale the damage it takes from shots. OnKilled starts a "Death_SR"
 * crossfade on an Animation found on this object or a child, then deactivates the object.
 */
using UnityEngine;

internal class ShootableCredit : MonoBehaviour 
{
	public 			string m_roleString 		= "Music";
	public 			string m_creditString 		= "Hello";
	
	public			Transform m_cameraPosition;
	
	private Health 				   				m_health;
	private CanBeShotByPlayer					m_shotByPlayer;
	
	public 			ShootableCredit()
	{
	}
	
	// Use this for initialization
	private void 	Awake() 
	{
		m_health = gameObject.GetComponent<Health>();
		m_shotByPlayer = gameObject.GetComponent<CanBeShotByPlayer>();
	}
	
	private void 	OnKilled(bool killedByPlayer)
	{
		PlayDeathAnimation();
		gameObject.active = false;
	}

	private void 	PlayDeathAnimation()
	{
		Animation animation = gameObject.GetComponentInChildren<Animation>();
		animation.CrossFade("Death_SR");
	}
	
	public 			bool IsDead()
	{
		return m_health.IsDead();
	}
	
	public			void SetDamageScale(float scale)
	{
		m_shotByPlayer.m_damageScale = scale;
	}
}
