/*
 * Keeps a weapon's ammo as a loaded clip plus a spare pool. Firing drains the clip and, when the
 * clip empties with spare left, starts a timed reload. Reload only sets a flag and a countdown;
 * Update moves rounds from spare to clip once the countdown passes zero, and OnDisable drops any
 * pending reload.
 */
using UnityEngine;

class GunAmmo : MonoBehaviour 
{
	
	public int				m_clipSize						= 0;
	public int				m_startAmmo						= 0;
	public int				m_ammoPickupValue				= 0;
	public int				m_bulletsUsedPerFire			= 0;
	
	
	private bool			m_reloading						= false;
	private float			m_reloadTime					= 0.0f;
	
	public float			m_autoReloadTime				= 1.0f;
	public float			m_manualReloadTime				= 1.0f;
	
	private SecureInt		m_ammo							= (SecureInt)0;
	private SecureInt		m_spareAmmoRemaining			= (SecureInt)0;
	
	/// <summary>
	/// Restarts the reload that OnDisable cancelled, if the clip is still empty and spare ammo
	/// remains.
	/// </summary>
	void OnEnable()
	{
		if ( m_ammo == 0 && (int)m_spareAmmoRemaining > 0 )
		{
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
	}
	
	void OnDisable()
	{
		m_reloading = false;
	}
	
	public void ApplySpec()
	{
		m_ammo					= (SecureInt)m_clipSize;
		// The clip is filled from the starting total and the rest goes to spare; e.g. start 90
		// with clip 30 leaves 60 spare.
		m_spareAmmoRemaining	= (SecureInt)(m_startAmmo - m_clipSize);
	}
	
	public int GetAmmo()
	{ 
		return (int)m_ammo;		
	}
	public int GetSpareAmmoRemaining()
	{
		return (int)m_spareAmmoRemaining;
	}
	public int GetStartAmmo()
	{
		return m_startAmmo;	
	}
	public bool IsReloading()
	{
		return m_reloading;
	}
	public bool IsOutOfAmmo()
	{
		return ((m_ammo == 0) && (m_spareAmmoRemaining == 0));
	}
	
	public void RemoveAllAmmo()
	{
		m_spareAmmoRemaining=(SecureInt)0;
		m_ammo=(SecureInt)0;
	}
	
	public void ManualReload()
	{
		if ( (int)m_spareAmmoRemaining > 0 && ( (int)m_ammo < m_clipSize ) )
		{
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
	}
	private void AutoReload()
	{
		AudioManager.Instance().PlayAutoReload( m_autoReloadTime );
		Reload( m_autoReloadTime );
	}
	private void Reload( float time )
	{
		m_reloading = true;
		m_reloadTime = time;
	}
	
	public void OnPickupAmmo( int numPickedUp, bool isArmed )
	{
		// The reload starts before the rounds are added, which works because Update only moves
		// them after the timer ends.
		if ( m_ammo == 0 && m_spareAmmoRemaining == 0 && isArmed )
		{
			AudioManager.Instance().PlayManualReload( m_manualReloadTime );
			Reload( m_manualReloadTime );
		}
		
		m_spareAmmoRemaining += numPickedUp * m_ammoPickupValue;
	}
	
	public void AddAmmoIntoClip(int ammo)
	{
		m_ammo += ammo;		
		m_reloading = false;		// don't reload once we have some ammo.
	}
	
	public void RefillAmmo()
	{
		m_ammo						= (SecureInt)m_clipSize;
		// Spare is raised to the starting spare but never lowered.
		m_spareAmmoRemaining		= (SecureInt)Mathf.Max((int)m_spareAmmoRemaining, (int)(m_startAmmo - m_clipSize) );
	}
	
	public void FireShot()
	{
		// At least one round is used per shot, and the clip is clamped at zero.
		m_ammo -= Mathf.Max(1, m_bulletsUsedPerFire);
		m_ammo =(SecureInt) Mathf.Max((int)m_ammo, 0);
		
		if ( m_ammo == 0 && (int)m_spareAmmoRemaining > 0 )
		{
			AutoReload();
		}
	}
	
	
	void Update()
	{
		if ( m_reloading )
		{
			m_reloadTime -= Time.deltaTime;
			if ( m_reloadTime < 0.0f )
			{
				m_reloading = false;
				// E.g. clip 30 with 5 loaded and 10 spare moves 10, leaving 15 loaded and 0 spare.
				int amount = Mathf.Min( (int)m_spareAmmoRemaining, m_clipSize - (int)m_ammo );
				m_ammo				+= amount;
				m_spareAmmoRemaining-= amount;				
			}			
		}
	}
}
