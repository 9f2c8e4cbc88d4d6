using UnityEngine;


class Drone : MonoBehaviour
{

	public GameObject[] m_specialWeapons = new GameObject[4];
	public int[]        m_specialWeaponAmmo = {2,2,2,2};

	public float m_speed = 10.0f;
	public float m_turnSpeed = 60.0f;
	public float m_scaleWhenHigh = 0.4f;
	public float m_scaleWhenLow = 0.8f;

	public Vector3 m_hoverOffset = new Vector3(20,20,20);

	private GameObject m_targetToFollow;
	private GameObject m_DeployingSpecialWeapon;

	private enum eState
	{
		IDLE,
		DROPING_SPECIAL_WEAPON,
		MOVING_TO_CUSTOM_POINT,
		HOVERING_OVER_CUSTOM_POINT
	};

	Vector3		m_targetPositionOffset = new Vector3(0, 20, 0);
	Vector3		m_velocity = Vector3.zero;
	Vector3 	m_customHoverOffset = Vector3.zero;
	float		m_newHoverOffsetTimer = 5.0f;
	eState m_state;

	Quaternion	m_acclerationOrientation = Quaternion.identity;
	Quaternion	m_directionOrientation = Quaternion.identity;

	static Drone g_instance = null;
	static public Drone Instance() { return g_instance; }

	void		Awake()
	{
		g_instance = this;
	}


	// Use this for initialization
	void Start () {
		
		// Force material to load before we start using them...
		GameObjectUtils.ForceMaterialsToLoad(transform);

		LocalPlayer player = LocalPlayer.Instance();

		m_targetToFollow = player.gameObject;

	}



	// Let the audio know how close the drone is to the middle of the screen...
	void Update()
	{
		// This gets the delta from the middle of the screen..
		if(Camera.main != null)
		{
			Vector3 drone_pos = Camera.main.WorldToViewportPoint(transform.position);

			float drone_proximity = Mathf.Abs(drone_pos.x - 0.5f) + Mathf.Abs(drone_pos.y - 0.5f);
			
			AudioManager.Instance().SetDroneDistance(drone_proximity);
		}
	}





	// Update is called once per frame
	void FixedUpdate () 
	{
		if(Time.fixedDeltaTime == 0.0f)
			return;

		Vector3 targetPosition;
		Vector3 direction;

		switch(m_state)
		{
		case eState.IDLE: 	HoverAroundPosition(m_targetToFollow.transform.position, m_hoverOffset, m_targetToFollow.rigidbody.velocity, out targetPosition, out direction); break;
		case eState.DROPING_SPECIAL_WEAPON:
			{
				// Move vertically above the target
				targetPosition = m_DeployingSpecialWeapon.transform.position + Vector3.up * 2.0f;

				// move towards target
				Vector3 toTarget = targetPosition - transform.position;
				float len = toTarget.magnitude;

				if(len < 0.05f)
				{
					m_DeployingSpecialWeapon.SendMessage("OnDeployed");
					m_DeployingSpecialWeapon = null;

					m_targetPositionOffset = m_hoverOffset;
					m_targetPositionOffset.x += Random.Range(-2.0f, 4.0f);
					m_targetPositionOffset.z += Random.Range(-2.0f, 2.0f);
					m_velocity = Vector3.zero;

					m_state = eState.IDLE;
				}

				direction = toTarget * (1.0f / len);

				float speed = m_speed;
			
				transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.fixedDeltaTime);

			}break;
		case eState.MOVING_TO_CUSTOM_POINT: 
			{
				targetPosition = m_DeployingSpecialWeapon.transform.position + m_customHoverOffset;

				// move towards target
				Vector3 toTarget = targetPosition - transform.position;
				float len = toTarget.magnitude;

				direction = toTarget * (1.0f / len);

				float speed = m_speed  * 4.0f;
			
				transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.fixedDeltaTime);

				if(m_DeployingSpecialWeapon.active == false)
				{
					m_state = eState.IDLE;
					m_DeployingSpecialWeapon = null;

					m_targetPositionOffset = m_hoverOffset;
				}
				else if(len < 0.05f)
				{
					m_state = eState.HOVERING_OVER_CUSTOM_POINT;
					m_DeployingSpecialWeapon = null;
				}
				
		} break;
		default: // Including eState.HOVERING_OVER_CUSTOM_POINT: 
				 HoverAroundPosition(m_DeployingSpecialWeapon.transform.position, m_customHoverOffset, Vector3.zero, out targetPosition, out direction);
				if(m_DeployingSpecialWeapon.active == false)
				{
					m_state = eState.IDLE;
					m_DeployingSpecialWeapon = null;

					m_targetPositionOffset = m_hoverOffset;

				}
				break;
		}

		transform.localScale = Vector3.one * Mathf.Lerp(m_scaleWhenLow, m_scaleWhenHigh, Mathf.InverseLerp(0, 20, transform.position.y));

		if(direction.sqrMagnitude > 0.01f)
		{
			// Align forward direction according to which way it is
			// accelerating and how far away from target position it is.

			// Angle to target
			Vector3 vectorToTarget = targetPosition - transform.position;
			float distanceToTarget = vectorToTarget.magnitude;

			if(distanceToTarget > 0.05f)
			{
				float angle = Mathf.Lerp(-10, 45, distanceToTarget / 10.0f);

				Vector3 axis = Vector3.Cross(Vector3.up, transform.InverseTransformDirection(vectorToTarget.normalized));

				m_acclerationOrientation = Quaternion.Lerp(m_acclerationOrientation, Quaternion.AngleAxis(angle, axis),0.1f);

				if(direction.y < 0.5f)
				{
					direction.y = 0.0f;

					Quaternion newOrientation = Quaternion.LookRotation(direction);

					// Turn speed changes with distance target, makes it feel like it is saccading
					float turnSpeed = Mathf.Lerp(10, m_turnSpeed, distanceToTarget / 20.0f);
					m_directionOrientation = Quaternion.RotateTowards(m_directionOrientation, newOrientation, turnSpeed * Time.fixedDeltaTime);
				}

				transform.rotation = m_directionOrientation * m_acclerationOrientation;
			}
		}
	}

	public bool		IsHoveringOverCustonPoint()
	{
		return m_state == eState.HOVERING_OVER_CUSTOM_POINT;
	}

	void			HoverAroundPosition(Vector3 position, Vector3 baseHoverOffset, Vector3 targetVelocity, out Vector3 targetPosition, out Vector3 direction)
	{
		targetPosition = position + m_targetPositionOffset;


		// Calculate target direction, magnitude is proportional to distance... i.e. as we get closer it will get slower automatically
		Vector3 vectorToTarget = targetPosition - transform.position;

		// Occasionally generate new hover offset
		m_newHoverOffsetTimer -= Time.deltaTime;

		if(m_newHoverOffsetTimer < 0.0f)
		{
			m_targetPositionOffset = baseHoverOffset;
			m_targetPositionOffset.x += Random.Range(-2.0f, 4.0f);
			m_targetPositionOffset.z += Random.Range(-2.0f, 2.0f);
			m_newHoverOffsetTimer = 5.0f;
		}

		// Steering requirements, blend a steer direction to target
		if(vectorToTarget.sqrMagnitude > 5.0f)
		{
			direction = vectorToTarget.normalized;
			float speed = Mathf.Lerp(2.0f, 10.0f, Mathf.InverseLerp(0.0f, 100.0f, vectorToTarget.sqrMagnitude)); 
			m_velocity += (direction * speed - m_velocity) * 0.05f;

			// Notional friction
			m_velocity *= 0.98f; 
		}
		else
		{
			direction = m_velocity.normalized;
			m_velocity *= 0.998f;
		}

		// Move
		transform.position += (m_velocity + targetVelocity * 0.5f) * Time.fixedDeltaTime;
	}

	public bool		DropSpecialWeapon(int slot, Vector3 position)
	{
		// Sanity check can deploy the weapon at this position.
		if(CanDropSpecialWeapon(slot, position) == false)
		{
			AudioManager.Instance().OnInvalidSpecialWeaponDrop();
			return false;
		}

		AudioManager.Instance().OnSpecialWeaponDrop();


		m_DeployingSpecialWeapon = Instantiate(m_specialWeapons[slot-1], position, Quaternion.LookRotation(position - m_targetToFollow.transform.position)) as GameObject;
		m_DeployingSpecialWeapon.name += Time.time;
		m_specialWeaponAmmo[slot-1]--;

		DroneSpecialWeapon dsw = m_DeployingSpecialWeapon.GetComponent<DroneSpecialWeapon>();

		if(dsw.m_deployType == DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND)
		{
			m_state = eState.DROPING_SPECIAL_WEAPON;
		}
		else if(dsw.m_deployType == DroneSpecialWeapon.eDeployType.HOVER_OVER_POINT)
		{
			m_state = eState.HOVERING_OVER_CUSTOM_POINT;
			m_customHoverOffset = Vector3.up * 10 - Vector3.forward * 5 + Vector3.right * 2;
			m_targetPositionOffset = m_customHoverOffset;
		}

		// Update the number of times a special weapon has been deployed.
		StatsData.Instance().OnSpecialWeaponDeployed(dsw.m_weaponType);

		return true;

	}

	public bool		CanDropSpecialWeapon(int slot, Vector3 position)
	{
		// Check is in the room.
		if(WorldGrid.Instance().IsPositionInARoom(position) == false)
		{
			return false;
		}

		DroneSpecialWeapon dsw = m_specialWeapons[slot-1].GetComponent<DroneSpecialWeapon>();

		if(dsw.m_deployType == DroneSpecialWeapon.eDeployType.PLACE_ON_GROUND)
		{
			// Probes to see if we can place the special weapon
			Collider[] colliders = Physics.OverlapSphere(position, 0.5f, LayerManager.m_spawnLayers);
			return (colliders.Length == 0);
		}
		else
		{
			// Can basically place these anywhere and they hover on the spot.
			return true;
		}
	}

	public bool		IsSpecialWeaponAvailable(int slot)
	{
		if(slot <= 0 || slot > m_specialWeapons.Length)
			return false;

		if(m_specialWeapons[slot-1] != null && m_specialWeaponAmmo[slot-1] > 0)
			return true;

		return false;
	}

	public bool		IsIdle()
	{
		return m_state == eState.IDLE;
	}

	public 		DroneSpecialWeapon.eWeaponType		GetSpecialWeaponType(int slot)
	{
		DroneSpecialWeapon dsw = m_specialWeapons[slot-1] ? m_specialWeapons[slot-1].GetComponent<DroneSpecialWeapon>() : null;

		if(dsw != null)
		{
			return dsw.m_weaponType;
		}
	
		return DroneSpecialWeapon.eWeaponType.NONE;
	}

	public int		GetNumSpecialWeaponSlots()
	{
		return m_specialWeapons.Length;
	}

	public int		GetSpecialWeaponAmmo(int slot)
	{
		return m_specialWeaponAmmo[slot-1];
	}

	public int		GetTotalAmmo()
	{
		int total = 0;

		foreach(int ammo in m_specialWeaponAmmo)
		{
			total += ammo;
		}

		return total;
	}



};
