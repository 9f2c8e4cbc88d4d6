/*
 * Drives the weapon of an Escortee. Start finds the bullet emitter, muzzle and owning Escortee,
 * tells the owner it can fight, and scales damage by progression and hardcore mode. Update fires
 * whenever the recoil timer has run out and the owner's current target is both in range and in
 * front. Hits come back through OnBulletHitCallback, which damages anything carrying
 * CanBeShotByPlayer and names the owner as the source.
 */
using UnityEngine;

class EscortGun : MonoBehaviour
{
	void Start()
	{
        m_effect = gameObject.GetComponentInChildren<BulletManager>();
        // Detaching the bullet manager leaves it in world space, so it no longer moves or rotates
        // with the soldier.
        m_effect.transform.parent = null;
        
		m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_soldier = GameObjectUtils.FindComponentInParents(transform,typeof(Escortee)) as Escortee;
        
        // Without this call the Escortee never reports a fighting state and never plays the fire
        // animation.
        m_soldier.SetCanFight();
        
        m_effect.m_layerMask = LayerManager.m_playerBulletCollisionLayers;
        
        m_gunSound = gameObject.GetComponent<AudioSource>();
        
        float normLevel = InGameProgressionData.Instance().GetNormalisedProgressionLevel();
        // Squaring progression keeps damage low early: at progression 0.5 the factor is 0.25,
        // giving 0.075 + 0.25 × 0.075 = 0.09375.
        float newLevel = normLevel*normLevel;

        m_damage = Mathf.Lerp(m_minGunDamage,m_maxGunDamage,newLevel);
        
        if(InGameProgressionData.Instance().IsHardcoreMode() == true)
        {
            // Hardcore multiplies damage by 3.5 at difficulty 0 down to 2.5 at difficulty 1, and
            // shortens recoil to as little as 0.6 times once progression reaches 0.5.
            m_damage *= Mathf.Lerp(3.5f,2.5f,CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
            m_recoilTime *= Mathf.Lerp(0.8f,0.6f,Mathf.Min((normLevel*2),1.0f));
        }
    }
    
    void OnEnable()
    {
    }
	
	private BulletManager m_effect;
    private Muzzle m_muzzle;
    private Escortee m_soldier;
    
    private float m_recoilTime = 0.5f;
    private float m_minGunDamage = 0.075f;
    private float m_maxGunDamage = 0.15f;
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
                    
                    // Fires only when the target lies within about 18 degrees of the soldier's
                    // facing.
                    if(dotProduct > 0.95f)
                    {
                        // The next shot waits between half and one and a half times m_recoilTime.
                        m_currentRecoil = Random.Range(m_recoilTime * 0.5f,m_recoilTime * 1.5f);
                        m_muzzle.PlayAnimation();
                        m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
                        m_gunSound.Play();
                        m_gunSound.pitch = Random.Range(0.9f,1.1f);
                        
                        Vector3 targetPos = targetPosition;
                        // Equals the distance to the target, so sideways scatter grows with range
                        // up to distance/10; at 15 units that is up to 1.5 units.
                        float dotProduct2 = Vector3.Dot(dirToTarget,lookVec);
                        
                        float finalScatterAmount = Random.Range((float)0.0f,(float)3.0f*(dotProduct2/30.0f));
                        
                        // The offset is horizontal and perpendicular to the aim; the 0.5 rise aims
                        // above the target's pivot.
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
