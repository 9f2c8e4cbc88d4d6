/*
 * Runs one help dialog that shows registered HelpPopup objects one group at a time. Popups are
 * grouped by their group id. Open marks which groups have a popup inside the main camera's view,
 * and Next cycles through those groups as pages. For each page, the popup farthest from the screen
 * centre is chosen, the dialog moves to the opposite screen quadrant, and a line is drawn from the
 * nearest anchor to that popup. Opening disables FETimeManager and Close restores the cached
 * state. Awake must run first, because it caches the components every other method uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; if more than one HelpManager awakes, the last one becomes the instance.
	/// </summary>
	private static HelpManager g_instance = null;

	private UIPanel				m_panel;
	private UILabel				m_label;
	private UILabel				m_nextButton;
	private GameObject			m_nextButtonGO;
	private GameObject			m_closeButtonGO;
	private LineRenderer		m_lineRenderer;
	private BoxCollider			m_collision;
	
	/// <summary>
	/// Starts true, so the Close call at the end of Awake re-enables FETimeManager.
	/// </summary>
	private bool				m_timeEnabledWhenOpened = true;

	/// <summary>
	/// Number of groups flagged on screen by the last Open; Next wraps the page index within this
	/// count.
	/// </summary>
	private int		m_numOnScreenPopups;
	/// <summary>
	/// Index counted among on-screen groups only, not a position in m_popupGroups.
	/// </summary>
	private int		m_currentHelp;

	private List<Transform> m_anchors = new List<Transform>(4);

	/// <summary>
	/// Popups that share a group id form one dialog page; onScreen is recomputed by
	/// FlagOnScreenPopups on each Open.
	/// </summary>
	public class PopupGroup
	{
		public string id = string.Empty;
		public List<HelpPopup> popups = new List<HelpPopup>(1);
		public bool onScreen = true;
	}

	private List<PopupGroup> m_popupGroups = new List<PopupGroup>(8);

	void Awake()
	{
		g_instance = this;

		m_panel = gameObject.GetComponent<UIPanel>();
		m_collision = gameObject.GetComponentInChildren<BoxCollider>();
		m_lineRenderer = gameObject.GetComponentInChildren<LineRenderer>();

		// Vertex 0 is set to the nearest anchor and vertex 1 to the target point.
		m_lineRenderer.SetVertexCount(2); // Using line renderer as opposed to 3D Lines to avoid having to 'UseSRSLayer()' etc.
		m_lineRenderer.useWorldSpace = true;

		GameObject messageGO = GameObjectUtils.FindChildGameObject(transform, "MessageLabel");
		if(messageGO) {
			 m_label = messageGO.GetComponent<UILabel>();
		}

		m_nextButtonGO = GameObjectUtils.FindChildGameObject(transform, "YesButton");
		if(m_nextButtonGO) {
			m_nextButton = m_nextButtonGO.GetComponentInChildren<UILabel>();
		}

		m_closeButtonGO = GameObjectUtils.FindChildGameObject(transform, "NoButton");

		Transform anchors = transform.FindChild("LineAnchors");
		if(anchors) {
			foreach(Transform anchor in anchors) {
				m_anchors.Add(anchor);
			}
		}

		Close();
	}

	public void Register(HelpPopup popup)
	{
		// During the tutorial nothing is registered, so no group exists and the help icon is not
		// enabled.
		if ( GameStateDataController.Instance().IsTutorial() ) return;

		// A null or empty id never merges, so each such popup gets a group of its own.
		if(!string.IsNullOrEmpty( popup.m_groupID )) 
		{
			foreach(PopupGroup group in m_popupGroups) 
			{
				if(group.id == popup.m_groupID) 
				{
					group.popups.Add(popup);
					return;
				}
			}
		}

		PopupGroup newGroup = new PopupGroup();
		newGroup.id = popup.m_groupID;
		newGroup.popups.Add(popup);
		m_popupGroups.Add(newGroup);

		// The icon is only touched when a new group is created; joining an existing group leaves
		// it as it is.
		if(HelpButton.Instance())
			HelpButton.Instance().SetIconEnabled(true);
	}

	public void Unregister(HelpPopup popup)
	{
		// Only the first group containing the popup is changed. A group left empty is removed, so
		// the rest of the code can rely on groups having at least one popup.
		for(int i = m_popupGroups.Count - 1; i >= 0; i--) 
		{
			if(m_popupGroups[i].popups.Contains(popup)) 
			{
				m_popupGroups[i].popups.Remove(popup);
				if(m_popupGroups[i].popups.Count == 0) 
				{
					m_popupGroups.RemoveAt(i);
				}
				if(m_popupGroups.Count == 0 && HelpButton.Instance()) 
				{
					HelpButton.Instance().SetIconEnabled(false);
				}
				return;
			}
		}
	}

	public void Open()
	{
		gameObject.SetActiveRecursively(true);
		
		m_timeEnabledWhenOpened = FETimeManager.Instance().enabled; // Cache little and often incase the pause screen is opened while we're up!
		FETimeManager.Instance().enabled = false;

		// With no groups the object stays active but the panel stays disabled, so IsOpen returns
		// false.
		if(m_popupGroups.Count > 0) 
		{
			m_numOnScreenPopups = FlagOnScreenPopups();
			if(m_numOnScreenPopups > 0) 
			{
				UpdateDialogText(m_currentHelp = 0);
				m_panel.enabled = true;
				m_collision.enabled = true;
			}
			else
			{
				// The cache was refreshed above, so Close puts FETimeManager back to its state
				// before Open.
				Close();
			}
		}
	}

	public void Close()
	{
		FETimeManager.Instance().enabled = m_timeEnabledWhenOpened;
		m_panel.enabled = false;
		m_lineRenderer.enabled = false;
		m_collision.enabled = false;
		gameObject.SetActiveRecursively(false);
	}

	public void ShowOneOffMessage(string message, Vector3 position)
	{
		gameObject.SetActiveRecursively(true);

		// These buttons stay hidden until Open reactivates the whole hierarchy.
		m_nextButtonGO.SetActiveRecursively(false);
		m_closeButtonGO.SetActiveRecursively(false);

		// FETimeManager is not disabled here, so the next Close must leave it enabled.
		m_timeEnabledWhenOpened = true;

		MoveDialogToBestScreenPosition(position);

		Transform anchor = GetClosestAnchor(position);
		m_lineRenderer.SetPosition(0, anchor.position);
		m_lineRenderer.SetPosition(1, position);

		m_lineRenderer.enabled = true;

		m_label.text = message;

		m_panel.enabled = true;
	}

	public void Next()
	{
		if(IsOpen()) 
		{
			// Wrap keeps the index in 0 to m_numOnScreenPopups - 1.
			m_currentHelp = MathUtils.Wrap(m_currentHelp + 1, 0, m_numOnScreenPopups - 1);
			UpdateDialogText(m_currentHelp);
		}
	}

	public bool IsOpen()
	{
		// The panel's enabled flag is the open state; ShowOneOffMessage also sets it, so a one-off
		// message counts as open.
		return m_panel.enabled;
	}
	
	private void UpdateDialogText(int help)
	{
		PopupGroup group = GetOnScreenPopupGroup(help);
		if(group != null) 
		{
			HelpPopup popup = GetBestPopup(group);

			m_label.text = popup.GetText();
			MoveDialogToBestScreenPosition(popup);

			Transform anchor = GetClosestAnchor(popup.transform.position);
			m_lineRenderer.SetPosition(0, anchor.position);
			m_lineRenderer.SetPosition(1, popup.transform.position);

			m_lineRenderer.enabled = true;

			// Page index 0 of 3 groups shows "1/3".
			m_nextButton.text = (help + 1).ToString() + "/" + m_numOnScreenPopups;
		}
	}

	/// <summary>
	/// Picks the on-screen popup farthest from the world point under the screen centre. If no popup
	/// is on screen, the first one is returned; the list is never empty because Unregister drops
	/// empty groups.
	/// </summary>
	private HelpPopup GetBestPopup(PopupGroup group)
	{
		float furthest = 0.0f;
		HelpPopup best = group.popups[0];

		Vector3 screenCentre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector3 screenCentreWorldSpace = Camera.main.ScreenToWorldPoint(screenCentre);

		foreach(HelpPopup popup in group.popups) 
		{
			if(IsOnScreen(popup))
			{
				float sqrDist = (screenCentreWorldSpace - popup.transform.position).sqrMagnitude;
				if(sqrDist > furthest) 
				{
					furthest = sqrDist;
					best = popup;
				}
			}
		}

		return best;
	}

	private Transform GetClosestAnchor(Vector3 pos)
	{
		Transform closest = transform; // Fallback, in case we don't have any anchors!
		float sqrDist = float.MaxValue;
		foreach(Transform anchor in m_anchors) 
		{
			float newSqrDist = (anchor.position - pos).sqrMagnitude;
			if(newSqrDist < sqrDist) 
			{
				closest = anchor;
				sqrDist = newSqrDist;
			}
		}
		return closest;
	}

	/// <summary>
	/// Sets every group's onScreen flag, which GetOnScreenPopupGroup depends on, and returns how
	/// many are set.
	/// </summary>
	private int FlagOnScreenPopups()
	{
		int count = 0;
		foreach(PopupGroup group in m_popupGroups) 
		{
			group.onScreen = false;
			foreach(HelpPopup popup in group.popups) 
			{
				if(IsOnScreen(popup))
				{
					group.onScreen = true;
				}
			}

			if(group.onScreen)
			{
				count++;
			}
		}
		return count;
	}

	private bool IsOnScreen(HelpPopup popup)
	{
		Vector3 worldPos = popup.transform.position;
		Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
		// Bounds are strict, so a point exactly on a screen edge counts as off screen.
		return ((screenPos.x > 0) && (screenPos.x < Screen.width) && (screenPos.y > 0) && (screenPos.y < Screen.height));
	}
	
	/// <summary>
	/// Counts down only through flagged groups. With groups [on, off, on], index 1 returns the
	/// third group, and any index past the last flagged group returns null.
	/// </summary>
	private PopupGroup GetOnScreenPopupGroup(int onScreenIndex)
	{
		foreach(PopupGroup group in m_popupGroups) 
		{
			if(group.onScreen) 
			{
				if(onScreenIndex-- == 0) 
				{
					return group;
				}
			}
		}
		return null;
	}

	private void MoveDialogToBestScreenPosition(HelpPopup popup)
	{
		MoveDialogToBestScreenPosition(popup.transform.position);
	}

	private void MoveDialogToBestScreenPosition(Vector3 position) 
	{
		Vector3 popupScreenPos = Camera.main.WorldToScreenPoint(position);

		float sideOfScreenPercent = 0.2f; // Ignore things on the far sides of the screen

		float minX = Screen.width * sideOfScreenPercent;
		float maxX = Screen.width * (1.0f - sideOfScreenPercent);

		Vector3 screenCentre = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector3 dialogScreenPos = screenCentre;

		// In screen space y grows upward. With a width of 1000, minX is 200 and maxX is 800. A
		// target at x 300 in the lower half sends the dialog to 70%/70%, the opposite quadrant. A
		// target in the outer 20% on either side leaves the dialog centred.
		if(popupScreenPos.x > minX && popupScreenPos.x < maxX) 
		{
			if(popupScreenPos.x < screenCentre.x && popupScreenPos.y < screenCentre.y) 
			{
				dialogScreenPos = new Vector3(Screen.width * 0.7f, Screen.height * 0.7f);
			}
			else if(popupScreenPos.x < screenCentre.x && popupScreenPos.y > screenCentre.y) 
			{
				dialogScreenPos = new Vector3(Screen.width * 0.7f, Screen.height * 0.3f);
			}
			else if(popupScreenPos.x > screenCentre.x && popupScreenPos.y < screenCentre.y) 
			{
				dialogScreenPos = new Vector3(Screen.width * 0.3f, Screen.height * 0.7f);
			}
			else
			{
				dialogScreenPos = new Vector3(Screen.width * 0.3f, Screen.height * 0.3f);
			}
		}

		Vector3 dialogPos = Camera.main.ScreenToWorldPoint(dialogScreenPos);
		// Only x and y follow the target; the dialog keeps its own depth.
		dialogPos.z = transform.position.z;
		transform.position = dialogPos;
	}

	public static HelpManager Instance()
	{
		return g_instance;
	}
}
