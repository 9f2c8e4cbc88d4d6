/*
 * Each frame, while no parent Animation is playing, moves the panel sideways so its widget bounds
 * stay against an inset band of the screen. It also shifts the clip range the opposite way. Start
 * caches the panel, the camera for the object's layer and any parent Animation. Reset pushes the
 * panel right by its own width and then runs Update at once.
 */
using UnityEngine;

public class UIPanelKeepOnScreen : MonoBehaviour
{
	UIPanel       m_panel;

	Camera        mCam;
	Animation     mAnim;
	public float	m_borderWidth = 0.5f;

	void Start()
	{
		m_panel = gameObject.GetComponent<UIPanel>();

		int layer = gameObject.layer;
		UICamera uiCam = UICamera.FindCameraForLayer(layer);
		mCam = (uiCam != null) ? uiCam.cachedCamera : NGUITools.FindCameraForLayer(layer);

		mAnim = GameObjectUtils.FindComponentInParents(transform, typeof(Animation)) as Animation;
	}

	void OnEnable()
	{
	}

	void Update()
	{
		if (m_panel && mCam)
		{
			if (mAnim == null || !mAnim.isPlaying)
			{
				Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
				Vector3 min = mCam.WorldToScreenPoint(bounds.min);
				Vector3 max = mCam.WorldToScreenPoint(bounds.max);

				// m_borderWidth is a fraction of screen width; for example, a left edge at 600 px
				// against a 500 px limit gives an offset of -100.
				float screenBoundsMinX = Screen.width * m_borderWidth;
				float screenBoundsMaxX = Screen.width * (1f - m_borderWidth);

				Vector3 constraintOffset = Vector3.zero;
				if (min.x > screenBoundsMinX)
				{
					constraintOffset.x = screenBoundsMinX - min.x;
				}
				else if (max.x < screenBoundsMaxX)
				{
					constraintOffset.x = screenBoundsMaxX - max.x;
				}

				if (constraintOffset.magnitude > 0.001f)
				{
					// The clip range moves by the opposite amount so the clipped region stays
					// where it was.
					transform.localPosition += constraintOffset;

					Vector4 cr = m_panel.clipRange;
					cr.x -= constraintOffset.x;
					cr.y -= constraintOffset.y;
					m_panel.clipRange = cr;
				}
			}
		}
	}

	public void Reset()
	{
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(transform);
		Vector3 v = transform.position;
		v.x += bounds.size.x;
		transform.position = v;

		Update();
	}
}
