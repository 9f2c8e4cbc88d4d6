/*
 * Moves a bullet forward each frame and raycasts only the stretch between its trail end and its
 * head. The stretch lies along a flat ground-level ray. A LineRenderer draws a separate 3D streak
 * from the muzzle effect position toward the target. When the ray hits, the callback runs and the
 * bullet deactivates itself; it also deactivates past its range or once the drawn head drops below
 * y=0. Shoot must be called after each activation, because Update uses the values it sets.
 */
using UnityEngine;

internal class Bullet : MonoBehaviour {
	float m_speed = 13.0f;
	public float m_trailLength = 5.0f; /* how far behind the bullet will be while we're on-screen */
	
	//Next bullet logic:
	// Each bullet fires a ray of length m_range every update.
	// When bullet makes collision, we call m_hitCallback
	// If ray makes collision, we deactivate bullet
	// If bullet.y < 0 we deactivate
	Ray m_ray = new Ray();
	/// <summary>
	/// Default only; Shoot overwrites it with the range passed by the caller.
	/// </summary>
	float m_range = 15.0f;
	Vector3 m_bulletStartPosition = Vector3.zero;
	Vector3 m_effectStartPosition = Vector3.zero;
	Vector3 m_effectDirection = Vector3.forward;

	BulletHitCallback m_hitCallback;

	/// <summary>
	/// Distance of the head from the start, growing by speed times frame time; m_trailDistance is
	/// where the tail sits along the same path.
	/// </summary>
	float m_distance;
	float m_trailDistance;
	Vector3 m_currentBulletPosition;
	LineRenderer m_lineRenderer;

	int m_layerMask;

	//Awake?
	void Awake() {
		// A LineRenderer on the same object is required, or this and every later SetPosition
		// fails.
		m_lineRenderer = gameObject.GetComponent<LineRenderer>();
		m_lineRenderer.useWorldSpace = true;
	}

	//Shot
	public void Shoot(Vector3 effectStartPosition, Vector3 bulletStartPosition, Vector3 target, float range, float speed, int layerMask, BulletHitCallback hitCallback) {
		m_lineRenderer.SetPosition(0, effectStartPosition);
		m_lineRenderer.SetPosition(1, effectStartPosition);
		Vector3 bulletToTarget = target - bulletStartPosition;
		// Collision runs on the horizontal plane: the direction and the start position both lose
		// their height, so obstacles are found at y=0 whatever the muzzle height.
		bulletToTarget.y = 0;
		bulletToTarget.Normalize();
		bulletStartPosition.y = 0;
		m_ray.origin = bulletStartPosition;
		m_ray.direction = bulletToTarget;
		m_bulletStartPosition = bulletStartPosition;
		m_effectStartPosition = effectStartPosition;
		// This direction keeps its vertical part, so the drawn streak can slope downward while the
		// collision ray stays flat.
		m_effectDirection = (target - m_effectStartPosition).normalized;
		m_distance = 0;
		m_trailDistance = 0;
		m_speed = speed;
		m_currentBulletPosition = effectStartPosition;
		m_currentBulletPosition.y = 0;
		m_range = range;
		m_layerMask = layerMask;
		m_hitCallback = hitCallback;
	}

	//Update
	void Update() {
		m_distance += m_speed * Time.deltaTime;
		// Example: speed 20 and trail 5; after 0.4 s the head is at 8 and the tail at 3, so the
		// ray starts 3 units along the path.
		m_trailDistance = Mathf.Max(0, m_distance - m_trailLength);

		m_ray.origin = m_bulletStartPosition + m_ray.direction * m_trailDistance;

		RaycastHit raycastHit;
		// The tested segment is at least 1 unit long, so a bullet that has barely moved still
		// checks the space just ahead. Example: head 0.2, tail 0 gives length 1.
		float rayLength = Mathf.Max(m_distance - m_trailDistance, 1);
		if(Physics.Raycast(m_ray, out raycastHit, rayLength, m_layerMask)) {
			if (m_hitCallback != null) {
				m_hitCallback(raycastHit.collider.gameObject, raycastHit.point);
			}
			// An inactive bullet is what BulletManager.Update looks for to return it to the free
			// list. The rest of this frame still runs.
			gameObject.active = false;
		}

		Vector3 test = m_effectStartPosition + m_effectDirection * m_distance;
		m_lineRenderer.SetPosition (0, m_effectStartPosition + m_effectDirection * m_trailDistance);
		m_lineRenderer.SetPosition (1, test);

		// The streak's head is tested, not the flat ray, so a downward aim ends the bullet where
		// the drawn line meets the ground.
		if (m_distance > m_range || test.y < 0.0f) {
			gameObject.active = false;
		}
	}
}
