using UnityEngine;
using System.Collections.Generic;

class LocalSoldierController : MonoBehaviour {

	class ManagedSoldier {
		public LocalPlayer soldier;
		public PlayerState playerState;
		public Health health;
		public LocalGrenadeLauncher grenadeLauncher;

		public float timeToTargetSameEnemy = 0.0f;
		public bool shownRevive = false;

		public ManagedSoldier(LocalPlayer player)
		{
			soldier = player;
			playerState = player.GetComponent<PlayerState>();
			health = player.GetComponent<Health>();
			grenadeLauncher = player.GetComponentInChildren<LocalGrenadeLauncher>();
		}

		public bool IsActive()
		{
			return soldier.gameObject.active;
		}


		public bool IsDead()
		{
			return health.IsDead();
		}
	}

	public bool m_cancelAllShootingTargets = false;
	public bool m_addShootingTargets = false;
	public Vector3 m_desiredShootingTarget = Vector3.zero;

	private List<ManagedSoldier> m_soldiers = new List<ManagedSoldier>(4);
	private PlayerControls m_controls;
	private SelectedTargetRotaryList m_targetList;
	private Vector3 m_lastSetMoveTarget = Vector3.zero;

	private Vector3[] m_minMoveOffsets = {new Vector3(0, 0, 0), new Vector3( 1.5f, 0, -1.5f), new Vector3(-1.5f, 0, -1.5f), new Vector3(-1.0f, 0, -2.0f)};
	private Vector3[] m_maxMoveOffsets = {new Vector3(0, 0, 0), new Vector3( 2.5f, 0,  1.0f), new Vector3(-2.5f, 0,  1.0f), new Vector3( 1.0f, 0, -3.0f)};

	private static LocalSoldierController g_instance = null;
	public static LocalSoldierController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_controls = gameObject.GetComponent<PlayerControls>();
		m_targetList = gameObject.GetComponent<SelectedTargetRotaryList>();
		gameObject.AddComponent<NGUICannonFodderPlayerInput>();
	}

	public bool IsTargeting()
	{
		return m_targetList.GetNumTargets() > 0;
	}

	public bool IsASoldierActive()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (m_soldiers[i].IsActive())
			{
				return true;
			}
		}
		return false;
	}

	public bool IsASoldier(GameObject go)
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (m_soldiers[i].soldier.gameObject == go)
			{
				return true;
			}
		}
		return false;
	}

	public bool AreAllDeadAndNotRevivable()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (!m_soldiers[i].IsDead() || !m_soldiers[i].shownRevive)
			{
				return false;
			}
		}
		return true;
	}

	public bool IsSoldierDead(int i)
	{
		return m_soldiers[i].IsDead();
	}

	public int GetNumSoldiers()
	{
		return m_soldiers.Count;
	}

	public LocalPlayer GetSoldier(int i)
	{		
		return m_soldiers[i].soldier;
	}

	public Health GetSoldierHealth(int i)
	{
		return m_soldiers[i].health;
	}

	public float GetTotalSoldierHealth()
	{
		float health = 0.0f;
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			health += Mathf.Max(0.0f, m_soldiers[i].health.GetHealth());
		}
		return health;
	}

	public LocalGrenadeLauncher GetSoldierGrenades(int i)
	{
		return m_soldiers[i].grenadeLauncher;
	}

	public void AddSoldier(LocalPlayer soldier)
	{
		ManagedSoldier newSoldier = new ManagedSoldier(soldier);

		soldier.SetSoldierIndex(m_soldiers.Count);

		m_soldiers.Add(newSoldier);

		if (m_soldiers.Count == 1)
		{
			m_lastSetMoveTarget = soldier.transform.position;
			m_controls.m_moveTarget = m_lastSetMoveTarget;
		}
	}

	public void SetLeader(int i)
	{
		// Swap soldiers.
		ManagedSoldier tempSoldier = m_soldiers[0];
		m_soldiers[0] = m_soldiers[i];
		m_soldiers[i] = tempSoldier;

		m_soldiers[0].soldier.MakeLeader();

		for (int j = 0; j < m_soldiers.Count; ++j)
		{
			m_soldiers[j].soldier.SetSoldierIndex(j);
		}

		// Notify the camera.
		if (InGameCamera.Instance() != null && PlayerCamera.Instance() != null)
		{
			InGameCamera.Instance().InterpToNewTarget(PlayerCamera.Instance().gameObject, 1.0f);
		}
	}

	public int GetNumGrenades()
	{
		int numGrenades = 0;
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (!m_soldiers[i].IsDead() && m_soldiers[i].grenadeLauncher.GetAmmo() > 0)
			{
				numGrenades += m_soldiers[i].grenadeLauncher.GetAmmo();
			}
		}
		return numGrenades;
	}

	public LocalGrenadeLauncher GetAvailableLauncher()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (!m_soldiers[i].IsDead() && m_soldiers[i].grenadeLauncher.GetAmmo() > 0)
			{
				return m_soldiers[i].grenadeLauncher;
			}
		}
		return null;
	}


	public void PickupAmmo()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			PlayerGunManager playerGunManager = m_soldiers[i].soldier.GetComponent<PlayerGunManager>();
			playerGunManager.PickupAmmo();
		}
	}

	public void RefillAmmo(bool primary)
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			PlayerGunManager playerGunManager = m_soldiers[i].soldier.GetComponent<PlayerGunManager>();
			playerGunManager.RefillAmmo(primary);
		}
	}

	public void RefillGrenades()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			ManagedSoldier soldier = m_soldiers[i];
			if (!soldier.IsDead())
			{
				soldier.grenadeLauncher.SetAmmo(soldier.soldier.GetSoldierData().GetNumGrenades());
			}
		}
	}

	public void Reload()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			PlayerGunManager playerGunManager = m_soldiers[i].soldier.GetComponent<PlayerGunManager>();
			if (playerGunManager.IsPrimaryArmed())
			{
				playerGunManager.PrimaryReload();
			}
			else
			{
				playerGunManager.SecondaryReload();
			}
		}
	}

	public void ForceAllSoldierPositions(Vector3 target)
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			m_soldiers[i].playerState.m_targetMovePosition = target;
		}
	}

	public bool CanApplyHealthPack()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (!m_soldiers[i].health.IsDead() && m_soldiers[i].health.GetHealth() < 0.75f)
			{
				return true;
			}
		}
		return false;
	}

	public void ApplyHealthPack()
	{
		for (int i = 0; i < m_soldiers.Count; ++i)
		{			
			if (!m_soldiers[i].IsDead())
			{
				m_soldiers[i].health.AwardHealth(1.0f);
			}
		}
	}

	public float GetClosestSoldierDistanceSq(Vector3 position)
	{
		float dist = float.MaxValue;
		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			if (!m_soldiers[i].health.IsDead())
			{
				float d = (m_soldiers[i].soldier.transform.position - position).sqrMagnitude;
				if (d < dist) dist = d;
			}
		}
		return dist;
	}

	void Update()
	{
		UpdateLeader();

		m_addShootingTargets = false;
		if (m_controls.m_wantsToShoot)
		{
			m_addShootingTargets = true;
			m_desiredShootingTarget = m_controls.m_shootTargetPosition;
		}

		for (int i = 0; i < m_soldiers.Count; ++i)
		{
			UpdateSoldierState(i, m_soldiers[i].playerState);
		}

		m_lastSetMoveTarget = m_controls.m_moveTarget;
		m_cancelAllShootingTargets = m_controls.m_cancelShooting;
	}

	private void UpdateLeader()
	{
		// This is our one-off event handling code that should maybe be its own class.
		// Right now, it's checking every frame if the leader has died or gone missing.
		// (Missing currently defined as gameObject.active).
		// Dying is a common event, and we can also check at the same point for level
		// end type conditions, but since a better method would be for soldiers to report
		// their own deaths, I'm not going to architect from there.
		if (m_soldiers[0].IsDead() || !m_soldiers[0].IsActive())
		{
			for (int i = 1; i < m_soldiers.Count; ++i)
			{
				if (m_soldiers[i] != null && !m_soldiers[i].IsDead() && m_soldiers[i].IsActive())
				{
					SetLeader(i);
					return;
				}
			}
		}
	}

	public void SoldierRevived(int soldierIndex)
	{
		m_soldiers[soldierIndex].shownRevive = false;
	}
	
	public void SoldierNotRevived(int soldierIndex)
	{
		m_soldiers[soldierIndex].shownRevive = true;
	}

	private void UpdateSoldierState(int soldierIndex, PlayerState soldierState)
	{
		// Already dead, let's not bother.
		if (m_soldiers[soldierIndex].IsDead())
		{
			// If there isn't already an online call for medics, and we haven't already shown them to report that this player is dead, and the game hasn't stopped...
			if (!HUDPanelController.Instance().IsRevivalPanelShowing() && !m_soldiers[soldierIndex].shownRevive && Time.timeScale > float.Epsilon )
			{
				HUDPanelController.Instance().ShowRevivePanel(soldierIndex, m_soldiers[soldierIndex].soldier, m_soldiers[soldierIndex].health);
			}
			return;
		}

		// Inactive, but not dead, also let's not bother.
		// (future behaviour possibility: move to the furthest moveTarget so they can catch back up)
		if (!m_soldiers[soldierIndex].IsActive())
		{
			return;
		}

		soldierState.m_addShootingTargets = m_controls.m_wantsToShoot;
		soldierState.m_desiredShootingTarget = m_controls.m_shootTargetPosition;

		// If we're attacking someone, don't keep firing at other people.
		if (soldierState.m_isActuallyPerformingMelee)
		{
			soldierState.m_allowShooting = false;
			soldierState.m_addShootingTargets = false;
		}
		else
		{
			soldierState.m_allowShooting = true;
		}

		if (soldierState.m_isActuallyPerformingMelee)
		{
			soldierState.m_lookDirection = soldierState.m_actualMeleeDirection;
		}
		else if (soldierState.m_isActuallyShooting)
		{
			Vector3 lookDir = soldierState.m_actualShootingTarget - soldierState.transform.position;
			lookDir.y = 0.0f;
			if (lookDir.sqrMagnitude > float.Epsilon)
			{
				soldierState.m_lookDirection = lookDir.normalized;
			}
		}
		else
		{
			Vector3 velocity = soldierState.rigidbody.velocity;
			velocity.y = 0.0f;
			if (velocity.sqrMagnitude > 0.25f)
			{
				soldierState.m_lookDirection = velocity.normalized;
			}
		}

		// This is pretty gross - we shouldn't have to do this each frame.
		// Better options:
		// Group Movement:
		//  On controller state changing, give them all a spread when they're given
		//  the command.
		// Individual Movement:
		//  Individuals should create their own spreads, so in turn the
		//  controller will just need to say "move to X". CanSee would have to change
		//  though.
		if (!m_lastSetMoveTarget.Equals(m_controls.m_moveTarget))
		{
			Vector3 randomSpread = Vector3.zero;
			randomSpread.x = Random.Range(m_minMoveOffsets[soldierIndex].x, m_maxMoveOffsets[soldierIndex].x);
			randomSpread.z = Random.Range(m_minMoveOffsets[soldierIndex].z, m_maxMoveOffsets[soldierIndex].z);

			if (Physics.Linecast(m_controls.m_moveTarget, m_controls.m_moveTarget + randomSpread, LayerManager.m_playerMovementLayers))
			{
				soldierState.m_targetMovePosition = m_controls.m_moveTarget;
			}
			else
			{
				soldierState.m_targetMovePosition = m_controls.m_moveTarget + randomSpread;
			}
		}
		
		int numTargets = m_targetList.GetNumTargets();
		if (numTargets > 0)
		{
			if (numTargets >= m_soldiers.Count)
			{
				soldierState.m_target = m_targetList.GetTarget(soldierIndex).gameObject;
			}
			else
			{
				int targetIndex = soldierIndex % numTargets;

				// Spread them out when they switch.
				if (targetIndex < soldierIndex)
				{
					m_soldiers[soldierIndex].timeToTargetSameEnemy -= Time.deltaTime;
					if (m_soldiers[soldierIndex].timeToTargetSameEnemy < 0.0f)
					{
						soldierState.m_target = m_targetList.GetTarget(targetIndex).gameObject;
						m_soldiers[soldierIndex].timeToTargetSameEnemy = Random.Range(0.0f, 1.0f);
					}
				}
				else
				{
					soldierState.m_target = m_targetList.GetTarget(targetIndex).gameObject;
				}
			}
		}
		else
		{
			soldierState.m_target = null;
		}
	}
}
