using UnityEngine;

public class BackController : MonoBehaviour {
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			bool dialogConsumedBackAction = false;
			
			//If there's a dialog up, close it
			if (DialogManager.Instance() != null && DialogManager.Instance().IsShowing())
			{
				DialogManager.Instance().CloseAll();
				dialogConsumedBackAction = true;
			}
			
			//else if a pop-up is shown, close it (usually covered above by dialog manager, these didn't really 
			//fit within the dialog manager though
			if (GameCurrencyController.Instance() != null && GameCurrencyController.Instance().IsShowing())
			{
				GameCurrencyController.Instance().CloseAll();
				dialogConsumedBackAction = true;
			}
			
			if (!dialogConsumedBackAction)
			{
				//else if the tutorial is showing, close it
				if ( MetaGameTutorialWidget.Instance() != null && MetaGameTutorialWidget.Instance().IsShowing())
				{
					MetaGameTutorialWidget.Instance().ForceClose();
					return;
				}
				//If we are on a stage, then go back to mission screen
				if (FrontEndStateController.Instance() != null && GameStateDataController.Instance().IsStageInProgress() && TimeData.Instance().GetTimeRemaining() > 0) 
				{
					if (FrontEndStateController.Instance().IsAtScreen("MissionScreen"))
						DialogManager.Instance().ShowConfirmQuitDialog(); //bring up quit mission
					else if (FrontEndStateController.Instance().IsAtScreen("LeaderboardScreen")) 
					{
						//do nothing
					}
					else if (FrontEndStateController.Instance().GetStackSize() > 0)
					{
						FrontEndStateController.Instance().PopScreen();
					}
					else 
						FrontEndStateController.Instance().TransitionToNewScreen("MissionScreen");
				}
				//if we have a dialog manager, show quit dialog
				else if (DialogManager.Instance() != null)
				{
					DialogManager.Instance().ShowConfirmQuitDialog();
				}
			}
		}
	}
}
