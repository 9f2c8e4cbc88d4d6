/*
 * Each frame, picks an animation to crossfade from the rigidbody's speed, its sideways part and
 * the time since PlayerState last reported shooting, and scales playback speed to movement. Two
 * animation sets, two-handed gun and hand gun, are resolved against the child Animation when it is
 * assigned; SetAnimationSet switches between them. Melee overrides every other choice.
 */
using UnityEngine;

/// <summary>
/// Manages the 3D animations playing on the soldiers.  Rather than looking at a state machine, which is a legitimate path,
/// we determine which animation to play based off velocity and whether the soldier as recently shot.
/// </summary>
public class PlayerAnimator : MonoBehaviour
{
	[System.Serializable]
	public class AnimationSet
	{
		// Animation Properties
		public string m_runAnimation = "Run (gun up)";
		public string m_runGunDownAnimation = "Run (gun down)";
		public string m_strafeLeftAnimation = "Strafe left (gun up)";
		public string m_strafeRightAnimation = "Strafe right (gun up)";
		public string m_idle = "Idle 1 (gun down)";
		public string m_standingFire = "Standing firing 1";
		public string m_melee = "Melee";

		public AnimationState m_runState { get; set; }
		public AnimationState m_strafeLeftState { get; set; }
		public AnimationState m_strafeRightState { get; set; }
		public AnimationState m_runGunDownState { get; set; }

		/// <summary>
		/// Caches AnimationState only for the four movement clips, because Update sets just their
		/// playback speed; idle, firing and melee are crossfaded by name alone.
		/// </summary>
		public void Init(Animation animatedChild)
		{
			m_runState = animatedChild[m_runAnimation];
			m_runGunDownState = animatedChild[m_runGunDownAnimation];
			m_strafeLeftState = animatedChild[m_strafeLeftAnimation];
			m_strafeRightState = animatedChild[m_strafeRightAnimation];
		}
	}

	public enum eSetType {
		TWO_HANDED_GUN,
		HAND_GUN
	}

	public Animation m_animatedChild;
	public AnimationSet[] m_animationSets = new AnimationSet[2];

	public float m_runSpeedFactor = 5.0f;
	public float m_strafeSpeedFactor = 5.0f;

	private AnimationSet m_currentSet;
	private PlayerState m_playerState;
	private Rigidbody m_rigidBody;
	private float m_timeSinceLastShot = 0.0f;
	private string[] m_deathAnimations = {"Death Human 1", "Death Human 2"};

	void Start()
	{
		m_rigidBody = rigidbody;
		m_playerState = gameObject.GetComponent<PlayerState>();
		SetAnimatedChild(gameObject.GetComponentInChildren<Animation>());
		m_currentSet = m_animationSets[0];
	}

	public void SetAnimatedChild(Animation child)
	{
		m_animatedChild = child;
		m_animationSets[0].Init(m_animatedChild);
		m_animationSets[1].Init(m_animatedChild);
		m_animatedChild.Play();
	}

	public void SetAnimationSet(eSetType type)
	{
		// The enum value is used as the array index, so eSetType order must match m_animationSets
		// order.
		m_currentSet = m_animationSets[(int)type];
	}
	
	void OnEnable() {
	}
	
	void OnDisable() {
	}

	void OnKilled(bool causedByPlayer)
	{
		int randomDeath = Random.Range(0, m_deathAnimations.Length);
		m_animatedChild.CrossFade(m_deathAnimations[randomDeath]);
		// Deactivating the object also stops Update from choosing new animations until OnRevived
		// reactivates it.
		gameObject.active = false;
	}

	void OnRevived()
	{
		gameObject.active = true;
	}

	void Update()
	{
		float v = m_rigidBody.velocity.magnitude;
		
		if (m_playerState.m_isActuallyShooting)
		{
			m_timeSinceLastShot = 0.0f;
		}
		else
		{
			m_timeSinceLastShot += Time.deltaTime;
		}
		
		if (m_playerState.m_isActuallyPerformingMelee)
		{
			m_animatedChild.CrossFade(m_currentSet.m_melee);
		}
		else if (v > 0.5f)
		{
			// Signed sideways speed: positive when moving toward the soldier's right, negative
			// toward the left.
			float dot = Vector3.Dot(transform.right, m_rigidBody.velocity);

			// Within 0.2 seconds of a shot the gun stays up, so the soldier strafes when the
			// sideways speed is beyond 1.5 and otherwise runs gun up.
			if (m_timeSinceLastShot < 0.2f)
			{
				if (dot > 1.5f)
				{
					// Example: dot 3, strafe factor 5 and scale 1 give a playback speed of 0.6.
					float speedFactor = m_strafeSpeedFactor*transform.localScale.x;
					m_animatedChild.CrossFade(m_currentSet.m_strafeRightAnimation);
					m_currentSet.m_strafeRightState.speed = dot / speedFactor;
				}
				else if (dot < -1.5f)
				{
					float speedFactor = m_strafeSpeedFactor*transform.localScale.x;
					m_animatedChild.CrossFade(m_currentSet.m_strafeLeftAnimation);
					// dot is negative here, so it is negated to keep the speed positive.
					m_currentSet.m_strafeLeftState.speed = -dot / speedFactor;
				}
				else
				{
					float speedFactor = m_runSpeedFactor*transform.localScale.x;
					m_animatedChild.CrossFade(m_currentSet.m_runAnimation);
					m_currentSet.m_runState.speed = v / speedFactor;
				}
			}
			else
			{
				float speedFactor = m_runSpeedFactor*transform.localScale.x;
				m_animatedChild.CrossFade(m_currentSet.m_runGunDownAnimation);
				m_currentSet.m_runGunDownState.speed = v / speedFactor;
			}
		}
		else
		{
			// At speeds of 0.5 or below, a recent shot shows standing fire and otherwise idle.
			if (m_timeSinceLastShot < 0.2f)
			{
				m_animatedChild.CrossFade(m_currentSet.m_standingFire);
			}
			else
			{
				m_animatedChild.CrossFade(m_currentSet.m_idle);
			}
		}
	}
}
