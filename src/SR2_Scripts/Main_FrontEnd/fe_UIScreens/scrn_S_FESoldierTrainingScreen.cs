/*
 * Front-end wrapper that, on transition in, passes the selected soldier to the child training
 * widget; back pops the screen.
 */
using UnityEngine;

class FESoldierTrainingScreen : MonoBehaviour
{
	SoldierTrainingScreen m_trainingWidget;

	void Awake()
	{
		m_trainingWidget = gameObject.GetComponentInChildren<SoldierTrainingScreen>();
	}
	
	void OnTransitionToScreenStarted()
	{
		SoldierData soldier = FrontEndStateController.Instance().GetSelectedSoldier();
				
		m_trainingWidget.Init(soldier);
	}
	
	void OnBackClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}
}
