/*
 * Tower purchase screen; back returns to the build screen.
 */
using UnityEngine;

class TowerPurchaseScreen : MonoBehaviour
{
	void Awake()
	{	
	}

	void OnTransitionToScreenStarted()
	{
	}

	void OnBackClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("BuildScreen");
	}
}
