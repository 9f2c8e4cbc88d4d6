/*
 * Roster screen handlers: the selected location is cleared on entry, and confirming goes to
 * MissionScreen.
 */
using UnityEngine;

class RosterScreen : MonoBehaviour
{
	private void OnTransitionToScreenStarted()
	{
		FrontEndStateController.Instance().SetSelectedLocation(-1);
	}

	private void OnConfirmClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
	}
}
