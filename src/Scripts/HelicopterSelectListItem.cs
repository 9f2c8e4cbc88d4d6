/*
 * SetHelicopter stores a helicopter and its shop equipment entry. It fills the name and price
 * labels, switches between the locked and unlocked child states, and passes the equipment to child
 * scripts as OnSetEquipment and the helicopter to any HelicopterStatsWidget. The list can order
 * its items by GetSortScore. A buy click spends the equipment's cost in credits and has the
 * selected outpost create the helicopter, which becomes the selected one. It then moves on to
 * squad selection or the outpost screen and logs the purchase.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helicopter select list item
/// A helicopter on HelicopterSelectScreen: bought with credits once it has been researched, shown locked until then
/// </summary>
internal class HelicopterSelectListItem : MonoBehaviour
{
		/// <summary>
		/// This offset is added to the cost of locked helicopters so they sort after unlocked ones
		/// while costs stay below it. For example, a locked one costing 500 scores 10000500, which
		/// comes after an unlocked one costing 90000.
		/// </summary>
		private const int				LOCKED_SORT_OFFSET	= 10000000;

		private HelicopterData			m_helicopter		= null;
		private Equipment				m_equipment			= null;
		private bool					m_locked			= false;
		private bool					m_currentlyInstalled	= false;

		public void SetHelicopter(HelicopterData helicopter, Equipment equipment, bool currentlyInstalled, bool locked)
		{
				m_helicopter = helicopter;
				m_equipment = equipment;
				m_currentlyInstalled = currentlyInstalled;
				m_locked = locked;

				UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
				if (nameLabel != null)
				{
						nameLabel.text = m_helicopter.GetNiceName();
				}

				UILabel costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CostLabel");
				if (costLabel != null)
				{
						costLabel.text = NGUIUtils.GetNiceCredits(m_equipment.m_cost);
				}

				GameObject lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
				if (lockedState != null)
				{
						lockedState.SetActiveRecursively(m_locked);
				}

				GameObject unlockedState = GameObjectUtils.FindChildGameObject(transform, "UnLockedState");
				if (unlockedState != null)
				{
						unlockedState.SetActiveRecursively(!m_locked);
				}

				GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", m_equipment, true);

				HelicopterStatsWidget statsWidget = gameObject.GetComponentInChildren<HelicopterStatsWidget>();
				if (statsWidget != null)
				{
						statsWidget.OnSetHelicopter(m_helicopter);
				}
		}

		/// <summary>
		/// Lower comes first: helicopters that can be bought, cheapest first, then the locked ones
		/// </summary>
		public int GetSortScore()
		{
				int score = m_equipment.m_cost;
				if (m_locked)
				{
						score += LOCKED_SORT_OFFSET;
				}
				return score;
		}

		private void OnBuyClicked()
		{
				// A click on a locked or already installed helicopter does nothing.
				if (m_locked || m_currentlyInstalled)
				{
						return;
				}

				GlobeOutPostTowerData outpost = FrontEndStateController.Instance().GetSelectedTower().GetComponent<GlobeOutPostTowerData>();
				// Nothing is created or logged unless SpendCredits reports success.
				if (GameCurrencyController.Instance().SpendCredits(m_equipment.m_cost, "Buy helicopter"))
				{
						CreateHelicopter(outpost);

						Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
						parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
						parameters.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
						// The outpost's location ID comes from the same selected tower that
						// received the helicopter.
						parameters.Add("Location", outpost.GetLocationID().ToString());
						parameters.Add("Item", m_equipment.name);
						parameters.Add("CostInCredits", m_equipment.m_cost.ToString());
						AnalyticsTracker.Instance().LogEvent("HelicopterBought", parameters);
				}
		}

		private void CreateHelicopter(GlobeOutPostTowerData outpost)
		{
				HelicopterData helicopter = outpost.CreateHelicopter(m_equipment);
				FrontEndStateController.Instance().SetSelectedHelicopter(helicopter);

				// A helicopter with seats goes on to squad selection; one with zero capacity goes
				// straight to the outpost's control screen.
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
