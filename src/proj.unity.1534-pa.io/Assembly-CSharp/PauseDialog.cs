/*
 * Freezes the game while the pause popup is active and restores it when hidden, offering close,
 * tutorial and quit-campaign actions. Quitting goes through a yes/no confirmation from the dialog
 * manager; declining reopens the pause dialog.
 */
using UnityEngine;

class PauseDialog : MonoBehaviour 
{
	private bool		m_gamePausedWhenOpened = false;
	private GameObject m_quitButton;

	void Awake()
	{
		m_quitButton = GameObjectUtils.FindChildGameObject(transform, "QuitCampainButton");
	}

	void OnEnable()
	{
		if (FETimeManager.Instance())
		{
			// Remembers whether the front-end time manager was running so OnDisable can restore
			// exactly that state; with no time manager, nothing is paused here.
			m_gamePausedWhenOpened = FETimeManager.Instance().enabled;
			FETimeManager.Instance().enabled = false;

			// stop everything
			Time.timeScale = 0.0f;

			m_quitButton.SetActiveRecursively(GameStateDataController.Instance().IsStageInProgress());
		}
	}

	void OnDisable()
	{
		// restart everything
		Time.timeScale = 1.0f;
		if (FETimeManager.Instance() != null)
		{
			FETimeManager.Instance().enabled = m_gamePausedWhenOpened;
		}
	}
	
	void OnCloseClicked()
	{
		gameObject.SetActiveRecursively(false);
	}

	void OnTutorialClicked()
	{
		gameObject.SetActiveRecursively(false);
		MetaGameTutorialWidget.Instance().Show(false);
	}

	void OnQuitCampaignClicked()
	{
		// Showing the confirmation calls CloseAll, which hides this dialog and so sets the time
		// scale back to 1 while the player answers.
		if (BuildSettings.UseLocalisedStrings())
		{
			DialogManager.Instance().ShowYesNo(Localization.instance.Get("TEXT_Confirm_Quit_Campaign"),
										   Localization.instance.Get("TEXT_Confirm_Yes"), Localization.instance.Get("TEXT_Confirm_No"),
										   new YesNoCallback(ConfirmQuitCampaign));
		} else {
			DialogManager.Instance().ShowYesNo("You will lose the soldiers you recruited, guns bought, " +
											   "and money earned in this campaign. Are you sure?",
										   "Yes", "No",
										   new YesNoCallback(ConfirmQuitCampaign));
		}
	}

	void ConfirmQuitCampaign(bool yes)
	{
		if (yes)
		{
			ExtractionData.Instance().QuitStage();
			FrontEndStateController.Instance().TransitionToNewScreen("DoomsdayScreen");
			gameObject.SetActiveRecursively(false);
		} else {
			DialogManager.Instance().ShowPause();
		}
	}
}
