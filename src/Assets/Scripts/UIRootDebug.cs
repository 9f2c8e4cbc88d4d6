/*
 * Draws an editor gizmo rectangle centred on the object in its local space, baseHeight tall and as
 * wide as the aspectX:aspectY ratio gives. For example, the defaults of 600 and 3:2 give a 900 by
 * 600 box.
 */
using UnityEngine;

public class UIRootDebug : MonoBehaviour
{
	public int aspectX = 3;
	public int aspectY = 2;
	public int baseHeight = 600;

	void OnDrawGizmos()
	{
		Vector3 extents = new Vector3(baseHeight * ((float)aspectX / (float)aspectY) * 0.5f, baseHeight * 0.5f, 0.1f);

		Gizmos.color = Color.white;

		Vector3 tl = new Vector3(-extents.x, extents.y, 0);
		Vector3 tr = new Vector3(extents.x, extents.y, 0);
		Vector3 bl = new Vector3(-extents.x, -extents.y, 0);
		Vector3 br = new Vector3(extents.x, -extents.y, 0);

		tl = transform.TransformPoint(tl);
		tr = transform.TransformPoint(tr);
		bl = transform.TransformPoint(bl);
		br = transform.TransformPoint(br);

		Gizmos.DrawLine(tl, tr);
		Gizmos.DrawLine(bl, br);
		Gizmos.DrawLine(tl, bl);
		Gizmos.DrawLine(tr, br);
	}
}
