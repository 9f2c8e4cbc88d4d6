using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPanelRebuilder : MonoBehaviour
{
	public void Rebuild()
	{
		StartCoroutine(RebuildPanels());
	}

	IEnumerator RebuildPanels()
	{
		List<UIPanel> panelsToRefresh = new List<UIPanel>();

		// Turn off all enabled child panels.
		UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
		if (panels != null)
		{
			foreach (UIPanel panel in panels)
			{
				if (panel.enabled)
				{
					panelsToRefresh.Add(panel);
					panel.enabled = false;
				}
			}
		}

		yield return 0; // Wait until the end of this frame to turn the panels back on, to make sure their rendering is rebuilt.

		foreach(UIPanel panel in panelsToRefresh)
		{
			panel.enabled = true;
		}
	}
}
