// Stand-in for NGUI (Tasharen UI kit): the helper maths and tools. A widget covers the unit square around its origin in its own space.
using UnityEngine;

public static class NGUITools
{
	// The first enabled camera that draws the given layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam != null && cam.enabled && (cam.cullingMask & layerMask) != 0)
			{
				return cam;
			}
		}
		return null;
	}
}

public static class NGUIMath
{
	static readonly Vector3[] s_corners =
	{
		new Vector3(-0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f), new Vector3(0.5f, -0.5f, 0f)
	};

	// World-space bounds of all widgets under trans.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return WidgetBounds(trans, null);
	}

	// Bounds of all widgets under trans, in space's local space (world space when null).
	internal static Bounds WidgetBounds(Transform trans, Transform space)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			return new Bounds((space != null) ? space.InverseTransformPoint(trans.position) : trans.position, Vector3.zero);
		}
		bool first = true;
		Bounds b = new Bounds();
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in s_corners)
			{
				Vector3 p = w.transform.TransformPoint(corner);
				if (space != null)
				{
					p = space.InverseTransformPoint(p);
				}
				if (first)
				{
					b = new Bounds(p, Vector3.zero);
					first = false;
				}
				else
				{
					b.Encapsulate(p);
				}
			}
		}
		return b;
	}

	// Offset along one axis that keeps content (min..max) inside the area, or covering it when the content is larger.
	internal static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
	{
		float overflow = (max - min) - (areaMax - areaMin);
		if (overflow > 0f)
		{
			areaMin -= overflow;
			areaMax += overflow;
		}
		float offset = 0f;
		if (min < areaMin)
		{
			offset += areaMin - min;
		}
		if (max > areaMax)
		{
			offset -= max - areaMax;
		}
		return offset;
	}
}
