/*
 * List item for buying a turret: it keeps the equipment it is given and builds it at the selected
 * location.
 */
using UnityEngine;

class GunTurretPurchaseListItem : MonoBehaviour
{
	Equipment m_towerEquipment;

	void OnSetEquipment(Equipment tower)
	{
		m_towerEquipment = tower;
	}

	void OnBuyClicked()
	{
		// Nothing is built and the screen stays put if the credits cannot be spent.
		if(GameCurrencyController.Instance().SpendCredits(m_towerEquipment.m_cost, "Buy turret"))
		{
			int location = FrontEndStateController.Instance().GetSelectedLocation();
			TowerLocationDataController.Instance().BuildTower(location, m_towerEquipment);			
			FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
		}
	}
}
