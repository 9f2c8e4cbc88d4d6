/*
 * List item for buying an outpost: once its credit cost is spent it builds at the selected
 * location, clears the selected tower and helicopter, and opens the mission screen.
 */
using UnityEngine;

class OutpostPurchaseListItem : MonoBehaviour
{
	Equipment m_towerEquipment;

	void OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower;
	}

	void OnBuyClicked()
	{
		if(GameCurrencyController.Instance().SpendCredits(m_towerEquipment.m_cost, "Buy outpost"))
		{
			int location = FrontEndStateController.Instance().GetSelectedLocation();
			TowerLocationDataController.Instance().BuildTower(location, m_towerEquipment);			
			FrontEndStateController.Instance().SetSelectedTower(null);
			FrontEndStateController.Instance().SetSelectedHelicopter(null);
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
	}
}
