/*
 * Defines a turret's field of view: a cone along the forward axis that finds the nearest
 * unobstructed target and also serves as a touch control the player drags to aim. One of four
 * models shows whether the cone is pressed and whether the gun faces its target, which SentryGun
 * reports through SetActive. Touch handlers are registered with PlayerControls only while the
 * component is enabled.
 */
using UnityEngine;

class SightCone : MonoBehaviour
{
	public float m_coneLength = 20f;
	public float m_coneAngle = 30f;
	public GameObject[]	m_models = new GameObject[4];
	
	/// <summary>
	/// Cosine of half the cone angle; a direction is inside the cone when its dot with forward
	/// exceeds this.
	/// </summary>
	float 				m_cosAngle;
	bool 				m_active;	// Whether the gun is facing its target direction.
	bool				m_pressed;
	eSightConeState		m_state = eSightConeState.INACTIVE;
	
	void Start()
	{
		// A 30 degree cone gives cos 15° ≈ 0.966. Above 355 degrees it becomes -2, below any
		// possible dot, so every direction counts as inside.
		m_cosAngle = Mathf.Cos( Mathf.Deg2Rad * m_coneAngle * 0.5f );
		if ( m_coneAngle > 355f )
			m_cosAngle = -2.0f;
		
		foreach ( GameObject obj in m_models )
		{
			obj.active = false;
		}
		// m_models is indexed by the eSightConeState value, so the INACTIVE model shows first.
		if ( m_models.Length > 0 )
			m_models[ (int) m_state ].active = true;
	}
	
	public void SetModelState()
	{
		if ( m_models.Length != 4 )
		{
			return;
		}
		eSightConeState newState;
		if ( m_pressed ) 
		{
			if ( m_active )
			{
				newState = eSightConeState.ACTIVE_PRESSED;
			}
			else
			{
				newState = eSightConeState.INACTIVE_PRESSED;
			}
		}
		else
		{
			if ( m_active )
			{
				newState = eSightConeState.ACTIVE;
			}
			else
			{
				newState = eSightConeState.INACTIVE;
			}
		}
		
		// The old model is hidden before the new one is shown, so an unchanged state just reshows
		// the same model.
		m_models[(int) m_state].active = false;
		m_models[(int) newState].active = true;
		m_state = newState;
	}
	
	void OnEnable()
	{
		if (PlayerControls.Instance() != null)
		{					
			PlayerControls.Instance().AddActor(BidForScreenTouchCallback, BeginScreenTouchCallback, UpdateScreenTouchCallback, EndScreenTouchCallback);
		}
	}
	
	void OnDisable()
	{
		if (PlayerControls.Instance() != null)
		{					
			PlayerControls.Instance().RemoveActor(BidForScreenTouchCallback, BeginScreenTouchCallback, UpdateScreenTouchCallback, EndScreenTouchCallback);
		}
	}
	
	// PlayerControls compatibility function.
	float BidForScreenTouchCallback(Vector2 screenPosition)
	{
		// Only if the position is projected onto the cone in the XZ plane.
		Vector3 worldPos = InputUtils.GetScreenPositionOnXZPlane(screenPosition);
		Vector3 forward = worldPos - transform.position;
		float dist = forward.magnitude;
		// A touch is claimed only within 5 units of the cone's origin and inside its angle; -1
		// declines it.
		if ( dist < 5f )
		{		
			float cosAngle = Vector3.Dot( forward * (1 / dist), transform.forward );
			if ( cosAngle > m_cosAngle )
			{
				return 1;
			}
		}
        
        return -1;
	}
	
	void BeginScreenTouchCallback(Vector2 screenPosition)
	{
		m_pressed = true;
		SetModelState();
	}
	
	void UpdateScreenTouchCallback(Vector2 screenPosition)
	{
		// Aim.
		Vector3 worldPos = InputUtils.GetScreenPositionOnXZPlane(screenPosition);
		Vector3 forward = worldPos - transform.position;
		// Dragging aims the cone flat in the XZ plane toward the touch point.
		forward.y = 0f;
		forward.Normalize();
		
		transform.rotation = Quaternion.LookRotation(forward);
	}
	
	void EndScreenTouchCallback( Vector2 screenPosition )
	{
		m_pressed = false;
		SetModelState();
	}
		
	public void SetActive( bool toggle )
	{
		// Repeated calls with the same value skip the model swap.
		if ( m_active == toggle )
			return;
		
		m_active = toggle;
		SetModelState();
	}
	
	Ray g_ray = new Ray();
	
	public GameObject GetTarget()
	{
		float coneHalfLength = m_coneLength * 0.5f;
        Collider[] cols;
        // Cones wider than 180 degrees search a sphere of full cone length around the origin.
        // Narrower cones use a sphere of half the length centred half way along forward; length 20
        // gives radius 10 at 10 units ahead.
        if( m_coneAngle > 180.0f )
        {
        	cols = Physics.OverlapSphere(transform.position, m_coneLength, (int)LayerManager.m_playerAttackableLayers);
        }
        else
        {
			cols = Physics.OverlapSphere(transform.position + transform.forward * coneHalfLength, coneHalfLength,
						(int)LayerManager.m_playerAttackableLayers);
        }
		GameObject best = null;
        float bestSqrDist = float.PositiveInfinity;
        foreach ( Collider c in cols)
        {
            Vector3 dirToTarget = c.transform.position - transform.position;
            float sqrDist = dirToTarget.sqrMagnitude;
            // Only candidates nearer than the current best are tested further, so the closest
            // passing collider wins.
            if ( sqrDist < bestSqrDist )
            {
                g_ray.origin = transform.position;
                g_ray.direction = dirToTarget;
                    
                // Ray normalizes its direction, so this dot is the cosine of the angle off
                // forward. A solid-world hit before the candidate counts as cover and skips it.
                float dot = Vector3.Dot(g_ray.direction, transform.forward);
                if ( dot > m_cosAngle )
                {
                    RaycastHit hit;
                    // Don't count if behind cover (terrain etc).
                    if ( !Physics.Raycast(g_ray, out hit, dirToTarget.magnitude, (int)LayerManager.m_solidWorldLayers) )
                    {                       
                        best = c.gameObject;
                        bestSqrDist = dirToTarget.sqrMagnitude;
                    }
                }
            }
        }
        
		return best;
	}
	
	void OnDrawGizmosSelected()
	{	
		// Editor gizmo drawing both cone edges and the centre line at full cone length.
		Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0,m_coneAngle * 0.5f,0) * transform.forward * m_coneLength );
		Gizmos.DrawLine(transform.position, transform.position + Quaternion.Euler(0,-m_coneAngle * 0.5f,0) * transform.forward * m_coneLength );
		Gizmos.DrawLine(transform.position, transform.position + transform.forward * m_coneLength );
	}
}
