/*
 * Stage button that shows its locked or unlocked child each time it is enabled. On click it closes
 * dialogs, loads its stage, resets the intro screen, then moves to m_startScreen.
 */
using UnityEngine;

class StageSelectWidget : MonoBehaviour
{
	public int m_stageNumber;

	public string m_startScreen = "StageIntroScreen";
	
	void OnEnable()
	{
		GameObject lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
		GameObject unlockedState = GameObjectUtils.FindChildGameObject(transform,"UnlockedState");

		// A stage is unlocked when its number is at or below the unlocked index, e.g. stage 3 with
		// index 3 is open and stage 4 is not; a marketing build opens every stage.
		bool isUnlocked = (m_stageNumber <= GameStateDataController.Instance().GetUnlockedStageIndex());
		isUnlocked |= BuildSettings.IsMarketingBuild();

		lockedState.SetActiveRecursively(!isUnlocked);
		unlockedState.SetActiveRecursively(isUnlocked);
		collider.enabled = isUnlocked;

	}
	
	
	void OnClick()
	{
		DialogManager.Instance().CloseAll();
		
		ExtractionData.Instance().LoadNewStage(m_stageNumber);

		// The intro screen is reset even when m_startScreen names another screen.
		StageIntroScreen introScreen = FrontEndStateController.Instance().FindScreen( "StageIntroScreen").GetComponent<StageIntroScreen>(); 
		introScreen.Reset();

		FrontEndStateController.Instance().TransitionToNewScreen(m_startScreen);
	}
}
