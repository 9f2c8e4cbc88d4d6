using UnityEngine;

//-----------------------------------------------------------------------------
// Class:	UIPanelSpringer
// Desc:	Simple utility class to make panels slowly "spring" back into place behind the scroll bar
//			The NGUI spring panel was clamping too tightly and this script relaxes it a little.
//-----------------------------------------------------------------------------
public class UIPanelSpringer : MonoBehaviour
{
	UIPanel	          m_panel;
	UIDraggablePanel  m_draggablePanel;

	void Awake()
	{
		m_panel = gameObject.GetComponent<UIPanel>();
		m_draggablePanel = gameObject.GetComponent<UIDraggablePanel>();
	}

	void Update()
	{
		if (m_panel && m_draggablePanel)
		{
			Vector3 constraintOffset = m_panel.CalculateConstrainOffset(m_draggablePanel.bounds.min, m_draggablePanel.bounds.max);

			if ( constraintOffset.magnitude > 0.001f )
			{
				transform.localPosition += constraintOffset;

				Vector4 cr = m_panel.clipRange;
				cr.x -= constraintOffset.x;
				cr.y -= constraintOffset.y;
				m_panel.clipRange = cr;

				m_draggablePanel.UpdateScrollbars(false);
			}
		}
	}
}
