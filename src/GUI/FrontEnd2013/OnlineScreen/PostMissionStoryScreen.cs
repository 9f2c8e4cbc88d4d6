using UnityEngine;

public class PostMissionStoryScreen : MonoBehaviour {
	
	void Start() {
		// note that they have now played through the tutorial -
		// it doesn't matter if they didn't click the skip button or not
		// they have played through it now...
		PettyData.Instance().m_playedThroughTutorial = true;
		
		MusicManager.Instance().OnEnteredFrontEnd();
	}
	
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Finished();
		}
	}

	void OnSkipClicked() {
		Finished();
	}
	
	public void Finished() {
		GameStateDataController.Instance().BroadcastMessage("OnStartMetaGameTutorial");
		
		FlowController.Instance().LoadFrontEnd();
	}
}
