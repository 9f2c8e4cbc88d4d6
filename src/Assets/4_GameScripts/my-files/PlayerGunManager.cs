/*
 * Holds a primary and a secondary gun for the player and keeps only one of them active. It also
 * forwards ammo and reload queries to each gun's GunAmmo. SetPrimary and SetSecondary must run
 * before arming, the bulk ammo methods, HasAmmo and Update, because those use both references
 * directly. The getters instead fall back to 0 or false when a gun is unset. Arming swaps which
 * gun's GameObject is active and picks a matching animation set. Each frame, Update switches away
 * from an empty gun when the other one still has ammo.
 */
using UnityEngine;

class PlayerGunManager : MonoBehaviour
{
	private PlayerGunBase		m_primaryWeapon;
	private PlayerGunBase		m_secondaryWeapon;
	private GunAmmo				m_primaryAmmo;
	private GunAmmo				m_secondaryAmmo;
	private PlayerAnimator		m_playerAnimator;
	
	private string				m_primaryName			= string.Empty;
	private string				m_secondaryName			= string.Empty;
	/// <summary>
	/// The primary starts armed. This flag decides which gun OnEnable hides, which Arm call does
	/// anything, and which way Update switches.
	/// </summary>
	private bool				m_primaryWeaponArmed	= true;

	void Start()
	{
		m_playerAnimator = gameObject.GetComponent<PlayerAnimator>();	
	}
	void OnEnable()
	{
		// Hides whichever gun is not armed, so only one gun shows after this object is enabled.
		if ( m_primaryWeaponArmed )
		{
			if (m_secondaryWeapon != null)
			{
				m_secondaryWeapon.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			if (m_primaryWeapon != null)
			{
				m_primaryWeapon.gameObject.SetActiveRecursively(false);			
			}								
		}
	}
	
	public void SetPrimary( GameObject gun, string gunName )
	{
		m_primaryWeapon		= gun.GetComponent<PlayerGunBase>();
		m_primaryAmmo		= gun.GetComponent<GunAmmo>();
		m_primaryName		= gunName;
	}
	public void SetSecondary( GameObject gun, string gunName )
	{
		m_secondaryWeapon	= gun.GetComponent<PlayerGunBase>();
		m_secondaryAmmo		= gun.GetComponent<GunAmmo>();
		// The secondary is hidden as soon as it is assigned, which matches the primary-armed
		// starting state.
		m_secondaryWeapon.gameObject.SetActiveRecursively(false);
		m_secondaryName		= gunName;
	}
	public string GetPrimaryName()
	{
		return m_primaryName;		
	}
	public string GetSecondaryName()
	{
		return m_secondaryName;
	}
	
	public void ArmPrimary()
	{
		// Acts only while the secondary is armed, so repeated calls change nothing and do not
		// reset the animation set.
		if ( m_primaryWeaponArmed==false )
		{
			m_primaryWeapon.gameObject.SetActiveRecursively(true);	
			m_secondaryWeapon.gameObject.SetActiveRecursively(false);
			m_primaryWeaponArmed = true;
			
			// The newly armed gun's m_isHandGun flag picks the one-handed or two-handed animation
			// set.
			if ( m_primaryWeapon.m_isHandGun )
			{
				m_playerAnimator.SetAnimationSet( PlayerAnimator.eSetType.HAND_GUN );
			}
			else
			{
				m_playerAnimator.SetAnimationSet( PlayerAnimator.eSetType.TWO_HANDED_GUN );
			}
		}
	}
	public void ArmSecondary()
	{
		// Mirrors ArmPrimary and acts only while the primary is armed.
		if ( m_primaryWeaponArmed )
		{
			m_primaryWeapon.gameObject.SetActiveRecursively(false);
			m_secondaryWeapon.gameObject.SetActiveRecursively(true);
			m_primaryWeaponArmed = false;

			
			if ( m_secondaryWeapon.m_isHandGun )
			{
				m_playerAnimator.SetAnimationSet( PlayerAnimator.eSetType.HAND_GUN );
			}
			else
			{
				m_playerAnimator.SetAnimationSet( PlayerAnimator.eSetType.TWO_HANDED_GUN );
			}
		}
	}
	public bool IsPrimaryArmed()
	{
		return m_primaryWeaponArmed;
	}
	public int GetPrimaryAmmo()
	{
		// This and the other single-gun getters return 0, or false, when the matching gun has not
		// been set.
		if(m_primaryAmmo!=null)
			return m_primaryAmmo.GetAmmo();
		return 0;
	}
	public int GetPrimarySpareAmmo()
	{
		if(m_primaryAmmo!=null)
			return m_primaryAmmo.GetSpareAmmoRemaining();
		
		return 0;
	}
	public int GetSecondaryAmmo()
	{
		if(m_secondaryAmmo!=null)
			return m_secondaryAmmo.GetAmmo();
		
		return 0;
	}
	public int GetSecondarySpareAmmo()
	{
		if(m_secondaryAmmo!=null)
			return m_secondaryAmmo.GetSpareAmmoRemaining();
		
		return 0;
	}
	public int GetSecondaryStartAmmo()
	{
		if(m_secondaryAmmo!=null)
			return m_secondaryAmmo.GetStartAmmo();
		return 0;
	}
	public int GetPrimaryStartAmmo()
	{
		if(m_primaryAmmo!=null)
			return m_primaryAmmo.GetStartAmmo();
		
		return 0;
	}
	public int GetSecondaryClipSize()
	{
		if (m_secondaryAmmo!=null)
			return m_secondaryAmmo.m_clipSize;
		
		return 0;
	}
	public int GetPrimaryClipSize()
	{
		if (m_primaryAmmo!=null)
			return m_primaryAmmo.m_clipSize;
		return 0;
	}
	public void PrimaryReload()
	{
		if (m_primaryAmmo!=null)
			m_primaryAmmo.ManualReload();
	}
	public bool IsPrimaryReloading()
	{
		if (m_primaryAmmo!=null)
			return m_primaryAmmo.IsReloading();
		
		return false;
	}
	public void SecondaryReload()
	{
		if (m_secondaryAmmo!=null)
			m_secondaryAmmo.ManualReload();
	}
	public bool IsSecondaryReloading()
	{
		if( m_secondaryAmmo!=null)
			return m_secondaryAmmo.IsReloading();
		
		return false;
	}
	public void RemoveAllAmmo()
	{
		m_primaryAmmo.RemoveAllAmmo();
		m_secondaryAmmo.RemoveAllAmmo();		
	}
	public void PickupAmmo()
	{
		// Both guns get the same first argument; the second argument is true only for the gun
		// currently armed.
		m_primaryAmmo.OnPickupAmmo( 1, IsPrimaryArmed() );
		m_secondaryAmmo.OnPickupAmmo( 1, !IsPrimaryArmed() );
	}
	public void AddAmmoIntoClip( int ammount )
	{
		m_primaryAmmo.AddAmmoIntoClip( ammount );
		m_secondaryAmmo.AddAmmoIntoClip( ammount );		
	}
	public void RefillAmmo( bool primary )
	{
		if (primary)
		{
			m_primaryAmmo.RefillAmmo();
		}
		else
		{
			m_secondaryAmmo.RefillAmmo();			
		}
	}
	public bool HasAmmo()
	{
		// Don't check armed status here, it might get set to a weapon we
		// have run out of ammo with.
		return	m_primaryAmmo.GetSpareAmmoRemaining() > 0 ||
				m_primaryAmmo.GetAmmo()				  > 0 ||
				m_secondaryAmmo.GetSpareAmmoRemaining() > 0 ||
				m_secondaryAmmo.GetAmmo()				  > 0;
	}
	void Update()
	{
		
		// change the gun we have selected if we are out of ammo;
		
		if ( m_primaryWeaponArmed )
		{
			// For example, if the primary is empty and the secondary is not, the secondary gets
			// armed. If both are empty, nothing changes and the empty gun stays armed.
			if ( m_primaryAmmo.IsOutOfAmmo() )
			{
				if ( !m_secondaryAmmo.IsOutOfAmmo() )
				{
					ArmSecondary();
				}				
			}			
		}
		else
		{
			if ( m_secondaryAmmo.IsOutOfAmmo() )
			{
				if ( m_primaryAmmo.IsOutOfAmmo() == false )
				{
					ArmPrimary();
				}				
			}			
		}
		
	}
	
	/// <summary>
	/// Read from the gun component itself, not from its GunAmmo.
	/// </summary>
	public float		GetPrimarySkillShotThreshold()
	{
		return m_primaryWeapon.m_skillShotThreshold;
	}
	
	public float		GetSecondarySkillShotThreshold()
	{
		return m_secondaryWeapon.m_skillShotThreshold;
	}
	
}
