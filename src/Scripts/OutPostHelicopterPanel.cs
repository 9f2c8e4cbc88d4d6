using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Outpost helicopter panel
/// Used on the Outpost screen, which is accessible from the globe
/// Displays the status of an outpost location, soldiers inside the squad, and the helicopter
/// </summary>
internal class OutPostHelicopterPanel : MonoBehaviour
{
		private OutPostAssignedSoldierWidget[]	m_soldierWidgets = null;
		private List<SoldierData>				m_soldiers = new List<SoldierData>(4);

		private void Awake()
		{
				m_soldierWidgets = gameObject.GetComponentsInChildren<OutPostAssignedSoldierWidget>(true);		
				Array.Sort(m_soldierWidgets, GameObjectUtils.SortByName<OutPostAssignedSoldierWidget>);
		}
		
		
		/// <summary>
		/// If the helicopter is null, deactivate the panel. 
		/// Otherwise set the equipment and soldier of the helicopter to their spot in the panel.
		/// </summary>
		private void OnSetHelicopterNull()
		{
				gameObject.SetActiveRecursively(false);
		}
		
		
		private void OnSetHelicopter(HelicopterData helicopter)
		{
				EquipmentIconWidget icon = gameObject.GetComponentInChildren<EquipmentIconWidget>() as EquipmentIconWidget;
				icon.OnSetEquipmentID(helicopter.GetEquipmentID());
				
				m_soldiers.Clear();
				SoldierRoster.Instance().GetSoldiersOnHelicopter(helicopter.GetID(), ref m_soldiers);
				m_soldiers.Sort(GameObjectUtils.SortByName<SoldierData>);

				for (int i=0; i<m_soldiers.Count; i++)
				{
						m_soldierWidgets[i].gameObject.SetActiveRecursively(true);
						m_soldierWidgets[i].OnSetSoldier(m_soldiers[i]);
				}
				
				// We don't want to see empty slots if helicopter has left the outpost and is out on a mission
				if (helicopter.IsAtBase())
				{
						for (int i=m_soldiers.Count; i<helicopter.m_capacity; i++)
						{
								m_soldierWidgets[i].gameObject.SetActiveRecursively(true);
								m_soldierWidgets[i].OnSetSoldier(null);
						}
						
						for(int i=helicopter.m_capacity; i<m_soldierWidgets.Length; i++)
						{
								m_soldierWidgets[i].gameObject.SetActiveRecursively(true);
								m_soldierWidgets[i].SetUnavailable();
						}
				}
				else
				{
						for(int i=m_soldiers.Count; i<m_soldierWidgets.Length; i++)
						{
								m_soldierWidgets[i].gameObject.SetActiveRecursively(true);
								m_soldierWidgets[i].SetUnavailable();
						}
				}
		}
}
