/*
 * Drives a tower's gun turret on each time-lapse tick. While the tower is undamaged, it keeps its
 * target node or picks, among nodes within m_angleRange of the tower on its target links, the one
 * with the greatest T. Each shot spends one round and starts a random recoil delay. Once ammo
 * reaches zero while a target is held, it asks TowerLocationDataController to remove the tower.
 * m_stateTimer mirrors the ammo as a fraction of the clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlobeGunTurretTowerData : MonoBehaviour 
{
	GlobeTowerData m_tower;
	GlobeTowerHealthData m_health;

	public float m_damage = 0.15f;
	public float m_recoilTime = 0.1f;
	public int m_ammoClipSize = 10;
	public float m_angleRange = 3.0f;

	InfectionNodeData m_targetNode;
	bool m_isAttacking;
	float m_stateTimer;	
	float m_recoilTimer;
	int m_ammo;
	/// <summary>
	/// Reciprocal of the clip size: a clip of 10 holding 7 rounds gives 0.7.
	/// </summary>
	float m_invAmmoClipSize = 1.0f;

	/// <summary>
	/// Static, so every turret shares this scratch list; it is cleared before each search.
	/// </summary>
	static List<InfectionNodeData> g_nodesToAttack = new List<InfectionNodeData>(32);

	void Awake()
	{
		m_tower = gameObject.GetComponent<GlobeTowerData>();
		m_health = gameObject.GetComponent<GlobeTowerHealthData>();
		m_invAmmoClipSize = 1.0f / m_ammoClipSize;
		m_ammo = m_ammoClipSize;
		// Starts as a full clip.
		m_stateTimer = 1.0f;
		m_recoilTimer = 0.0f;
	}

	void OnSaveToProfile( SaveProfileUtil profile )
	{
		profile.SerialiseValue( "m_ammo",					ref m_ammo );		
	}

	void OnLoadFromProfile( LoadProfileUtil profile )
	{
		profile.SerialiseValue( "m_ammo",					ref m_ammo );		
	}

	public InfectionNodeData GetAttackNode()
	{
		return m_targetNode;
	}
	public void SetAmmo( int ammo )
	{
		m_ammo = ammo;
		// Keeps the ammo fraction in step with the new ammo count.
		m_stateTimer = m_ammo * m_invAmmoClipSize;
	}
	public bool IsAttacking()
	{
		return m_isAttacking;
	}
	public bool IsDamaged()
	{
		return m_health.IsDamaged();
	}
	public float GetAmmoStateScale()
	{
		return m_stateTimer;
	}

	void OnApplyTimeLapse( float dt )
	{
		if( IsDamaged() ) 
		{
			return;
		}

		// see if our node is too far away
		if( m_targetNode != null )
		{
			// The target is dropped when its object is inactive or its angle from the tower
			// exceeds the range in degrees.
			if( !m_targetNode.gameObject.active || 
			    Vector3.Angle( m_targetNode.GetCurrentPosition(), m_tower.transform.position ) > m_angleRange ) 
			{
				m_targetNode = null;
			}
		}

		// if we need a new node to attack
		if( m_targetNode == null ) 
		{
			// Find all nodes that are in range
			g_nodesToAttack.Clear();
			var linkArray = m_tower.GetTargetLinks();
			foreach( var link in linkArray )
			{
				link.GetInfectionNodesInRange( m_tower.transform.position, m_angleRange, ref g_nodesToAttack );
			}
			
			// Attack the furthest along node
			if( g_nodesToAttack.Count > 0 ) 
			{
				// Picks the node with the largest T; on a tie the earlier node is kept.
				m_targetNode = g_nodesToAttack[0];
				for( int i = 1; i < g_nodesToAttack.Count; i++ ) 
				{
					if( g_nodesToAttack[i].GetT() > m_targetNode.GetT() ) 
					{
						m_targetNode = g_nodesToAttack[i];
					}
				}
			}
		}

		m_recoilTimer -= dt;
		// A shot sets the timer to at least m_recoilTime, so this flag stays true for about 0.1
		// seconds after each shot; with a recoil time of 0.1 it stays true until the timer drops
		// below zero, which is also when the next shot is allowed.
		m_isAttacking = m_recoilTimer >= m_recoilTime - 0.1f;

		// Attack the node we have
		if( m_targetNode != null ) 
		{
			if( m_ammo > 0 ) 
			{
				// If we haven't just attacked then attack now
				if( m_recoilTimer < 0.0f ) 
				{
					m_targetNode.Damage( m_damage );
					// The next shot comes after between 1 and 1.2 times the recoil time.
					m_recoilTimer = Random.Range( m_recoilTime, m_recoilTime * 1.2f );

					m_ammo--;
					m_stateTimer = m_ammo * m_invAmmoClipSize;
				}
			}
			else 
			{
				// Only reached with a target held and no ammo left.
				TowerLocationDataController.Instance().RemoveTower( m_tower.GetLocationID() );
			}
		}
	}
}
