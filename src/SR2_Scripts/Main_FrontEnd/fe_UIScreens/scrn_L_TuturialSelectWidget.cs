/*
 * Tutorial button that closes dialogs, loads stage 0 and starts the post-mission story.
 */
using UnityEngine;

class TutorialSelectWidget : MonoBehaviour
{
	void OnClick()
	{
		DialogManager.Instance().CloseAll();
		
		ExtractionData.Instance().LoadNewStage(0);
		
		FlowController.Instance().LoadPostMissionStory();
	}
}
