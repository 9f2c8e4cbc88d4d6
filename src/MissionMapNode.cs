/*
 * Shows a map marker for the mission bound to it and animates a selection highlight.
 * ToggleUnselectedIcon shows or hides the node and leaves only the child marker for the mission's
 * mode active. ToggleSelectedIcon finds the sibling named "Selected" on first use and stores its
 * authored scale as the target. It then resets that object to zero so that Update can ease it back
 * up each frame while selected.
 */
using UnityEngine;


public class MissionMapNode : MonoBehaviour
{
	public eLocaleOld				m_locale;
	public int 						m_xpLevel;
	public AvailableMission			m_mission = null;
	private Transform				m_selectedNode = null;
	private bool					m_selected = false;
	
	public int						m_nodeIndex = -1;	

	private Vector3					m_selectedTargetScale = Vector3.one;
	
	public void ToggleUnselectedIcon(bool state) 
	{
		// The whole hierarchy is switched first, so a hidden node hides every marker; when shown,
		// each mode child is then narrowed so only the one matching m_mission's mode stays on,
		// which needs m_mission to be set.
		gameObject.SetActiveRecursively(state);
		if (state) // Show only the marker for this mission's type
		{
			Transform rescue = GameObjectUtils.FindChildTransform(transform, "Rescue");
			rescue.gameObject.SetActiveRecursively(m_mission.GetMode() == eMode.RESCUE);
			
			Transform escort = GameObjectUtils.FindChildTransform(transform, "Escort");
			escort.gameObject.SetActiveRecursively(m_mission.GetMode() == eMode.ESCORT);
			
			Transform repair = GameObjectUtils.FindChildTransform(transform, "Repair");
			repair.gameObject.SetActiveRecursively(m_mission.GetMode() == eMode.REPAIR);

			Transform exterminate = GameObjectUtils.FindChildTransform(transform, "Exterminate");
			exterminate.gameObject.SetActiveRecursively(m_mission.GetMode() == eMode.EXTERMINATE);

			Transform reinforcement = GameObjectUtils.FindChildTransform(transform, "Reinforcement");
			reinforcement.gameObject.SetActiveRecursively(m_mission.GetMode() == eMode.REINFORCEMENT);
		}
	}
	
	public void ToggleSelectedIcon(bool state)
	{
		m_selected = state;
		if (!m_selectedNode)
		{
			FindSelectedNode();
		}
		
		if (m_selectedNode)
		{
			m_selectedNode.gameObject.SetActiveRecursively(m_selected);
			if (m_selected)
			{
				// Zero scale starts the grow-in; Update then eases it toward
				// m_selectedTargetScale.
				m_selectedNode.transform.localScale = Vector3.zero;
			}
		}
	}
	
    private void Update()
	{
		if (m_selected)
		{
			Vector3 newScale;
			// Each frame closes a fraction deltaTime*4 of the remaining gap, e.g. about 6.7% at 60
			// fps, giving an ease-out that approaches the target without reaching it exactly.
			newScale.x = Mathf.Lerp(m_selectedNode.localScale.x, m_selectedTargetScale.x, Time.deltaTime * 4);
			newScale.y = Mathf.Lerp(m_selectedNode.localScale.y, m_selectedTargetScale.y, Time.deltaTime * 4);
			newScale.z = Mathf.Lerp(m_selectedNode.localScale.z, m_selectedTargetScale.z, Time.deltaTime * 4);
			m_selectedNode.localScale = newScale;
		}
	}
	
	private void FindSelectedNode()
	{
		m_selectedNode = transform.parent.FindChild("Selected");
		if (m_selectedNode)
		{
			// The scale seen at the first lookup becomes the target, which is why the lookup runs
			// before ToggleSelectedIcon first zeroes it.
			m_selectedTargetScale = m_selectedNode.transform.localScale;
		}
	}
}
