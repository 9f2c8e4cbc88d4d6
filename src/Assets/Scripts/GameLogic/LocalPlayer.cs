/*
 * Tracks stats for the soldier that currently acts as the local player and exposes it through a
 * static Instance. Awake and MakeLeader both point the instance here, so the most recent caller is
 * returned. Start derives a damage-scale range from difficulty. OnHurt then rescales incoming
 * damage according to the soldier's new health. The kill, revive and enemy-kill handlers forward
 * to the attached SoldierData.
 */
using UnityEngine;

class LocalPlayer : MonoBehaviour
{
    private float m_totalDamageTaken = 0.0f;
    private SoldierData m_soldierData = null;
    private int m_soldierIndex = -1;
    private CanBeAttackedByEnemy m_canBeAttacked = null;
    private float m_minDamageFactor;
    private float m_maxDamageFactor;
    private float m_damageCausedToEnemies = 0;

    private static LocalPlayer g_instance = null;

    public static LocalPlayer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }

    public void SetData(SoldierData soldierData)
    {
        m_soldierData = soldierData;
    }

    public SoldierData GetSoldierData()
    {
        return m_soldierData;
    }

    public void MakeLeader()
    {
        g_instance = this;
    }

    public void SetSoldierIndex(int i)
    {
        m_soldierIndex = i;
    }

    public int GetSoldierIndex()
    {
        return m_soldierIndex;
    }

    void Start()
    {
        m_canBeAttacked = gameObject.GetComponent<CanBeAttackedByEnemy>();
        // The base factor is the component's starting damage scale multiplied by the difficulty
        // curve evaluated at the level's difficulty scale.
        float dmgFactor = m_canBeAttacked.m_damageScale * DifficultySettings.Instance().m_playerDamageFactor.Evaluate(CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
        m_maxDamageFactor = dmgFactor * 1.3f;
        m_minDamageFactor = dmgFactor * 0.7f;
    }

    void OnEnable()
    {
        // The damage total restarts at zero each time the component is enabled.
        m_totalDamageTaken = 0.0f;
    }

    void OnHurt(OnHurtParams info)
    {
        m_totalDamageTaken += info.m_damage;
        // Mathf.Lerp clamps its t value to 0..1. For example, m_newHealth 0.5 gives the base
        // factor exactly, 1 gives 1.3x and 0 gives 0.7x.
        m_canBeAttacked.m_damageScale = Mathf.Lerp(m_minDamageFactor, m_maxDamageFactor, info.m_newHealth);
    }

    void OnKilled(bool causedByPlayer)
    {
        m_soldierData.KillSoldier();
    }

    void OnRevived()
    {
        m_soldierData.ReviveSoldier();
    }

    public float GetTotalDamageTaken()
    {
        return m_totalDamageTaken;
    }

    void OnCausedEnemyDamage(float damageCaused)
    {
        m_damageCausedToEnemies += damageCaused;
    }

    public float GetTotalDamageCausedToEnemies()
    {
        return m_damageCausedToEnemies;
    }

    void OnKilledEnemy()
    {
        m_soldierData.AddKilledEnemy();
    }
}
