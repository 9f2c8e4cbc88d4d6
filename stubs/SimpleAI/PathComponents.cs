// Stand-in for SimpleAI navigation (grid path finding): the grid component of a level and the component that asks it for paths.
using UnityEngine;
using SimpleAI.Navigation;

public class PathGridComponent : MonoBehaviour
{
	public int m_numberOfRows = 10;
	public int m_numberOfColumns = 10;
	public float m_cellSize = 1f;

	PathGrid m_grid;

	// Made on first use, from the object's position and the inspector values.
	public PathGrid PathGrid
	{
		get
		{
			if (m_grid == null)
			{
				m_grid = new PathGrid(transform.position, m_numberOfRows, m_numberOfColumns, m_cellSize);
			}
			return m_grid;
		}
	}
}

// Asks the level's path grid for one path at a time; the answer comes on the next frame through one of the callbacks.
public class SimplePathRequester : MonoBehaviour
{
	PathRequest m_request;
	PathGrid m_terrain;
	OnPathAgentRequestSucceededCallback m_onSucceeded;
	OnPathAgentRequestFailedCallback m_onFailed;

	public bool IsRequestActive()
	{
		return m_request != null;
	}

	public void CancelActiveRequest()
	{
		m_request = null;
		m_onSucceeded = null;
		m_onFailed = null;
	}

	public bool RequestPath(Vector3 start, Vector3 goal, OnPathAgentRequestSucceededCallback onSucceeded, OnPathAgentRequestFailedCallback onFailed)
	{
		if (m_request != null)
		{
			return false;
		}
		PathGridComponent gridComponent = FindObjectOfType(typeof(PathGridComponent)) as PathGridComponent;
		if (gridComponent == null)
		{
			return false;
		}
		m_terrain = gridComponent.PathGrid;
		m_request = new PathRequest(start, goal);
		m_onSucceeded = onSucceeded;
		m_onFailed = onFailed;
		return true;
	}

	void Update()
	{
		if (m_request == null)
		{
			return;
		}
		PathRequest request = m_request;
		OnPathAgentRequestSucceededCallback onSucceeded = m_onSucceeded;
		OnPathAgentRequestFailedCallback onFailed = m_onFailed;
		CancelActiveRequest();
		if (request.Solve(m_terrain))
		{
			if (onSucceeded != null)
			{
				onSucceeded(m_terrain, request);
			}
		}
		else if (onFailed != null)
		{
			onFailed();
		}
	}
}
