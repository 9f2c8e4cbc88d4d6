/*
 * Tracks whether one equipment item is locked, unlocked or owned, and whether it has been used
 * yet. Items costing zero or less start owned and used, and reset returns to that starting state.
 * Buying a gun also equips it as primary or secondary, and the state and used flag are saved under
 * keys built from the object's name.
 */
using UnityEngine;
using System.Runtime.Serialization;

//  An unlockable weapon, bought via the research tree

public class UnlockableEquipment : MonoBehaviour {
	
	/// <summary>
	/// Saves store the state as its int value (LOCKED 0, UNLOCKED 1, OWNWED 2), so the member order
	/// must stay fixed for existing profiles.
	/// </summary>
	private enum eState
	{
		LOCKED,
		UNLOCKED,
		OWNWED
	};
	private eState m_state = eState.LOCKED;
	private eState m_defaultState = eState.LOCKED;
	
	private bool m_used = false;
	
	public int m_cost = 0;
	public string m_niceName = string.Empty;

	void Awake()
	{
		if( m_cost <= 0 )
		{
			m_state = eState.OWNWED;
			m_used = true;
		}
		m_defaultState = m_state;
	}
		
	//	Unlocked	
	public void OnEquipmentUnlocked()
	{
		m_state = eState.UNLOCKED;
	}

	//	Purchased
	public void OnEquipmentPurchased()
	{
		m_state = eState.OWNWED;
		
		GunStats gunStats = GetComponent< GunStats >();
		if( gunStats != null )
		{
			if( gunStats.m_primaryWeapon )
			{
				GameData.GetInventory().SetPrimaryGun( name );
			}
			else
			{
				GameData.GetInventory().SetSecondaryGun( name );
			}
		}
	}

	// Statii
	public bool IsUnlocked()
	{
		return m_state == eState.UNLOCKED;
	}		
	public bool IsOwned()
	{
		return m_state == eState.OWNWED;
	}
	public bool IsLocked()
	{
		return m_state == eState.LOCKED;
	}
	public bool IsNew()
	{
		return !m_used;
	}
	public void SetUsed()
	{
		m_used = true;
	}
	
	//	Save
	public void OnLoadProfile( System.Runtime.Serialization.SerializationInfo info )
	{	
		int state = (int)info.GetValue( name + "State", typeof(int) );
		m_state = (eState)state;
		m_used = (bool)info.GetValue( name + "Used", typeof(bool) );
		
	}	
	public void OnSaveProfile( System.Runtime.Serialization.SerializationInfo info )
	{	
		int state = (int)m_state;
		info.AddValue( name + "State", state );
		info.AddValue( name + "Used", m_used );
	}	
	public void OnResetProfile()
	{
		m_state = m_defaultState;
		m_used = (m_cost <= 0);
	}
}
