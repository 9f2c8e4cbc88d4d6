/*
 * A three-state flight controller. A right click seen in Update sets a request that FixedUpdate
 * acts on only while ON_GROUND, and it sets a target height m_flightHeight above the current
 * position. While the button is held in FLYING, the body steers toward the mouse point on the XZ
 * plane and gets lift until it reaches that height. Letting go or touching a steep surface
 * switches to FALLING. A contact whose normal points mostly upward returns to ON_GROUND.
 * LocalPlayerMovement is enabled only while ON_GROUND.
 */
using UnityEngine;

internal class FlyAbility : MonoBehaviour 
{	
	enum eState
	{
		ON_GROUND,
		FLYING,
		FALLING
	}
	
	public float 		m_liftForce 				= 11f;
	public float 		m_flySpeed 					= 15f;
	public float 		m_dampening 				= .1f;
	public float 		m_springStrength			= 1f;
	public float		m_distanceToSpeedFactor 	= .05f;
	public float		m_flightHeight 				= 10;

	private eState		m_state;
	private float 	 	m_targetHeight;
	private bool		m_flyRequested;
	
	private LocalPlayerMovement					m_playerMovement;


	private void 		Awake()
	{
		m_playerMovement = gameObject.GetComponent<LocalPlayerMovement>();
	}
	
	private void 		Update()
	{
		if (Input.GetMouseButtonDown(1))
			m_flyRequested = true;
	}
	
    private void 		FixedUpdate()
	{
		if (m_state == eState.ON_GROUND)
		{
			if (m_flyRequested)
			{
				m_state = eState.FLYING;	
				m_targetHeight = transform.position.y + m_flightHeight;
			}
		}
		
		// The request is cleared every step, so a click made while FLYING or FALLING is not kept
		// until landing.
		m_flyRequested = false;
		
		if (m_state == eState.FLYING)
		{
			if (Input.GetMouseButton(1))
			{
				Vector3 positionOnPlane = InputUtils.GetMousePositionOnXZPlane();
				// For example, a mouse point 100 units away times .05 gives 5, which is below the
				// m_flySpeed clamp of 15.
				Vector3 deltaPos = (positionOnPlane - transform.position) * m_distanceToSpeedFactor;
				deltaPos.y = 0;
				
				Vector3 targetVelocity = Vector3.ClampMagnitude(deltaPos, m_flySpeed);				
				deltaPos.y = rigidbody.velocity.y;
				
				Vector3 speedThrustForce = (targetVelocity - rigidbody.velocity) * m_springStrength * rigidbody.mass;

				float liftThrustForce = 0;
 				if (m_targetHeight > transform.position.y)
					liftThrustForce = m_liftForce  * rigidbody.mass;
				
				rigidbody.AddForce(speedThrustForce + (Vector3.up * liftThrustForce));

				transform.rotation = Quaternion.LookRotation(deltaPos);						
			}
			else
			{
				m_state = eState.FALLING;
			}
		}
		
		m_playerMovement.enabled = m_state == eState.ON_GROUND; 
	}
		
    // If we are touching a surface that isn't pretty level, stop flying.
	private void 		OnCollisionStay(Collision collision)
    {
		if (m_state == eState.FLYING)
		{
			foreach ( ContactPoint contact in collision.contacts)
			{
				if (contact.normal.y < .7f)
				{
					m_state = eState.FALLING;
					return;
				}
			}
		}
		else if (m_state == eState.FALLING)
		{
			foreach ( ContactPoint contact in collision.contacts)
			{
				if (contact.normal.y > .7f)
				{
					m_state = eState.ON_GROUND;
					return;
				}
			}			
		}
	}
}
