/*
 * Sentry turret that picks a target each frame and fires once a sweeping cone reaches it.
 * UpdateBestEnemy scans ahead of the parent LargeEnemySentryBase for the nearest unobstructed
 * object with a Health component and stores it in m_target. Update grows the cone from min to max
 * length, snaps it back and re-aims it at the target each cycle, and shoots when the target is
 * inside the cone and the gun faces it. LateUpdate, in the same frame, turns the gun toward the
 * direction Update chose and rescales the cone mesh to the current length.
 */
using UnityEngine;

public class LargeEnemySentryGun : MonoBehaviour
{
    public GameObject m_cone;
    public float m_maxConeLength = 20f;
    public float m_minConeLength = 5f;
    public float m_coneAngle = 30f;
    public float m_turnSpeed = 60f;
    public float m_coneExtendSpeed = 10f;

    public float m_coneLengthToAllowMovement = 40f;

    public float m_recoilTime = 0.1f;
    public float m_damage = 0.05f;

    private LargeEnemySentryBase m_base = null;
    private BulletManager m_effect;
    private Muzzle m_muzzle;

    private AudioSource m_gunSound;

    private Vector3 m_targetDirection = Vector3.zero;
    /// <summary>
    /// Cosine and tangent of half the cone angle, cached in Awake: with 30 degrees, cos 15 is about
    /// 0.966 and tan 15 about 0.268.
    /// </summary>
    private float m_cosAngle;
    private float m_tanAngle;
    /// <summary>
    /// Reciprocals of the cone mesh's size, so LateUpdate can turn a length in world units into a
    /// local scale.
    /// </summary>
    private float m_normalisingScaleX = 1;
    private float m_normalisingScaleZ = 1;

    private GameObject m_target = null;

    private float m_currentConeLength;
    private float m_currentRecoil;

    private Ray g_ray = new Ray();
    void Awake()
    {
        // These are read only once, so changing m_coneAngle after Awake does not change the hit
        // test or the cone width.
        m_cosAngle = Mathf.Cos(Mathf.Deg2Rad * m_coneAngle * 0.5f);
        m_tanAngle = Mathf.Tan(Mathf.Deg2Rad * m_coneAngle * 0.5f);
        m_targetDirection = transform.forward;
        m_currentConeLength = m_minConeLength;

        // Awake expects a BulletManager and AudioSource on this object, a Muzzle in its children
        // and a LargeEnemySentryBase in its parents.
        m_effect = gameObject.GetComponent<BulletManager>();
        m_muzzle = gameObject.GetComponentInChildren<Muzzle>();
        m_gunSound = gameObject.GetComponent<AudioSource>();
        m_base = GameObjectUtils.FindComponentInParents( transform, typeof( LargeEnemySentryBase ) ) as LargeEnemySentryBase;
        
        m_effect.m_layerMask = LayerManager.m_enemyBulletCollisionLayers;

        Bounds meshBounds = GameObjectUtils.GetMeshBounds( m_cone );
        m_normalisingScaleZ = 1f / meshBounds.size.z;
        // Only 0.8 of the mesh width is counted, so the cone drawn is wider than the plain ratio
        // would give.
        m_normalisingScaleX = 1f / (meshBounds.size.x * 0.8f);
    }
    void Start()
    {

    }
    void OnDisable()
    {

    }

	void UpdateBestEnemy()
	{
		// We find the best enemy to attack by raycasting a sphere in a conical direction and finding the closest enemy to us
		GameObject bestObject = null;
		float bestDistSq = Mathf.Infinity;

		float maxRangeSq = m_maxConeLength * m_maxConeLength;

		// A sphere of half the max length centred that far ahead spans from the base out to the
		// max length along its forward axis.
		float radius = m_maxConeLength * 0.5f;
        Vector3 basePosition = m_base.transform.position;
        Vector3 baseForward = m_base.transform.forward;
		Vector3 spherePosition = basePosition + baseForward * radius;

		Collider[] colliders = Physics.OverlapSphere(spherePosition, radius, LayerManager.m_enemyAttackableLayers);
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider collider = colliders[i];
			Health health = collider.GetComponent<Health>();
			if (health != null)
			{
				Vector3 toEnemy = collider.transform.position - basePosition;
				float distSq = toEnemy.sqrMagnitude;
				if (distSq < maxRangeSq)
				{
					if (distSq < bestDistSq)
					{
						g_ray.origin = basePosition;
						g_ray.direction = toEnemy;
						// Ray.direction is normalised, so this dot is the cosine of the angle to
						// the base's forward axis.
						float dot = Vector3.Dot(g_ray.direction, baseForward);
						// Keeps anything up to slightly behind the base's side, since the sphere
						// alone cannot reject those.
						if (dot > -0.1f)
						{
							RaycastHit info;
							// The candidate counts as visible when nothing on the bullet layers
							// lies between, or the first thing hit is the candidate's own
							// collider.
							if (!Physics.Raycast(g_ray, out info, toEnemy.magnitude, LayerManager.m_enemyBulletCollisionLayers) || info.collider == collider.collider)
							{
								bestObject = collider.gameObject;
								bestDistSq = toEnemy.sqrMagnitude;
							}
						}
					}
				}
			}
		}

		// now set us to look at this one
		m_target = bestObject;
	}

    void Update()
    {
		UpdateBestEnemy();

        //we have a cone.. it should lengthen and 
        if (m_currentConeLength < m_maxConeLength)
        {
            // Growth runs only while below max: with min 5, max 20 and speed 10, one sweep takes
            // about 1.5 seconds before snapping back to 5.
            m_currentConeLength += m_coneExtendSpeed * Time.deltaTime;
            if (m_currentConeLength > m_maxConeLength) // if we reach max - we shrink and search again
            {
                m_currentConeLength = m_minConeLength;
                // break off, and find a new target to scan for
                if (m_target != null)
                {
                    // The cone is aimed at the target only at the snap-back, with up to 10 degrees
                    // of random yaw, so a target that moves off the cone must be caught by the
                    // next sweep.
                    m_cone.transform.rotation = Quaternion.LookRotation(m_target.transform.position - m_cone.transform.position) * Quaternion.Euler(0f,Random.Range(-10f, 10f), 0f);
                }
            }
        }

        Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + Quaternion.Euler(0f, m_coneAngle * 0.5f, 0f) * m_cone.transform.forward * m_currentConeLength);
        Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + Quaternion.Euler(0f, -m_coneAngle * 0.5f, 0f) * m_cone.transform.forward * m_currentConeLength);
        Debug.DrawLine(m_cone.transform.position, m_cone.transform.position + m_cone.transform.forward * m_currentConeLength, Color.red);

        // Defaults to the cone's facing, so without a hit the gun turns along the cone.
        m_targetDirection = m_cone.transform.forward;
        m_currentRecoil -= Time.deltaTime;

        if (m_target != null)
        {

            Vector3 targetPosition = m_target.transform.position;
            Vector3 vec = targetPosition - m_cone.transform.position; // if dot(forward,this) < angle && len(this)<coneLength

            Vector3 vecNormalised = vec.normalized;
            // Dotting a vector with its own unit vector gives its length.
            float vecDistance = Vector3.Dot(vecNormalised, vec);
            float dot = Vector3.Dot(vecNormalised, m_cone.transform.forward);

            // The target has to be within half the cone angle of the cone's axis and closer than
            // the current, still growing, length.
            if (dot > m_cosAngle && vecDistance < m_currentConeLength)
            {
                m_targetDirection = vecNormalised;
                // 0.99 is roughly within 8 degrees of the gun's own forward, so the gun fires only
                // once LateUpdate has turned it close enough, and never faster than m_recoilTime.
                if (Vector3.Dot(transform.forward, vecNormalised) >= 0.99f && m_currentRecoil < 0)
                {
                    m_currentRecoil = m_recoilTime;
                    m_muzzle.PlayAnimation();

                    m_gunSound.volume = AudioManager.Instance().GetMasterSFXVolume();
                    m_gunSound.Play();
                    m_gunSound.pitch = Random.Range(0.9f, 1.1f);

                    Vector3 to = targetPosition;
                    // Aim 1.5 units above the target's origin.
                    to.y += 1.5f;
                    Vector3 from = m_muzzle.transform.position;

                    // The same muzzle position is passed for both origin arguments.
                    m_effect.Shoot(from, from, to, new BulletHitCallback(OnBulletHitCallback));
                }
            }
        }
    }

    private void OnBulletHitCallback(GameObject hitObject, Vector3 hitPoint)
	{
        // Only objects with CanBeAttackedByEnemy take damage, credited to this gun's object.
        CanBeAttackedByEnemy canBeAttacked = hitObject.GetComponent<CanBeAttackedByEnemy>();
		if (canBeAttacked)
			canBeAttacked.Damage(gameObject, m_damage);
	}

    void LateUpdate() // lerp to our target direction
    {
        // Skips the turn and rescale while time is stopped.
        if (Time.deltaTime == 0)
            return;

        // Turns at most m_turnSpeed degrees per second toward the chosen direction.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(m_targetDirection), m_turnSpeed * Time.deltaTime);

        Vector3 scale = m_cone.transform.localScale;
        // The mesh's depth is made equal to the current cone length.
        scale.z = m_currentConeLength * m_normalisingScaleZ;
        // The base width is twice length times tan of half the angle: length 20 at 30 degrees
        // gives about 10.7 units.
        scale.x = (m_currentConeLength * m_tanAngle) * m_normalisingScaleX * 2;
		m_cone.transform.localScale = scale;
    }
}
