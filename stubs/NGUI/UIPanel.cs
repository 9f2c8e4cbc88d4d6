// Stand-in for NGUI (Tasharen UI kit): UIPanel keeps its clip rectangle; UIDraggablePanel measures the widgets it scrolls.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Centre (x, y) and size (z, w) of the clipped area in the panel's own space.
	public Vector4 clipRange = Vector4.zero;

	// How far a rectangle (min..max, panel space) must move to lie inside the clip area, or to cover it when larger.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector2 areaMin = new Vector2(clipRange.x - clipRange.z * 0.5f, clipRange.y - clipRange.w * 0.5f);
		Vector2 areaMax = new Vector2(clipRange.x + clipRange.z * 0.5f, clipRange.y + clipRange.w * 0.5f);
		return new Vector3(NGUIMath.ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x), NGUIMath.ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y), 0f);
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	Bounds mBounds;
	bool mCalculatedBounds = false;

	// Bounds of the child widgets in the panel's own space.
	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.WidgetBounds(transform, transform);
			}
			return mBounds;
		}
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds)
		{
			mCalculatedBounds = false;
		}
	}
}
