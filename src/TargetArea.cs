/*
 * Tracks the player's shooting target. Each frame it copies the target position and shoot flag
 * from the PlayerControls found in its parents, then answers queries about that point. The
 * selected point is pulled back to the first bullet-blocking surface seen from the current camera.
 */
using UnityEngine;

class TargetArea : MonoBehaviour
{
	bool				m_isShooting;
	public float		m_notShootingSpeed = 25f;
	public float		m_shootingSpeed = 5f;	
	public float		m_range = 15f;
	public float		m_maxStray = 2f;
	public float		m_straySpeed = 0.5f;
	Vector3				m_worldPosition;
	PlayerControls		m_controls;
	bool				m_isInRange = true;
	
	void Start()
	{
		m_controls = (GameObjectUtils.FindComponentInParents( transform, typeof(PlayerControls) ) as PlayerControls);
		m_worldPosition = transform.position;
		
		SetInRange();
	}
	
	void OnDisable()
	{
	}
	
	public Vector3 GetPosition()
	{
		return m_worldPosition;
	}
	
	public bool IsInRange()
	{
		return m_isInRange;
	}
	
	public bool IsShooting()
	{
		return m_isShooting;
	}
	
	public void SetShooting( bool toggle )
	{
	}
	
	void Update()
	{
		transform.position = m_controls.m_shootTargetPosition;
		m_worldPosition = m_controls.m_shootTargetPosition;
		m_isShooting = m_controls.m_wantsToShoot;
	}
	
	public bool IsInSelectionArea( Vector3 position )
	{
		float sqrMag = ( transform.position - position ).sqrMagnitude;
		// The selection radius is the world-space x scale, compared squared to avoid a square
		// root; scale 2 accepts points within 2 units.
		float rad = transform.lossyScale.x;
		return ( sqrMag < rad * rad );
	}
	
	static Ray g_ray = new Ray();
	
	public Vector3 GetSelectedTargetPoint()
	{
		// Check current target.
		if ( Camera.current == null )
			return transform.position;
		
		g_ray.origin = Camera.current.transform.position;
		Vector3 dir = transform.position - g_ray.origin;
		g_ray.direction = dir;
		
		RaycastHit hit;
		// The ray stops at the target, so blockers beyond it are ignored; with no current camera
		// the raw position is returned.
		if ( Physics.Raycast( g_ray, out hit, dir.magnitude, (int)LayerManager.m_playerBulletCollisionLayers ) )
		{
			return hit.point;
		}
		
		return transform.position;
	}
	
	void SetInRange()
	{
	}
	
	void SetOutOfRange()
	{
	}
}
