/*
 * Moves the local soldier toward PlayerState's target move position. When the target changes, a
 * sphere cast decides between walking straight there and asking SimplePathRequester for a path,
 * whose result arrives in OnPathAgentRequestSucceeded. Each frame the soldier skips waypoints it
 * can already see past, steers toward the first remaining waypoint, turns toward the look
 * direction, and marks the grid room it stands in as visited.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleAI.Navigation;

[RequireComponent(typeof(Player))]
class LocalPlayerMovement : MonoBehaviour
{
    public float m_runSpeed = 5.0f;
     /// <summary>
     /// The waypoint at index 0 is the current steering target; the path callback overwrites the
     /// list in place.
     /// </summary>
     private List<Vector3> m_wayPoints = new List<Vector3>(128);
    private PlayerState m_playerState = null;
    private bool[] m_roomsVisited = null;
    private Ray m_ray = new Ray();
    private WaypointMarker m_wayPointMarker = null;
    private SimplePathRequester m_pathRequester = null;
    private Vector3 m_lastTargetDirection = Vector3.forward;
    private Vector3 m_lastTargetPosition = Vector3.zero;

    private void Awake()
    {
        m_playerState = gameObject.GetComponent<PlayerState>();
        m_wayPointMarker = gameObject.GetComponent<WaypointMarker>();
        m_pathRequester = gameObject.GetComponent<SimplePathRequester>();
    }

    IEnumerator Start()
    {
        // The visited-room array can only be sized once the grid reports it is ready, so
        // HasVisitedRoom returns false until then.
        while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
        {
            yield return 0;
        }
        m_roomsVisited = new bool[WorldGrid.Instance().GetNumBlocks()];
        for(int i = 0; i < m_roomsVisited.Length; ++i)
        {
            m_roomsVisited[i] = false;
        }
    }

    void OnEnable()
    {
        m_wayPoints.Clear();
        // Records the current position as the last target, so a move target still equal to it does
        // not start a new path.
        m_lastTargetPosition = transform.position;
    }

    void OnDisable()
    {
        m_wayPoints.Clear();
    }

    void Update()
    {
        if (WorldGrid.Instance() == null)
        {
            return;
        }

        // A new route is worked out only when the target moves by more than about 0.32 units
        // (squared distance 0.1).
        if((m_playerState.m_targetMovePosition - m_lastTargetPosition).sqrMagnitude > 0.1f)
        {
            m_wayPoints.Clear();
            m_ray.origin = transform.position;
            Vector3 toOrigin = (m_playerState.m_targetMovePosition - transform.position);
            m_ray.direction = toOrigin;
            // Setting Ray.direction normalizes it, so this dot product equals the distance to the
            // target; for example, a target 3 units east gives 3.
            float distToVase = Vector3.Dot(m_ray.direction, toOrigin);
            // If a 0.25-radius sphere hits something on the way, a pathfinding request is made;
            // otherwise the target becomes the only waypoint and any pending request is cancelled.
            if(Physics.SphereCast(m_ray, 0.25f, distToVase, LayerManager.m_playerMovementLayers))
            {
                RequestPath(m_playerState.m_targetMovePosition);
            }
            else
            {
                m_wayPointMarker.AddMarker(m_playerState.m_targetMovePosition);
                m_wayPoints.Add(m_playerState.m_targetMovePosition);
                m_pathRequester.CancelActiveRequest();
            }
            m_lastTargetPosition = m_playerState.m_targetMovePosition;
            m_lastTargetDirection = Vector3.zero;
        }

        // If a wider 0.45 sphere can reach the second waypoint, the first is dropped; at most one
        // waypoint is skipped per frame.
        if(m_wayPoints.Count > 1)
        {
            m_ray.origin = transform.position;
            Vector3 toOrigin = m_wayPoints[1] - transform.position;
            m_ray.direction = toOrigin;
            float distToVase = Vector3.Dot(m_ray.direction, toOrigin);
            if(!Physics.SphereCast(m_ray, 0.45f, distToVase, LayerManager.m_playerMovementLayers))
            {
                m_wayPoints.RemoveAt(0);
            }
        }

        if(m_wayPoints.Count > 0 && !m_playerState.m_isActuallyPerformingMelee)
        {
            Vector3 toTargetDir = m_wayPoints[0] - transform.position;
            // A waypoint is done when within about 0.32 units or when the direction to it has
            // flipped against last frame's direction. A zero last direction gives a dot of 0, so a
            // reset never pops a waypoint.
            if (toTargetDir.sqrMagnitude < 0.1f || Vector3.Dot(m_lastTargetDirection, toTargetDir) < 0)
            {
                m_wayPoints.RemoveAt(0);
                m_lastTargetDirection = Vector3.zero;
                if (m_wayPoints.Count == 0)
                {
                    m_wayPointMarker.SetMoving(false);
                    return;
                }
                toTargetDir = m_wayPoints[0] - transform.position;
            }

            if (toTargetDir.sqrMagnitude > 0.05f)
            {

                Vector3 targetDir = toTargetDir.normalized;
                // This maps facing to a speed factor from 0.5 to 1. With m_runSpeed 5, facing the
                // waypoint gives 5, facing sideways 3.75, and facing away 2.5.
                float dirDotForwards = (Vector3.Dot(targetDir, transform.forward) + 1.0f) * 0.5f;
                dirDotForwards = 0.5f + 0.5f * dirDotForwards;
                Vector3 velocity = targetDir * (m_runSpeed * dirDotForwards);
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, velocity, 0.5f);
                m_lastTargetDirection = targetDir; 
            }

        }
        else
        {
            // With no waypoint, or during a melee swing, velocity decays to 70% each frame.
            rigidbody.velocity = rigidbody.velocity * 0.7f;
        }

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(m_playerState.m_lookDirection), 15.0f * Time.deltaTime);

        if (m_roomsVisited != null)
        {
            // Marks the room under the soldier as visited when its index is within the array.
            int roomIndex = WorldGrid.Instance().GetRoomIndex(transform.position);
            if (roomIndex < m_roomsVisited.Length)
            {
                m_roomsVisited[roomIndex] = true;
            }
        }
    }

    private bool RequestPath(Vector3 targetPosition)
    {
        // Targets outside any room are refused with an invalid-drop sound, and no request is made.
        if(!WorldGrid.Instance().IsPositionInARoom(targetPosition))
        {
            Debug.Log(targetPosition);
            AudioManager.Instance().OnInvalidSpecialWeaponDrop();
            return false;
        }
        return m_pathRequester.RequestPath(transform.position, targetPosition, 
            new OnPathAgentRequestSucceededCallback(OnPathAgentRequestSucceeded), 
            new OnPathAgentRequestFailedCallback(OnPathAgentRequestFailed));
    }

    public bool HasVisitedRoom(int i)
    {
        // Out-of-range indices, and calls made before the grid is ready, return false.
        if (m_roomsVisited == null || i >= m_roomsVisited.Length || i < 0) 
        { 
            return false; 
        }
        return m_roomsVisited[i];
    }

    public void OnPathAgentRequestSucceeded(IPathTerrain terrain, IPathRequestQuery request)
    {
        // Writes the solved path into m_wayPoints and puts the marker at its last point.
        request.GetSolutionPath(terrain, ref m_wayPoints, false);
        m_wayPointMarker.AddMarker(m_wayPoints[m_wayPoints.Count - 1]);
    }

    public void OnPathAgentRequestFailed()
    {
        m_wayPoints.Clear();
        m_wayPointMarker.SetMoving(false);
    }
}
