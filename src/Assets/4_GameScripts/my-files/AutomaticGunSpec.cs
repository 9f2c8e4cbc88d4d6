/*
 * Holds inspector-editable numbers for one automatic gun: range, damage, clip, ammo and pickup
 * amounts, reload times, spread, bullet speed, knockback, fire timing, the skill-shot threshold
 * and its XP reward. It has no methods, only public fields with defaults.
 */
using UnityEngine;

class AutomaticGunSpec : MonoBehaviour 
{
	public	float		m_range							= 30.0f;
	public	float		m_damage						= 0.25f;
	public 	int			m_shotgunSprayBullets			= 0;
	public  bool		m_replayAudioOnEveryShot		= false;
	public  int			m_clipSize						= 30;
	public	int			m_bulletsUsedPerFire			= 1;
	public	float		m_bulletSprayRange				= 0.5f;
	public	float		m_skillShotThreshold			= 0.1f;
	public	float		m_bulletSpeed					= 20.0f;
	public  float		m_knockBackForce				= 5.0f;
	
	public	float[]		m_firePattern					= { 0.25f };
	
	public	int			m_bulletsFiredToForceAccurateShot = 3;
	
	public int			m_startAmmo						= 200;
	public int			m_ammoPickupValue				= 40;
	public float		m_reloadTime					= 3.0f;
	public float		m_manualReloadTime				= 1.0f;
	public float		m_headShotDamageFactor			= 5.0f;
	public int			m_xpForSkillShot				= 25;
}
