/*
 * Displays one soldier slot with a name label and health bar, switching between assigned and
 * unassigned child states; OnSetSoldier or SetUnavailable pick the state, and Update copies the
 * stored soldier's health into the bar each frame.
 */
using UnityEngine;

class OutPostAssignedSoldierWidget : MonoBehaviour 
{
	private UILabel m_nameLabel;
	private UISlider m_healthBar;
	private SoldierData m_soldier = null;
	private GameObject m_assignedState;
	private GameObject m_unassignedState;
	
	/// <summary>
	/// Relies on children named SoldierNameLabel, AssignedState and UnAssignedState; the bar is the
	/// first UISlider found among the children.
	/// </summary>
	private void Awake() 
	{
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SoldierNameLabel");	
		m_healthBar = gameObject.GetComponentInChildren<UISlider>();
		m_assignedState = GameObjectUtils.FindChildGameObject(transform, "AssignedState");	
		m_unassignedState = GameObjectUtils.FindChildGameObject(transform, "UnAssignedState");	
	}
	
	public void SetUnavailable()
	{
		// Clearing the soldier stops Update from polling health.
		m_soldier = null;
		m_assignedState.SetActiveRecursively(false);
		m_unassignedState.SetActiveRecursively(false);	
	}
	
	public void OnSetSoldier(SoldierData soldier)
	{
		if (soldier != null)
		{				
			m_soldier = soldier;
			m_nameLabel.text = soldier.GetName();
			m_assignedState.SetActiveRecursively(true);
			m_unassignedState.SetActiveRecursively(false);	
		}
		else
		{
			m_assignedState.SetActiveRecursively(false);
			m_unassignedState.SetActiveRecursively(true);	
		}
	}

    private void Update()
    {
		if (m_soldier != null)
		{
			m_healthBar.sliderValue = m_soldier.GetHealth();
		}        
    }
}
