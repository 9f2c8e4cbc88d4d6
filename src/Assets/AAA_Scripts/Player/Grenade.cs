/*
 * Flies a thrown grenade along a scripted arc from the start position given to Shoot to its
 * target, then hands it to rigidbody physics to bounce before exploding after a short fuse. The
 * explosion prefab is instantiated once in Awake as a hidden child and reused by moving and
 * enabling it on detonation. The state runs IN_AIR, then LANDED, then BLOWING_UP, and Shoot must
 * set it up before Update moves anything. Kills from the blast are reported to the HUD and stats.
 */
using UnityEngine;

internal class Grenade : MonoBehaviour
{
    private enum eState
    {
        IN_AIR,
        LANDED,
        BLOWING_UP
    }

    public GameObject m_explosion;
    public float m_exlosionRadius = 5f;
    public float m_damage = 1f;
    public float m_knockBackImpulse = 1f;

    /// <summary>
    /// With 1, the flight lasts one second, since the speed is its inverse.
    /// </summary>
    private float m_interpTime = 1f;
    private float m_interpSpeed = 1f;
    private Transform m_transform;
    private BounceOnYPlane m_bounceBehaviour;
    private Vector3 m_startPosition;
    private Vector3 m_targetPosition;
    private Vector3 m_lastPosition;
    private float m_midPointHeight;
    private float m_flightT;
    private float m_hitT;
    private float m_explosionTimer;
    private eState m_state;

    void Awake()
    {
        m_transform = transform;
        m_bounceBehaviour = gameObject.GetComponent<BounceOnYPlane>();
        // Replaces the prefab reference with its instance, so the prefab itself is no longer
        // reachable from here.
        m_explosion = (GameObject) Object.Instantiate(m_explosion, Vector3.zero, Quaternion.identity);
        m_explosion.transform.parent = transform;
        GameObjectUtils.EnableRecursive(m_explosion.transform, false);
    }

    /// <summary>
    /// hitT is the flight fraction from which a collision may end the flight early.
    /// </summary>
    public void Shoot(Vector3 startPosition, Vector3 targetPosition, float targetHeight, float hitT)
    {
        m_transform.position = startPosition;
        m_startPosition = startPosition;
        m_targetPosition = targetPosition;
        m_midPointHeight = targetHeight;
        m_interpSpeed = 1f / m_interpTime;
        m_flightT = 0f;
        m_hitT = hitT;
        m_bounceBehaviour.enabled = false;
        m_explosionTimer = 0.5f;
        m_state = eState.IN_AIR;
        GameObjectUtils.EnableRecursive(m_explosion.transform, false);
    }

    /// <summary>
    /// Quadratic Bezier in height with control height 2*midPointHeight. At t=0.5 the height is
    /// midPointHeight + (start.y+target.y)/4, so with both ends at 0 it peaks exactly at
    /// midPointHeight.
    /// </summary>
    static public Vector3 CalcFlightPosition(Vector3 startPos, Vector3 targetPos, float midPointHeight, float t)
    {
        Vector3 flightPos = Vector3.Lerp(startPos, targetPos, t);
        midPointHeight *= 2f;
        float heightA = Mathf.Lerp(startPos.y, midPointHeight, t);
        float heightB = Mathf.Lerp(midPointHeight, targetPos.y, t);
        flightPos.y = Mathf.Lerp(heightA, heightB, t);

        return flightPos;
    }

    void Update()
    {
        if (m_state == eState.IN_AIR)
        {
            m_flightT += m_interpSpeed * Time.deltaTime;
            
            if (m_flightT < 1f)
            {
                m_transform.position = CalcFlightPosition(m_startPosition, m_targetPosition, m_midPointHeight, m_flightT);
            }
            else
            {
                m_bounceBehaviour.enabled = true;
                rigidbody.isKinematic = false;
                // Horizontal velocity continues the flight speed. For example, a 6-unit throw
                // gives (6, -9.81), about 11.5, which is clamped to 10.
                Vector3 grenadeForce = (m_targetPosition - m_startPosition) * m_interpSpeed;
                grenadeForce.y = -9.81f * m_interpTime;
                rigidbody.velocity = Vector3.ClampMagnitude(grenadeForce, 10f);
                m_state = eState.LANDED;
            }   
        }
        else if (m_state == eState.LANDED)
        {
            m_explosionTimer -= Time.deltaTime;

            // The fuse is 0.5 s after landing; a qualifying collision zeroes it so detonation
            // happens on the next frame.
            if (m_explosionTimer < 0f)
            {
                gameObject.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver);

                int numKilled = ExplosionUtils.CreateExplosion( transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, true );
                gameObject.active = false;
                m_explosion.gameObject.active = true;
                m_explosion.transform.position = transform.position;
                GameObjectUtils.EnableRecursive(m_explosion.transform, true);
                m_explosion.SendMessage("OnExplode", SendMessageOptions.DontRequireReceiver);
                m_state = eState.BLOWING_UP;

                // Only blasts that kill something produce a HUD message and a stats entry.
                if (numKilled > 0) {
                    if (BuildSettings.UseLocalisedStrings()) {
                        MessageManager2d.Instance().AddSecondaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Grenade_Kill"), numKilled), 3f);
                    } else {
                        MessageManager2d.Instance().AddSecondaryMessage("GRENADE KILL x" + numKilled, 3f);
                    }

                    StatsData.Instance().OnGrenadeKill(numKilled);
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Collisions are ignored early in the flight. For example, hitT 0.8 accepts them from 0.7
        // onward.
        if (m_flightT >= (m_hitT - 0.1f))
        {
            // Tests the collider's layer bit against the player bullet collision mask.
            if (((1 << collision.collider.gameObject.layer) & LayerManager.m_playerBulletCollisionLayers.value) != 0)
            {
                m_bounceBehaviour.enabled = true;
                rigidbody.isKinematic = false;
                Vector3 grenadeForce = (m_targetPosition - m_startPosition) * m_interpSpeed;
                grenadeForce.y = -9.81f * m_interpTime;
                rigidbody.velocity = Vector3.ClampMagnitude(grenadeForce, 10f);
                m_explosionTimer = 0f;
                m_state = eState.LANDED;
            }
        }
    }
}
