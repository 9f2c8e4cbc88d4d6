/*
 * Mission confirmation screen: back pops the screen stack and confirm starts the mission.
 */
using UnityEngine;

class StartMissionScreen : MonoBehaviour
{
	void OnBackClicked() 
	{
		FrontEndStateController.Instance().PopScreen();
	}
	
	void OnConfirmClicked()
	{
		FrontEndStateController.Instance().StartMission();
	}
}
