/*
 * Fires a ReinforcementSoldier's weapon in bursts. Start wires up the bullet emitter, muzzle,
 * owner and a randomly chosen sound, and sets damage from progression and mission difficulty.
 * Update shoots at the owner's target when the recoil timer expires, the target is within bullet
 * range and the owner faces it. Recoil delays step through m_recoilTimes in turn, and bullet hits
 * call back into OnBulletHitCallback to damage CanBeShotByPlayer components.
 */
using UnityEngine;

class ReinforcementGun : MonoBehaviour
{
	
	void Start()
	{
        m_effect = gameObject.GetComponentInChildren<BulletManager>();
        m_effect.transform.parent = null;
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = GameObjectUtils.FindComponentInParents(transform,typeof(ReinforcementSoldier)) as ReinforcementSoldier;
        
        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
        
        m_gunSound = gameObject.GetComponent<AudioSource>();
        // One clip is picked per gun and kept for its whole life.
        m_gunSound.clip = m_soundClips[Random.Range(0,m_soundClips.Length)];
        
        float newLevel = InGameProgressionData.Instance().GetNormalisedProgressionLevel();
        
        // Damage rises linearly from 0.1 to 0.4 with progression, then harder levels cut it by up
        // to 20 percent: at progression 0.5 and difficulty 1 it is 0.25 × 0.8 = 0.2.
        m_damage = Mathf.Lerp(m_minGunDamage,m_maxGunDamage,newLevel);
        
        m_damage *= Mathf.Lerp(1.0f,0.8f,CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
        
        if(InGameProgressionData.Instance().IsHardcoreMode() == true)
        {
            for(int i = 0; i < m_recoilTimes.Length; ++i)
            {
                // Hardcore shortens every recoil step to 0.8 times at difficulty 0 and leaves it
                // unchanged at difficulty 1.
                m_recoilTimes[i] *= Mathf.Lerp(0.8f,1.0f,CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
            }
        }
    }
    
    void OnEnable()
    {
    }
	
	public AudioClip[] m_soundClips;
	private int m_currentRecoilIndex = 0;
	
	private BulletManager m_effect;
    private Muzzle m_muzzle;
    private ReinforcementSoldier m_soldier;
    /// <summary>
    /// The default pattern gives three quick shots and then a longer pause; entries are used in
    /// order and wrap back to the start.
    /// </summary>
    public float[] m_recoilTimes = {0.5f,0.5f,0.5f,1.25f};
    
    private float m_minGunDamage = 0.1f;
    private float m_maxGunDamage = 0.4f;
    private AudioSource m_gunSound;
    
    private float m_currentRecoil = 0.0f;
	private float m_damage = 0.05f;
    
    void Update()
    {
        m_currentRecoil -= Time.deltaTime;
        if(m_currentRecoil < 0.0f)
        {
            GameObject objectToAttack = m_soldier.GetObjectToAttack();
            if(objectToAttack != null)
            {
                Vector3 targetPosition = objectToAttack.transform.position;
                Vector3 lookVec = targetPosition - m_soldier.transform.position;
                
                if(lookVec.sqrMagnitude < m_effect.m_range * m_effect.m_range)
                {
                    Vector3 dirToTarget = lookVec.normalized;
                    float dotProduct = Vector3.Dot(dirToTarget,m_soldier.transform.forward);
                    // Requires facing within about 18 degrees of the target.
                    if(dotProduct > 0.95f)
                    {

                        m_currentRecoil = m_recoilTimes[m_currentRecoilIndex];
                        // Each delay varies by ±20 percent, so 1.25 becomes 1.0 to 1.5 seconds.
                        m_currentRecoil *= Random.Range(0.8f,1.2f);
                        ++m_currentRecoilIndex;
                        if(m_currentRecoilIndex >= m_recoilTimes.Length)
                        {
                            m_currentRecoilIndex = 0;
                        }
                        
                        m_muzzle.PlayAnimation();
                        m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
                        m_gunSound.Play();
                        m_gunSound.pitch = Random.Range(0.9f,1.1f);
                        
                        Vector3 targetPos = targetPosition;
                        float dotProduct2 = Vector3.Dot(dirToTarget,lookVec);
                        
                        // Sideways scatter is up to distance/20, half the EscortGun spread per
                        // unit of range; at 20 units that is up to 1 unit.
                        float finalScatterAmount = Random.Range((float)0.0f,(float)2.0f*(dotProduct2/40.0f));
                        
                        targetPos += Vector3.Cross(Vector3.up,dirToTarget) * finalScatterAmount;
                        targetPos.y += 0.5f;
                        
                        Vector3 muzzlePosition = m_muzzle.transform.position;
                        
                        m_effect.Shoot(muzzlePosition,m_soldier.transform.position,targetPos,new BulletHitCallback(OnBulletHitCallback));
                    }
                }
            }
        }
    }
    
    void OnBulletHitCallback(GameObject hitObject,Vector3 hitPoint)
    {
        CanBeShotByPlayer canBeHitByGun = hitObject.GetComponent<CanBeShotByPlayer>();
        if(canBeHitByGun)
        {
            canBeHitByGun.Damage(m_soldier.gameObject,m_damage);
        }
    }
}
