/*
 * Runs the local soldier's melee swing. When the soldier is idle, Update starts a swing either at
 * a melee-able target just picked from the shared target list, or, while the soldier is unspotted,
 * at the best sneak target found in front. A countdown timer then applies damage once as it passes
 * m_hitTime. It also lowers the soldier's own damage scale until the swing ends.
 */
using UnityEngine;

class LocalPlayerMelee : MonoBehaviour
{
    private PlayerState m_playerState = null;
    public float m_meleeTime = 0.50f;
    public float m_hitTime = 0.25f;
    public float m_attackRadius = 0.7f;
    public float m_damage = 0.25f;
    public float m_knockBackForce = 1.0f;
    public float m_ownDamageFactor = 0.5f;

    private CanBeAttackedByEnemy m_canBeAttackedByEnemyBehaviour = null;
    private SelectedTargetRotaryList m_targetList = null;
    private float m_originalDamageScale = 1.0f;

    /// <summary>
    /// A negative value means idle. A swing sets it to m_meleeTime, and it counts down each frame.
    /// </summary>
    private float m_meleeTimer = -1.0f;
    private CanBeShotByPlayer m_targetEnemy = null;

    void Start()
    {
        m_playerState = gameObject.GetComponent<PlayerState>();
        m_canBeAttackedByEnemyBehaviour = gameObject.GetComponent<CanBeAttackedByEnemy>();
        m_originalDamageScale = m_canBeAttackedByEnemyBehaviour.m_damageScale;
        m_targetList = GameObjectUtils.FindComponentInParents(transform, typeof(SelectedTargetRotaryList)) as SelectedTargetRotaryList;
    }

    void Update()
    {
        if(m_meleeTimer < 0.0f)
        {
            if(m_playerState.m_addShootingTargets)
            {
                int numTargets = m_targetList.GetNumTargets();
                for(int i = 0; i < numTargets; ++i)
                {
                    // Only targets whose last-selected time is at most 0.05 count. The loop does
                    // not stop at the first match, so the last qualifying target in the list wins.
                    if(m_targetList.GetTimeTargetLastSelected(i) <= 0.05f)
                    {
                        CanBeShotByPlayer t = m_targetList.GetTarget(i).GetComponent<CanBeShotByPlayer>();  
                        if(t.m_canBeMeleed)
                        {
                            Vector3 targetPosition = m_targetList.GetTargetPosition(i);
                            Vector3 direction = targetPosition - transform.position;
                            if(direction.sqrMagnitude < m_attackRadius)
                            {
                                m_playerState.m_actualMeleeDirection = direction.normalized;
                                m_playerState.m_isActuallyPerformingMelee = true;
                                m_meleeTimer = m_meleeTime;
                                m_targetEnemy = t;
                                AudioManager.Instance().OnPlayerMelee();
                            }
                        }
                    }
                }
            }

            // A sneak attack is tried only when no list target was picked this frame and the
            // soldier is not spotted.
            if(m_targetEnemy == null && !m_canBeAttackedByEnemyBehaviour.IsSpotted())
            {
                m_targetEnemy = GetBestSneakEnemy();
                if(m_targetEnemy != null)
                {
                    m_playerState.m_actualMeleeDirection = m_targetEnemy.transform.position - transform.position;
                    m_playerState.m_isActuallyPerformingMelee = true;
                    m_meleeTimer = m_meleeTime;
                    AudioManager.Instance().OnPlayerMelee();
                }
            }
        }

        if(m_meleeTimer >= 0.0f)
        {
            float prevMeleeTimer = m_meleeTimer;
            m_meleeTimer -= Time.deltaTime;

            // Damage lands on the frame the timer crosses m_hitTime. With the defaults 0.5 and
            // 0.25, the hit comes 0.25 seconds after the swing starts.
            if(m_meleeTimer < m_hitTime && prevMeleeTimer > m_hitTime)
            {
                if(m_targetEnemy != null)
                {
                    m_targetEnemy.Damage(gameObject, m_damage, true);
                    if (m_targetEnemy.IsDead())
                    {
                        StatsData.Instance().OnMeleeKill();
                    }
                    m_targetEnemy = null;
                }
            }

            if(m_meleeTimer < 0.0f)
            {
                m_playerState.m_isActuallyPerformingMelee = false;
                // The scale is set back to the value captured in Start, replacing any value
                // written to the same component during the swing.
                m_canBeAttackedByEnemyBehaviour.m_damageScale = m_originalDamageScale;
            }
            else
            {
                // During the swing, incoming damage is scaled by m_ownDamageFactor, which halves
                // it by default.
                m_canBeAttackedByEnemyBehaviour.m_damageScale = m_originalDamageScale * m_ownDamageFactor;
            }
        }
    }

    /// <summary>
    /// Finds melee-able colliders within m_attackRadius and keeps the one most directly ahead. It
    /// returns that one only if the dot product with forward is above 0.5, meaning less than 60
    /// degrees off forward.
    /// </summary>
    private CanBeShotByPlayer GetBestSneakEnemy()
    {
        Vector3 forwardDir = transform.forward;
        Vector3 myPosition = transform.position;

        Collider[] cols = Physics.OverlapSphere(myPosition, m_attackRadius, LayerManager.m_playerAttackableLayers);
        CanBeShotByPlayer bestEnemy = null;
        float bestDot = -1.0f;
        foreach (Collider c in cols)
        {
            Vector3 enemyPosition = c.transform.position;
            Vector3 toEnemyDir = (enemyPosition - myPosition).normalized;
            float dot = Vector3.Dot(toEnemyDir, forwardDir);
            if (dot > bestDot)
            {
                CanBeShotByPlayer se = c.gameObject.GetComponent<CanBeShotByPlayer>();
                if (se != null && se.m_canBeMeleed)
                {
                    bestEnemy = se;
                    bestDot = dot;
                }
            }
        }
        if (bestDot > 0.5f)
        {
            return bestEnemy;
        }
        return null;
    }
}
