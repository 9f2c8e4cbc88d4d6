/*
 * Adds detours to a CharacterSteering path when the next waypoint is out of sight. Each frame it
 * first waits until the world grid's simple path is complete and no request is pending. If the
 * line of sight to the next waypoint is then blocked, it requests a path from the current position
 * to that waypoint. A successful result is placed ahead of the existing waypoints.
 */
using UnityEngine;
using SimpleAI.Navigation;

public class CharacterSteeringStrictPath : MonoBehaviour
{
    private CharacterSteering m_steering;

    SimplePathRequester m_pathRequester;

    void Start()
    {
        m_steering = gameObject.GetComponent<CharacterSteering>();
        m_pathRequester = gameObject.AddComponent<SimplePathRequester>();
    }

    void Update()
    {
        if (!WorldGrid.Instance().IsSimplePathComplete())
        {
            return;
        }

        if (m_steering.HasTarget() && !m_pathRequester.IsRequestActive())
        {
            if (!m_steering.CanSeeNextWayPoint())
            {
                m_pathRequester.RequestPath(transform.position, m_steering.GetNextWayPointPosition(), new OnPathAgentRequestSucceededCallback(OnPathAgentRequestSucceeded), new OnPathAgentRequestFailedCallback(OnPathAgentRequestFailed));
            }
        }
    }

    public void OnPathAgentRequestSucceeded( IPathTerrain terrain , IPathRequestQuery request )
    {
        Vector3[] points = request.GetSolutionPath( terrain );
        m_steering.AddWayPointsToStart( points );
    }

    public void OnPathAgentRequestFailed()
    {
        Debug.LogWarning("Civilian cant find a path, he's probably close too a wall or something gay like that - " + name);
    }
}
