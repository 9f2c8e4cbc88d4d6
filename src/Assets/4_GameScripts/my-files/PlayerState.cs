/*
 * Holds per-player state in public fields: shooting and melee flags, the target object, aim
 * points, a move destination and a look direction. HasTarget checks that the target exists and is
 * active. The position, velocity, accuracy and sight helpers all assume a target is set.
 * CanSeeTarget casts a ray toward the target on the player bullet layers.
 */
using UnityEngine;

class PlayerState : MonoBehaviour 
{
	public	bool				m_isActuallyShooting			= false;
	public	bool				m_isActuallyPerformingMelee		= false;
	public	bool				m_addShootingTargets			= false;
	public	GameObject			m_target						= null;
	public	Vector3				m_actualShootingTarget			= Vector3.zero;
	public	Vector3				m_actualMeleeDirection			= Vector3.zero;
	
	public	bool				m_allowShooting					= true;
	public  Vector3				m_desiredShootingTarget			= Vector3.zero;
	public	Vector3				m_targetMovePosition			= Vector3.zero;
	
	public  Vector3				m_lookDirection					= Vector3.forward;
	
	void Awake()
	{
		m_lookDirection							= Vector3.forward;
	}
	void OnEnable()
	{
		// Resetting to the current position on each enable stops an old destination from carrying
		// over.
		m_targetMovePosition					= transform.position;
	}
	
	public bool HasTarget()
	{
		// Uses the target's own active flag.
		return (m_target!=null) && (m_target.gameObject.active == true);
	}
	public Vector3 GetTargetPosition()
	{		
		return	m_target.transform.position;
	}
	public Vector3 GetTargetVelocity()
	{
		return m_target.rigidbody.velocity;
	}
	
	
	public bool IsAccurateShotForced()
	{
		CanBeShotByPlayer canBeShot = m_target.GetComponent<CanBeShotByPlayer>();		
		return canBeShot.m_alwaysAccurate;
	}
	
	/// <summary>
	/// A single static Ray is reused by every instance and every call.
	/// </summary>
	static Ray g_ray = new Ray();
	public bool CanSeeTarget()
	{
		Vector3 direction = GetTargetPosition() - transform.position;
		
		g_ray.origin = transform.position;
		g_ray.direction = direction;
		
		RaycastHit hit;
		// Unity normalises a Ray's direction, so this dot product equals the distance to the
		// target and the ray stops there.
		if ( Physics.Raycast( g_ray, out hit, Vector3.Dot(g_ray.direction, direction), LayerManager.m_playerBulletCollisionLayers ) )
		{
			// Returns true if the first hit carries CanBeShotByPlayer, and that hit need not be
			// the target itself.
			if (hit.collider.GetComponent<CanBeShotByPlayer>() != null)
				return true;			
		}
		
		return false;
	}
}
