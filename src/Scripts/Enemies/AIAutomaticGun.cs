/*
 * Automatic gun for a soldier enemy that fires bullets from a BulletManager at whatever its parent
 * SoldierEnemy chooses to attack. Start finds the BulletManager and moves it under WorldGrid,
 * tells the soldier to use the bullet range as its attack range, and in hardcore mode randomises
 * speed and fire rate once. Update counts down a randomised recoil and fires only when the target
 * is in range. Hits damage CanBeAttackedByEnemy objects in the soldier's name.
 */
using UnityEngine;

class AIAutomaticGun : MonoBehaviour
{
	public float m_recoilTime = 0.1f;
	public float m_damage = 0.05f;
	
	private BulletManager m_effect;
	private Muzzle m_muzzle;
	
	private SoldierEnemy m_soldier;

	private AudioSource m_gunSound;
	
	private float m_currentRecoil;
	
	void Start()
	{	
		m_effect = gameObject.GetComponentInChildren<BulletManager>();
		// After reparenting, the BulletManager no longer follows the gun's transform.
		m_effect.transform.parent = WorldGrid.Instance().transform; // reparent our spawns! nice and packed :)

        if ( InGameProgressionData.Instance().IsHardcoreMode() )
        {
            // Bullet speed is scaled by 1.2 to 1.4 and the recoil by 0.8 to 1.0, picked once per
            // gun.
            m_effect.m_bulletSpeed *= Random.Range( 1.2f, 1.4f );
            m_recoilTime *= Random.Range( 0.8f, 1.0f );
        }

        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = (GameObjectUtils.FindComponentInParents(transform, typeof(SoldierEnemy))) as SoldierEnemy;

        // Matches the soldier's attack range to how far bullets travel.
        m_soldier.SetAttackRange(m_effect.m_range);

        m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;

		m_gunSound = gameObject.GetComponent<AudioSource>();
	}
	void OnDisable()
	{
	}
	
	void Update()
	{
		m_currentRecoil -= Time.deltaTime;
		// The recoil keeps falling while there is no target, so the gun fires in the first frame a
		// target comes in range.
		if (m_currentRecoil < 0)
		{
			CanBeAttackedByEnemy canBeAttackedByEnemy = m_soldier.GetObjectToAttack();
			if (canBeAttackedByEnemy != null)
			{
				Vector3 targetPosition = canBeAttackedByEnemy.transform.position;
				if ((targetPosition - transform.position).sqrMagnitude < m_effect.m_range * m_effect.m_range)
				{
					// Each delay is 0.5 to 1.5 times the recoil time: with 0.1, between 0.05 and
					// 0.15 seconds.
					m_currentRecoil = Random.Range(m_recoilTime * 0.5f, m_recoilTime * 1.5f);
					
					m_muzzle.PlayAnimation();

					m_gunSound.pitch = Random.Range(0.9f, 1.1f);
					m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
					m_gunSound.Play();
					
					Vector3 to = targetPosition;
					// Aim 0.5 units above the target's origin.
					to.y += 0.5f;
					Vector3 from = m_muzzle.transform.position;
					
					m_effect.Shoot(from, transform.parent.position, to, new BulletHitCallback(OnBulletHitCallback));
				}
			}
		}
	}
	
	private void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint)
	{
		CanBeAttackedByEnemy canBeAttacked = hitObject.GetComponent<CanBeAttackedByEnemy>();
		if (canBeAttacked)
			canBeAttacked.Damage(m_soldier.gameObject, m_damage);
	}
	
	void OnDefectedToPlayersSide()
	{
        // Swaps the collision layers so bullets now hit what player bullets hit.
        m_effect.m_layerMask = (int) LayerManager.m_playerBulletCollisionLayers;
    }
}
