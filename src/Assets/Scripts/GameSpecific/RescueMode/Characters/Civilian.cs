/*
 * Drives a rescuable civilian: it waits still until it spots the player by raycast or is ordered
 * onto a path, then follows through CharacterFollowObject, and it can be sent to a point to crouch
 * and fix an object. Awake wires the sibling components and leaves attack and door opening
 * disabled until following starts. Update moves between behaviour states, and UpdateAnimation
 * picks the idle, run or fixing clip from rigidbody speed while m_animState records the clip last
 * chosen. On death, a DeathBehaviour on the animated child plays a randomly chosen clip.
 */
using UnityEngine;
using SimpleAI.Navigation;
using System;

public class Civilian : MonoBehaviour 
{
    /// <summary>
    /// Scales forward speed into run clip playback speed; for example, 3 units per second forward
    /// plays the run clip at 0.99 speed.
    /// </summary>
    public float m_runSpeedToAnimationFactor = 0.33f;

	/// <summary>
	/// Awake sets the first entry as the default, and OnKilled picks one at random.
	/// </summary>
	private string[] m_deathAnimations = new string[]
	{ 
		"Die forward", 
		"Die backwards"
	};

	/// <summary>
	/// Records which clip was last requested, separate from the behaviour state in eState.
	/// </summary>
	enum eAnimState
	{
		IDLE,
		FOLLOWING,
		FIXING
	};


    enum eState
    {
        STILL,
        FOLLOWING_TRANSFORM,
        FIXING_OBJECT
    };

    
    private Vector3 m_objectToFixPosition = Vector3.zero;
    private Vector3 m_objectToFixLookAtPosition = Vector3.zero;

    /// <summary>
    /// Start makes this true only while rescue mode has been played fewer than 3 times, and the
    /// first camera pan clears it.
    /// </summary>
    private bool m_lookAtCivilianWhenNextSpotted = true;

    private eState m_state;
    private Vector3 m_targetPosition;
    private CharacterFollowObject m_followObjectComponent;

    private CanBeAttackedByEnemy m_canBeAttackedByEnemy;

    private eAnimState m_animState;
	private Animation m_animation;
	private AnimationState m_runState;
	private DeathBehaviour m_deathBehaviour;

	private bool m_hasBeenSeen = false;

	/// <summary>
	/// Path following and transform following share FOLLOWING_TRANSFORM, so this flag keeps Update
	/// from dropping back to STILL when there is no followed object.
	/// </summary>
	private bool m_followingPath = false;

    /// <summary>
    /// Shared by every civilian; CheckForVisiblePlayer overwrites its origin and direction on each
    /// call.
    /// </summary>
    static private Ray ray = new Ray();

    void Awake()
    {
        m_followObjectComponent = gameObject.GetComponent<CharacterFollowObject>();

        m_canBeAttackedByEnemy = gameObject.GetComponent<CanBeAttackedByEnemy>();
        m_canBeAttackedByEnemy.enabled = false;
        // Lerps from 1.0 at progression 0 to 0.7 at progression 1, so progression 0.5 multiplies
        // the existing scale by 0.85.
        m_canBeAttackedByEnemy.m_damageScale *= Mathf.Lerp( 1.0f , 0.7f , InGameProgressionData.Instance().GetNormalisedProgressionLevel() );

        CanOpenDoors openDoors = gameObject.GetComponent<CanOpenDoors>();
        openDoors.enabled = false;

		m_animation = gameObject.GetComponentInChildren<Animation>();
        m_animState = eAnimState.FOLLOWING;
        // m_state still holds its default value STILL here, so IsFollowing is false and the idle
        // case chooses the Waving clip.
        SwitchAnimation(eAnimState.IDLE);
		// Cached so UpdateAnimation can set the run playback speed every frame.
		m_runState = m_animation["Run (no gun)"];

		RelayVisibilityMessages visibility = GameObjectUtils.AddRelayVisibilityComponent( gameObject );
		visibility.m_visibleCallbacks.Add( OnBecameVisible );

		// The DeathBehaviour sits on the animated child and holds the owner and the clip, which
		// lets OnKilled deactivate the root first.
		m_deathBehaviour = (m_animation.gameObject.AddComponent<DeathBehaviour>());
		m_deathBehaviour.m_animatedChild = m_animation;
		m_deathBehaviour.m_owner = gameObject;
		m_deathBehaviour.m_animationName = m_deathAnimations[0];
    }

    void Start()
    {    
		RelayVisibilityMessages visibility = gameObject.GetComponentInChildren<RelayVisibilityMessages>();
		visibility.m_visibleCallbacks.Add( OnBecameVisible );

        m_lookAtCivilianWhenNextSpotted = PlayerData15.Instance().GetNumPlays(eMode.RESCUE) < 3;
    }

    void OnEnable()
    {
        SwitchAnimation(eAnimState.IDLE);
    }

	void OnKilled( bool causedByPlayer )
	{
		gameObject.active = false;
		// The integer overload of Range excludes its upper bound, so the index is 0 or 1.
		m_deathBehaviour.m_animationName = m_deathAnimations[UnityEngine.Random.Range(0,m_deathAnimations.Length)];
		m_deathBehaviour.StartDeathSequence();
    }

    public bool IsDead()
    {
        return m_canBeAttackedByEnemy.IsDead();
    }

    public void FollowObject( Transform player )
    {
        m_followObjectComponent.FollowObject( player );
        m_followingPath = false;
		m_followObjectComponent.GetSteering().LookInVelocityDirection();
        m_state = eState.FOLLOWING_TRANSFORM;

        // Being attacked and opening doors both stay off from Awake until the civilian starts
        // following.
        m_canBeAttackedByEnemy.enabled = true;
        CanOpenDoors openDoors = gameObject.GetComponent<CanOpenDoors>();
        openDoors.enabled = true;
    }

	public void FollowPath()
    {
		// Drops any followed transform; with m_followingPath set, Update no longer reverts to
		// STILL.
		m_followObjectComponent.StopFollowing();
		m_followingPath = true;
		m_followObjectComponent.GetSteering().LookInVelocityDirection();
        m_state = eState.FOLLOWING_TRANSFORM;

        m_canBeAttackedByEnemy.enabled = true;
        CanOpenDoors openDoors = gameObject.GetComponent<CanOpenDoors>();
        openDoors.enabled = true;
    }

    public void FixObject( Transform objectToFix , Vector3 pointToFix)
    {
        // pointToFix is where the civilian stands, and the object's position is what it faces on
        // arrival, which Update handles.
        m_state = eState.FIXING_OBJECT;
        m_followObjectComponent.SetTargetPosition( pointToFix );
        m_objectToFixPosition = pointToFix;
        m_objectToFixLookAtPosition = objectToFix.transform.position;
    }

	public bool IsFollowingObject( Transform obj )
	{
		
		// Returns false when nothing is being followed.
		return m_followObjectComponent.m_objectToFollow != null && m_followObjectComponent.m_objectToFollow.gameObject == obj.gameObject;
	}

	public Transform GetFollowObject()
	{
		
		return m_followObjectComponent.m_objectToFollow;
	}
	
    public bool IsFollowing()
    {
        return m_state == eState.FOLLOWING_TRANSFORM;
    }

	public bool HasBeenSeen()
	{
		return m_hasBeenSeen;
	}

    public bool CheckForVisiblePlayer(Transform playerTransform)
    {
        Vector3 playerPosition = playerTransform.position;
        Vector3 direction = playerPosition-transform.position;
        ray.origin = transform.position;
        ray.direction = direction;

        RaycastHit hitInfo;
		// The ray reaches 10 units and must hit the player's own collider first; any other
		// collider on the sight layers blocks it. A hit also starts following as a side effect.
		if(Physics.Raycast( ray , out hitInfo , 10.0f , (int)LayerManager.m_civilianSightLayers ))
        {
			if(hitInfo.collider.gameObject == playerTransform.gameObject)
			{
	            FollowObject( playerTransform );
				return true;
			}
		}

		return false;
    }

	public void TestForCameraPan( Vector3 playerPosition , string message )
	{
		// Panning needs at least 15 seconds since level load and 5 seconds since the view camera
		// was last used. The distance test compares squared values, so under 15 units means below
		// 225.
		if( Time.timeSinceLevelLoad > 15.0f && ViewObjectCamera.Instance().GetTimeSinceLastUsed() > 5.0f )
		{
			const float minDist = 15.0f;
			if((playerPosition-transform.position).sqrMagnitude < minDist*minDist)
			{
				m_hasBeenSeen = true;

				if( m_lookAtCivilianWhenNextSpotted )
				{
                    HintBar.Instance().ShowHelp(message, 5.0f);
					ViewObjectCamera.Instance().ViewObject( gameObject );
					m_lookAtCivilianWhenNextSpotted = false;
				}
			}
		}
	}

    public void OptimiseFollowPath()
    {
        m_followObjectComponent.OptimisePath(LayerManager.m_solidWorldLayers);
    }

	public void Update()
	{
        if (m_state != eState.STILL)
        {
            UpdateAnimation();
        }

        // Unity's null check also catches a followed object that has been destroyed.
        if (m_state == eState.FOLLOWING_TRANSFORM && !m_followingPath && !m_followObjectComponent.m_objectToFollow )
        {
            m_state = eState.STILL;
        }

        if( m_state == eState.FIXING_OBJECT )
        {
            // A squared distance of 0.5 is about 0.71 units; farther than that, the target is
            // re-issued each frame.
            if( (transform.position-m_objectToFixPosition).sqrMagnitude > 0.5f )
            {
                m_followObjectComponent.SetTargetPosition( m_objectToFixPosition );
                m_followObjectComponent.GetSteering().LookInVelocityDirection();
            }
            else
            {
                m_followObjectComponent.GetSteering().LookAtPoint( m_objectToFixLookAtPosition );
            }
        }
	}

    void SwitchAnimation(eAnimState animState)
    {
        m_animState = animState;

        switch( m_animState )
        {
            case eAnimState.IDLE:
            {
                if (IsFollowing())
                {
                    // Range returns 0 or 1, so the two idle clips are equally likely.
                    switch (UnityEngine.Random.Range(0, 2))
                    {
                        case 0:
                        {
                            m_animation.CrossFade("Idle 1 (no gun)");
                        }
                        break;

                        case 1:
                        {
                            m_animation.CrossFade("Idle 2 (no gun)");
                        }
                        break;
                    }
                }
                else
                {
                    m_animation.CrossFade("Waving");
                }
            }
            break;
            case eAnimState.FOLLOWING:
            {
                m_animation.CrossFade( "Run (no gun)" );
            }
            break;
            // FIXING and any unlisted value both fall through to the crouch clip.
            case eAnimState.FIXING:
            default:
            {
                m_animation.CrossFade( "Crouch Fixing" );
            }
            break;
        }
    }

    void UpdateAnimation()
    {
        // A squared speed of 0.2 is about 0.45 units per second. While fixing, the FIXING switch
        // is re-issued every slow frame, while IDLE is only switched once.
        if( rigidbody.velocity.sqrMagnitude < 0.2f )
        {
            if( m_state == eState.FIXING_OBJECT )
            {
                SwitchAnimation(eAnimState.FIXING);
            }
            else if( m_animState != eAnimState.IDLE )
            {
                SwitchAnimation( eAnimState.IDLE);
            }
        }
        else
        {
            if( m_animState != eAnimState.FOLLOWING )
            {
                SwitchAnimation( eAnimState.FOLLOWING );
            }

            // The dot product uses only forward velocity, so moving backwards gives a negative
            // speed and plays the run clip in reverse.
            m_runState.speed = Vector3.Dot( transform.forward , rigidbody.velocity )*m_runSpeedToAnimationFactor;
        }
    }

	void OnBecameVisible()
	{
		// if a civilian is idle then look at him
		if( m_state == eState.STILL)
		{
			// When the civilian is idle, this turns it toward the camera's position with the
			// height zeroed.
			PlayerCamera player = PlayerCamera.Instance();
			if(player != null)
			{
				Vector3 position = player.transform.position;
				position.y = 0;
				transform.rotation = Quaternion.LookRotation( position-transform.position);
			}
			else
			{
                Debug.LogWarning("ERROR: Civilian.OnBecameVisible() - PlayerCamera is NULL");
			}
		}
	}
}
