/*
 * Controls a droid that the player steers by dragging a path out from it on the touch screen.
 * Touch callbacks registered with PlayerControls build the path on a PhysicalPathFollower. Clear
 * straight segments are added directly, and blocked ones go to a SimplePathRequester whose result
 * AppendPath prunes and caps. Update tracks the distance actually travelled, and the drawn plus
 * travelled distance is held to m_maxDistance. Gun, base, attackability and path following stay
 * off from Start until OnDeployed switches them on.
 */
using UnityEngine;

internal class DroidPlacement : MonoBehaviour
{
    private enum eIconState
    {
        INACTIVE,
        ACTIVE,
        ALL_DISABLED
    }

    /// <summary>
    /// Path speed used while the gun is not firing; while it fires Update overrides it with 0.75.
    /// </summary>
    public float m_speed;
    /// <summary>
    /// Budget shared by distance already travelled and distance of the path still drawn.
    /// </summary>
    public float m_maxDistance = 50f;
    public GameObject m_activeIcon;
    public GameObject m_inactiveIcon;

    private DroidGun m_gun;
    private DroidBase m_base;
    private CanBeAttackedByEnemy m_canBeAttacked;
    private PhysicalPathFollower m_pathFollower;

    private Vector3 m_currentWorldTouchPosition = Vector3.zero;
    private Vector3 m_lastPosition = Vector3.zero;
    /// <summary>
    /// Reset at each new touch and recomputed over the whole path in AppendPath.
    /// </summary>
    private float m_distanceDrawn;
    /// <summary>
    /// Only ever grows, so the droid's remaining range shrinks for good.
    /// </summary>
    private float m_distanceMoved;
    private Ray m_ray;
    private SimplePathRequester m_pathRequester;
    private bool m_isDrawingPath;
    private AudioSource m_sound;
    private eIconState m_iconState;

    void Start() 
    {
        m_gun = gameObject.GetComponentInChildren<DroidGun>();
        m_gun.gameObject.active = false;

        m_base = gameObject.GetComponentInChildren<DroidBase>();
        m_base.gameObject.active = false;

        m_canBeAttacked = gameObject.GetComponentInChildren<CanBeAttackedByEnemy>();
        m_canBeAttacked.enabled = false;
        
        m_pathFollower = gameObject.GetComponent<PhysicalPathFollower>();
        m_pathFollower.enabled = false;
        
        m_sound = gameObject.GetComponent<AudioSource>();
    }

    void Awake()
    {
        m_pathFollower = gameObject.GetComponent<PhysicalPathFollower>();
        // Added in Awake so a requester exists before any touch callback can use it.
        m_pathRequester = gameObject.AddComponent<SimplePathRequester>();
    }

    private void OnEnable()
    {
        if (PlayerControls.Instance() != null)
		{
			// RemoveActor in OnDisable builds new delegates from the same methods; C# delegate
			// equality compares target and method, so they match these.
			PlayerControls.Instance().AddActor( new BidForScreenTouchCallback(BidForScreenTouchCallback), new BeginScreenTouchCallback(BeginScreenTouchCallback), new UpdateScreenTouchCallback(UpdateScreenTouchCallback), new EndScreenTouchCallback(EndScreenTouchCallback) );
		}

        // Matches m_iconState's default of INACTIVE, the enum's first value.
        m_activeIcon.SetActiveRecursively(false);
        m_inactiveIcon.SetActiveRecursively(true);
    }

    void OnKilled(bool causedByPlayer)
    {
        // Being killed is handled like being disabled, so the droid stops taking touches.
        OnDisable();
    }

    private void OnDisable()
    {
        GameObjectUtils.EnableRecursive(transform, false);
        
        if (PlayerControls.Instance() != null)
		{
			PlayerControls.Instance().RemoveActor(new BidForScreenTouchCallback(BidForScreenTouchCallback), new BeginScreenTouchCallback(BeginScreenTouchCallback), new UpdateScreenTouchCallback(UpdateScreenTouchCallback), new EndScreenTouchCallback(EndScreenTouchCallback));		
		}
    }

    void OnDeployed()
    {
        m_gun.gameObject.active = true;
        m_base.gameObject.active = true;
        m_canBeAttacked.enabled = true;
        m_pathFollower.enabled = true;
        // Resetting here stops the first Update from counting the jump from spawn to the deploy
        // point as distance moved.
        m_lastPosition = transform.position;
    }

    void Update() 
    {
        // Squared threshold 0.2 means a speed of about 0.45 units per second.
        if( rigidbody.velocity.sqrMagnitude > 0.2f )
        {   
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rigidbody.velocity), .1f);
            if (!m_sound.isPlaying)
            {
                m_sound.volume = AudioManager.Instance().GetMasterSFXVolume();
                m_sound.Play();
            }

            // Each frame adds at most 1 unit, so a sudden large jump in position barely uses up
            // the budget.
            m_distanceMoved += Mathf.Min((m_lastPosition - transform.position).magnitude , 1f );
            m_lastPosition = transform.position;
        }
        else if(m_sound.isPlaying)
        {
            m_sound.Stop();
        }

        if(m_gun.IsFiring())
        {
            m_pathFollower.m_speed = 0.75f;
        }
        else
        {
            m_pathFollower.m_speed = m_speed;
        }

        if (m_canBeAttacked.enabled)
        {
            // Once ammo reaches zero this turns off, and the guard keeps it off even if ammo
            // returns.
            m_canBeAttacked.enabled = ( m_gun.GetAmmo() > 0 );
        }

        // With the default 50 this fires at 49 units moved, and ALL_DISABLED is never left again.
        if (m_iconState != eIconState.ALL_DISABLED && m_distanceMoved >= ( m_maxDistance - 1f ))
        { 
            m_activeIcon.SetActiveRecursively(false);
            m_inactiveIcon.SetActiveRecursively(false);
            m_iconState = eIconState.ALL_DISABLED;
        }

        // Shows the active icon only while a path is being dragged.
        if (m_iconState == eIconState.INACTIVE)
        {
            if (IsDragging())
            {
                m_activeIcon.SetActiveRecursively(true);
                m_inactiveIcon.SetActiveRecursively(false);
                m_iconState = eIconState.ACTIVE;
            }
        } 
        else if (m_iconState == eIconState.ACTIVE)
        {
            if (!IsDragging())
            {
                m_activeIcon.SetActiveRecursively(false);
                m_inactiveIcon.SetActiveRecursively(true);
                m_iconState = eIconState.INACTIVE;
            }
        }
    }

    public bool IsDragging()
    {
        return m_isDrawingPath;
    }

    public Vector3 GetCurrentTouchPosition()
    {
        return m_currentWorldTouchPosition;
    }

    
    private float BidForScreenTouchCallback( Vector2 screenPosition )
    {
        // Uses the same threshold as the icon hiding, so a droid with no icons never wins a touch.
        if( m_distanceMoved >= ( m_maxDistance - 1f ))
        {
            return -1f;
        }

        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane( screenPosition );

        // We bid high if the screen touch was near the droid, otherwise we decline
        if( (transform.position - m_currentWorldTouchPosition).sqrMagnitude < 2.25f )
        {
            return 1f;
        }
        else
        {
            return -1f;
        }
    }
    private void BeginScreenTouchCallback( Vector2 screenPosition )
    {
        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane( screenPosition );
        
        m_isDrawingPath = true;
        // A new drag throws away the old path and pauses following until the touch ends.
        m_pathFollower.Clear();
        m_pathFollower.FollowPath(false);
        m_distanceDrawn = 0f;
    }
    private void UpdateScreenTouchCallback( Vector2 screenPosition )
    {
        if (m_distanceDrawn + m_distanceMoved >= m_maxDistance)
        {
            return;
        }

        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane( screenPosition );

        Vector3 lastPathPosition;
        
        // New segments extend from the last path node, or from the droid when the path is empty.
        if(m_pathFollower.GetNumPathNodes() != 0)
        {
            lastPathPosition = m_pathFollower.GetLastPathPoint();
        }
        else
        {
            lastPathPosition = transform.position; 
        }
            
        Vector3 direction = m_currentWorldTouchPosition - lastPathPosition;
        
        // Only one path request runs at a time, and a point is added only once the touch is more
        // than 1 unit from the path end.
        if (!m_pathRequester.IsRequestActive() && (direction.sqrMagnitude > 1f))
        {
            // A vertical sphere cast from 20 units above checks that the touch point itself is
            // free of blocking geometry.
            m_ray.origin = m_currentWorldTouchPosition + Vector3.up * 20f;
            m_ray.direction = Vector3.down;

            if (!Physics.SphereCast( m_ray, 0.5f, 40f, LayerManager.m_playerMovementLayers ) &&
                WorldGrid.Instance().IsPositionInARoom( m_currentWorldTouchPosition ))
            {
                // Unity normalises Ray.direction, so the dot product below gives the segment's
                // length. For example, (3,0,4) gives 5.
                m_ray.direction = direction;
                // The ray starts 0.5 units behind the path end, so the cast length has 0.5 added.
                m_ray.origin = lastPathPosition - m_ray.direction * 0.5f;

                float length = Vector3.Dot( m_ray.direction, direction );

                if (Physics.SphereCast( m_ray, 0.5f, length + 0.5f, LayerManager.m_playerMovementLayers ))
                {
                    // A blocked segment is routed by the pathfinder; the result arrives in
                    // AppendPath.
                    m_pathRequester.RequestPath( lastPathPosition, m_currentWorldTouchPosition, AppendPath, PathFailed );
                }
                else
                {
                    m_pathFollower.AddPathNode( m_currentWorldTouchPosition );
                    m_distanceDrawn += length;
                }
            }
        }
    }
    private void EndScreenTouchCallback( Vector2 screenPosition )
    {
        m_isDrawingPath = false;
        // The droid starts moving along the drawn path only once the finger is lifted.
        m_pathFollower.FollowPath(true);
    }

    private void AppendPath(SimpleAI.Navigation.IPathTerrain terrain, SimpleAI.Navigation.IPathRequestQuery request)
    {
        // Put the solution path onto the end of the existing path, noting where the new
        // path starts
        System.Collections.Generic.List<Vector3> pathList = m_pathFollower.GetNodesList();
        // Remembers where the new nodes begin so only they are pruned.
        int start = pathList.Count;
        request.GetSolutionPath( terrain, ref pathList, true );

        // Prune unneccessary nodes ( some of the navmesh paths include points we dont need because world grid is constrained to right angles )
        // We also check for safe paths here.
        int i = start;
        // Node i+1 is dropped when node i can see node i+2. For example, with A,B,C,D and A to C
        // clear, B goes and A to D is tested next.
        while (i < pathList.Count - 2)
        {
            Vector3 direction = pathList[i + 2] - pathList[i];
            m_ray.direction = direction;
            m_ray.origin = pathList[i] - m_ray.direction * 0.5f;                            
            float nodeDistance = Vector3.Dot( m_ray.direction, direction ) + 0.5f;

            if (Physics.SphereCast( m_ray, 0.5f, nodeDistance, LayerManager.m_playerMovementLayers ) || 
                Physics.Raycast( m_ray, nodeDistance, LayerManager.m_playerMovementLayers ))
            {
                ++i;
            }
            else
            {
                pathList.RemoveAt(i+1);
            }
        }

        Vector3 currentPos = transform.position;
        // The drawn distance is rebuilt from the droid's position over every node, old and new.
        m_distanceDrawn = 0f;
        
        for (int n = 0; n < pathList.Count; ++n)
        {
            Vector3 previousPos = currentPos;
            m_distanceDrawn += (pathList[n] - currentPos).magnitude;
            currentPos = pathList[n];
            
            // Now we need to cap the path distance to the max distance
            if (m_distanceDrawn + m_distanceMoved > m_maxDistance)
            {
                // Example: moved 10, max 50, drawn total reaching 43 on a 5-unit segment gives 53,
                // so the node is pulled back 3 units and all later nodes removed, which ends the
                // loop.
                float overshoot = (m_distanceDrawn + m_distanceMoved) - m_maxDistance;
                Vector3 overshootDir = ( pathList[n] - previousPos ).normalized;
                pathList[n] -= overshootDir * overshoot;

                while( n + 1 < pathList.Count )
                {
                    pathList.RemoveAt( n + 1 );
                }
            }
        }
    }

    /// <summary>
    /// A failed request leaves the path as it was, so that drag step is simply ignored.
    /// </summary>
    private void PathFailed()
    {
    }
}
