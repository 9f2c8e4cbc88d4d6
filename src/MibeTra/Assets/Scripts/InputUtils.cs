using UnityEngine;

// Turns screen positions (touches, the mouse) into points on the ground: the XZ plane at height 0, seen through the main camera.
public class InputUtils
{
	public static Vector3 GetMousePositionOnXZPlane()
	{
		return GetScreenPositionOnXZPlane( Input.mousePosition );
	}

	public static Vector3 GetScreenPositionOnXZPlane( Vector3 screenPosition )
	{
		Camera camera = Camera.main;
		if ( camera == null )
		{
			return Vector3.zero;
		}

		Ray ray = camera.ScreenPointToRay( screenPosition );
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;

		// a ray along the plane never meets it: take the point below the eye
		if ( Mathf.Abs( direction.y ) < 0.0001f )
		{
			return new Vector3( origin.x, 0.0f, origin.z );
		}

		float distance = -origin.y / direction.y;
		return origin + direction * distance;
	}
}
