/*
 * PhysicalPathInputDragUtil adds a PhysicalPathFollower to a given object and feeds it nodes from
 * screen input projected onto the XZ plane. It also offers a screen-space hit test for picking the
 * object. Init must run first, because the other methods use the follower it creates.
 */
using UnityEngine;

public class PhysicalPathInputDrag : MonoBehaviour 
{
}

public class PhysicalPathInputDragUtil 
{
	PhysicalPathFollower	m_path;

	public void Init( GameObject gameObject )
	{
		m_path = gameObject.AddComponent<PhysicalPathFollower>();
	}

	public bool IsSelectingObject( Vector3 inputScreenPosition, Vector3 objectPosition )
	{
		// Compares Input.mousePosition with the object's projected screen point, with depth
		// zeroed; a hit is within 32 pixels.
		Vector3 screenPosAsPoint = Camera.mainCamera.WorldToScreenPoint(objectPosition);
		screenPosAsPoint.z = 0.0f;

		Vector3 mousePosAsPoint = Input.mousePosition;

		Vector3 diffAsPoints = screenPosAsPoint - mousePosAsPoint;
		float diffSqr = diffAsPoints.sqrMagnitude;
		if (  diffSqr < 32f*32f )
			return true;

		return false;
	}

	public void ClearPath()
	{
		m_path.Clear();
	}
	
	public void AddNodeFromScreenInput( Vector3 inputScreenPosition, Vector3 objectPosition )
	{
		// Get the mouse position in XZ terms
		Vector3 nodePosition = InputUtils.GetScreenPositionOnXZPlane( inputScreenPosition );

	    // Only add a point if we have moved sufficiently from the last point
	    Vector3	lastPosition;
		if(m_path.GetNumPathNodes() != 0)
	        lastPosition = m_path.GetLastPathPoint();
	    else
			lastPosition = objectPosition;			

		// A new node must be more than the square root of 10, about 3.16 units, from the last
		// node, or from the object when the path is empty.
		if ((lastPosition - nodePosition).sqrMagnitude > 10f)
			m_path.AddPathNode(nodePosition);		
	}
}
