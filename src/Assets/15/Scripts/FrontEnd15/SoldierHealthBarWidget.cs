/*
 * Once OnSetSoldier has bound a soldier, mirrors that soldier's health into a slider every frame.
 * It offers a paid instant heal while health is below 1 and shows the remaining heal time while
 * the soldier is healing.
 */
using UnityEngine;

class SoldierHealthBarWidget : MonoBehaviour
{
	UILabel m_HealthETALabel;
	UISlider m_HealthSlider;
	ZomberriesButton m_zomberriesButton;
	
	SoldierData m_soldier;
	
	void Awake()
	{
		m_HealthSlider = gameObject.GetComponentInChildren<UISlider>();
		m_HealthETALabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "HealthETALabel");
		m_zomberriesButton = gameObject.GetComponentInChildren<ZomberriesButton>();
	}
	
	void OnSetSoldier( SoldierData soldier )
	{
		m_soldier = soldier;
	}
	
	void Update()
	{
		if(m_soldier!=null)
		{
			// Health bar
			m_HealthSlider.sliderValue = m_soldier.GetHealth();
			if(m_soldier.GetHealth()<1)
			{
				m_zomberriesButton.gameObject.SetActiveRecursively(true);
				
				// The heal cost depends on whether the soldier is at base or HQ, and the
				// description passed along names the purchase.
				if(m_soldier.IsAtBaseOrHQ())
				m_zomberriesButton.SetNumZomberriesNeeded(CalbemexParams.Instance().GetHealSoldierAtBaseCost( m_soldier.GetLevel() ), "Heal Soldier At Base");
				else
				m_zomberriesButton.SetNumZomberriesNeeded(CalbemexParams.Instance().GetHealSoldierOnHelicopterCost( m_soldier.GetLevel() ), "Heal Soldier On Helicopter");	
			}
			else
			m_zomberriesButton.gameObject.SetActiveRecursively(false);
			
			if(m_soldier.IsHealing())
			{
				m_HealthETALabel.gameObject.SetActiveRecursively(true);
				m_HealthETALabel.text = NGUIUtils.GetNiceTime(m_soldier.GetTimeToHeal(), string.Empty);
			}
			else
			m_HealthETALabel.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Received as a message after payment, and finishes the heal immediately.
	/// </summary>
	void OnZomberriesPaidForHealth()
	{
		m_soldier.InstantFinishHealing();
	}
}
