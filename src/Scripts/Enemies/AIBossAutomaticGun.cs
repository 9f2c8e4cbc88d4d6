/*
 * Boss variant of the soldier gun: the delay between shots follows the m_recoilTimes pattern in a
 * loop instead of a random spread. It also holds fire for five seconds at start and starts the gun
 * sound only when it is not already playing. Targeting, range checks and damage work as in
 * AIAutomaticGun.
 */
using UnityEngine;

class AIBossAutomaticGun : MonoBehaviour
{
	/// <summary>
	/// Needs at least one entry, since every shot indexes into it.
	/// </summary>
	public float[] m_recoilTimes = null;
	public float m_damage = 0.05f;
	
	private BulletManager m_effect;
	private Muzzle m_muzzle;
	
	private SoldierEnemy m_soldier;
    private AudioSource m_gunSound;

    private float m_currentRecoil;
	private int m_currentRecoilIndex;
	
	void Start()
	{	
		m_effect = gameObject.GetComponentInChildren<BulletManager>();
		m_effect.transform.parent = WorldGrid.Instance().transform; // reparent our spawns! nice and packed :)
		
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = (GameObjectUtils.FindComponentInParents(transform, typeof(SoldierEnemy))) as SoldierEnemy;
		
		m_soldier.SetAttackRange(m_effect.m_range);
		
		m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;

        m_gunSound = gameObject.GetComponent<AudioSource>();
		
		// Five-second hold before the first shot.
		m_currentRecoil = 5f; // boss should wait for players :)
	}
	void OnDisable()
	{
	}
	
	void Update()
	{
		m_currentRecoil -= Time.deltaTime;
		if (m_currentRecoil < 0)
		{
			CanBeAttackedByEnemy canBeAttackedByEnemy = m_soldier.GetObjectToAttack();
			if (canBeAttackedByEnemy != null)
			{
				Vector3 targetPosition = canBeAttackedByEnemy.transform.position;
				if ((targetPosition - transform.position).sqrMagnitude < m_effect.m_range * m_effect.m_range)
				{
					// The index moves before it is used: with {0.1, 0.1, 1.0}, delays go 0.1, 1.0,
					// 0.1, 0.1, 1.0 and so on.
					m_currentRecoilIndex++;
					if (m_currentRecoilIndex >= m_recoilTimes.Length)
						m_currentRecoilIndex = 0;
					m_currentRecoil = m_recoilTimes[m_currentRecoilIndex];

					m_muzzle.PlayAnimation();

					// During rapid fire the sound plays through instead of restarting with every
					// shot.
					if (!m_gunSound.isPlaying)
					{
						m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
						m_gunSound.pitch = Random.Range(0.9f, 1.1f);
						m_gunSound.Play();
					}
										
					Vector3 to = targetPosition;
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
		m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
    }
}
