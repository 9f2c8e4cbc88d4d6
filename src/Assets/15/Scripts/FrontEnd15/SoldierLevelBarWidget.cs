/*
 * Once OnSetSoldier has bound a soldier, mirrors its training progress into a slider every frame.
 * While a stat is selected for training, it shows a paid finish-training button with its cost,
 * along with the remaining time.
 */
using UnityEngine;

class SoldierLevelBarWidget : MonoBehaviour
{
	UILabel m_levelETALabel;
	UISlider m_levelSlider;
	ZomberriesButton m_zomberriesButton;
	
	SoldierData m_soldier;
	
	void Awake()
	{
		m_levelSlider = gameObject.GetComponentInChildren<UISlider>();
		m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "LevelETALabel");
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
			m_levelSlider.sliderValue = m_soldier.GetTrainingPercentage();
			
			if(m_soldier.HasStatSelectedForTraining())
			{
				m_zomberriesButton.gameObject.SetActiveRecursively(true);
				m_zomberriesButton.SetNumZomberriesNeeded(m_soldier.GetNumZomberriesToFinishTraining(), "Finish Training");
				m_levelETALabel.text = NGUIUtils.GetNiceTime(m_soldier.GetRemainingTrainingTime(), string.Empty);
			}
			else
			m_zomberriesButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Received as a message after payment, and finishes the training immediately.
	/// </summary>
	void OnZomberriesPaidForTraining()
	{
		m_soldier.InstantFinishTraining();
	}
}
