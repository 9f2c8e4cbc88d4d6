/*
 * Shows one premium helicopter on the helicopter selection screen and sells it for gold. At
 * startup it reads the gold cost for the product set in the inspector, looks up the equipment by
 * the name set in the inspector, and passes that equipment and its helicopter data to the child
 * widgets. When Buy is clicked it asks the currency controller to spend that cost. Only if the
 * spend succeeds does it create the helicopter at the selected tower, log an analytics event and
 * move to the squad or outpost screen, chosen by the helicopter's seat capacity.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helicopter select elite list item
/// A premium helicopter on HelicopterSelectScreen that is bought with gold
/// </summary>
internal class HelicopterSelectEliteListItem : MonoBehaviour
{
		private int						m_goldCost		= 0;
		private HelicopterData			m_helicopter	= null;
		private Equipment				m_equipment		= null;
		private UILabel					m_nameLabel		= null;
		private UILabel					m_cost			= null;
		private HelicopterStatsWidget	m_statsWidget	= null;
		
		/// <summary>
		/// Must name an entry in the equipment database, because Awake uses the lookup result and
		/// its HelicopterEquipment component straight away without null checks.
		/// </summary>
		public string					m_equipmentName	= string.Empty;
		/// <summary>
		/// Product whose gold cost is shown and charged; it is read once in Awake, so changing it
		/// later does not change the price.
		/// </summary>
		public Purchases.eProduct		m_productID		= Purchases.eProduct.RAPIER_1;
		
		private void Awake()
		{
				m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
				m_statsWidget = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
				m_goldCost = InAppPurchaseParams.Instance().GetGoldCost(m_productID);
				m_cost = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
				// Joining an empty string to the integer turns the cost into text, e.g. 250
				// becomes "250".
				m_cost.text = string.Empty + m_goldCost;
				
				m_equipment = EquipmentDatabase.Instance().FindEquipment(m_equipmentName);
				HelicopterEquipment helicopterEquipment = m_equipment.GetComponent<HelicopterEquipment>();
				m_helicopter = helicopterEquipment.m_helicopterDataPrefab.GetComponent<HelicopterData>();
				
				// Every child that handles OnSetEquipment gets the equipment before the stats
				// widget and the name label are filled.
				GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment, true);
				m_statsWidget.OnSetHelicopter(m_helicopter);
				m_nameLabel.text = m_helicopter.GetNiceName();
		}
		
		
		private void OnBuyClicked()
		{
				// The tower is read before spending, so the same outpost receives the helicopter
				// and is the one reported to analytics.
				GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
				// If the spend call returns false, nothing is created and nothing is logged.
				if (GameCurrencyController.Instance().SpendZomberries(m_goldCost, m_equipment.m_niceName))
				{
						CreateHelicopter(outpost);
						
						Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
						parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
						parameters.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
						parameters.Add("Location", outpost.GetLocationID().ToString());
						parameters.Add("Item", m_equipment.name);
						parameters.Add("CostInGold", m_goldCost.ToString());
						AnalyticsTracker.Instance().LogEvent("HelicopterBought", parameters);
				}
		}
		
		
		/// <summary>
		/// Builds the helicopter on the outpost and selects it. A helicopter with seats goes on to
		/// squad selection; one with capacity 0 goes straight to outpost control.
		/// </summary>
		private void CreateHelicopter(GlobeOutPostTowerData outpost)
		{
				HelicopterData helicopter = outpost.CreateHelicopter(m_equipment);
				FrontEndStateController.Instance().SetSelectedHelicopter(helicopter);
				
				if (helicopter.m_capacity > 0)
				{
						FrontEndStateController.Instance().TransitionToNewScreen("SquadSelectScreen");
				}
				else
				{
						FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
				}
		}
}
