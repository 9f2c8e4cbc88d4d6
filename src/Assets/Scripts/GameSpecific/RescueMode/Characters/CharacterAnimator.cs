/*
 * Chooses and plays looping character animations from the rigidbody's velocity and how recently a
 * shot was fired. Awake finds the Animation component and caches the movement AnimationStates in
 * each set. SetAnimationSet picks the set that UpdateAnimation draws from, and OnFiredGun records
 * the shot time that UpdateAnimation reads. While moving, a recent shot selects gun-up run or
 * strafe clips, and otherwise the gun-down run plays, each with its playback speed matched to the
 * movement speed. While still, a brief firing pose or the idle clip plays.
 */
using UnityEngine;

public class CharacterAnimator : MonoBehaviour
{
    public Animation m_animatedChild;
	[System.Serializable]
	public class AnimationSet
	{
		public string m_runAnimation = "Run (gun up)";
		public string m_runGunDownAnimation = "Run (gun down)";
		public string m_strafeLeftAnimation = "Strafe left (gun up)";
		public string m_strafeRightAnimation = "Strafe right (gun up)";

		public string m_idle = "Idle 1 (gun down)";
		
		public string m_standingFire = "Standing firing 1";
		public string m_melee = "Melee_with_rifle";

		/// <summary>
		/// Looks up each movement clip by name so UpdateAnimation can set its playback speed. The
		/// idle and fire clips are only cross-faded, so no state is cached for them.
		/// </summary>
		public void Init(Animation animatedChild)
		{
			m_runState = animatedChild[m_runAnimation];
			m_runGunDownState = animatedChild[m_runGunDownAnimation];
			m_strafeLeftState = animatedChild[m_strafeLeftAnimation];
			m_strafeRightState = animatedChild[m_strafeRightAnimation];
		}

        public AnimationState m_runState { get; set; }
        public AnimationState m_strafeLeftState { get; set; }
        public AnimationState m_strafeRightState { get; set; }
        public AnimationState m_runGunDownState { get; set; }

	};

	public enum eSetType
	{
		TWO_HANDED_GUN,
		HAND_GUN
	};

    /// <summary>
    /// Indexed by eSetType cast to int, so element 0 is the two-handed set and element 1 the
    /// handgun set. Awake initialises both.
    /// </summary>
    public AnimationSet[] m_animationSets = new AnimationSet[2];
    private AnimationSet m_currentSet;

    private Rigidbody m_rigidBody;

	public float m_runSpeedFactor = 5.0f;
	public float m_strafeSpeedFactor = 5.0f;

	/// <summary>
	/// Starts far in the past so neither the one-second nor the 0.2-second shot window is open
	/// before the first shot.
	/// </summary>
	private float m_timeOfLastShot = -1000.0f;

	void Awake()
	{
		m_rigidBody = rigidbody;

        if (m_animatedChild == null)
        {
            m_animatedChild = gameObject.GetComponentInChildren<Animation>();
        }

        m_animationSets[0].Init(m_animatedChild);
        m_animationSets[1].Init(m_animatedChild);
        m_currentSet = m_animationSets[0];
	}

    public void SetAnimationSet(eSetType type)
    {
        m_currentSet = m_animationSets[(int)type];
    }

	public void OnFiredGun()
	{
		m_timeOfLastShot = Time.time;
	}

	public void OnMelee() 
	{
        Debug.LogWarning("Melee needs implementing");
	}

	public void UpdateAnimation()
	{
		float speed = m_rigidBody.velocity.magnitude;
		
		float timeSinceShot = Time.time - m_timeOfLastShot;
		if( speed > 0.025f )
		{
			// work out forward and right component
			float forwardSpeedComponent = Vector3.Dot( transform.forward, m_rigidBody.velocity );
			float rightSpeedComponent = Vector3.Dot( transform.right, m_rigidBody.velocity );


			if( timeSinceShot < 1.0f )
			{
				// work out if we are strafing at shooting
				if( Mathf.Abs( rightSpeedComponent )*2 > Mathf.Abs( forwardSpeedComponent ) )
				{
					if( rightSpeedComponent > 0.0f )
					{
						// Clip speed is the ground speed at which the clip plays at 1x, scaled by
						// the object's x scale. With factor 5, scale 1 and sideways speed 2.5, the
						// clip plays at 0.5.
						float clipSpeed = m_strafeSpeedFactor*transform.localScale.x;
                        m_animatedChild.CrossFade(m_currentSet.m_strafeRightAnimation);
                        m_currentSet.m_strafeRightState.speed = rightSpeedComponent / clipSpeed;
                    }
					else
					{
						float clipSpeed = m_strafeSpeedFactor*transform.localScale.x;
                        m_animatedChild.CrossFade(m_currentSet.m_strafeLeftAnimation);
                        m_currentSet.m_strafeLeftState.speed = -rightSpeedComponent / clipSpeed;
					}


				}
				else
				{
					float clipSpeed = m_runSpeedFactor*transform.localScale.x;
                    m_animatedChild.CrossFade(m_currentSet.m_runAnimation);
                    m_currentSet.m_runState.speed = forwardSpeedComponent / clipSpeed;
				}
				
			}
			else
			{
				float clipSpeed = m_runSpeedFactor*transform.localScale.x;
                m_animatedChild.CrossFade(m_currentSet.m_runGunDownAnimation);
                m_currentSet.m_runGunDownState.speed = forwardSpeedComponent / clipSpeed;
			}
		}
		else
		{
			if( timeSinceShot < 0.2f )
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
