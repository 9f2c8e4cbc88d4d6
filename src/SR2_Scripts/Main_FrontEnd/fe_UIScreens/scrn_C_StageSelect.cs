/*
 * Front-end screen that, on transition in, notifies the music manager, disables the front-end time
 * manager and shows the campaign location name; its button opens location search.
 */
using UnityEngine;

class StageSelectScreen : MonoBehaviour
{
	UILabel m_locationLabel;

	void Awake()
	{
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");
	}

	void OnTransitionToScreenStarted()
	{
		MusicManager.Instance().OnResourceManaging();

		FETimeManager.Instance().enabled = false;

		m_locationLabel.text = PlayerLocationData.Instance().GetCampaignLocationName();
	}
	
	void OnSelectLocationClicked()
	{
		FrontEndStateController.Instance().TransitionToNewScreen("LocationSearchScreen");
	}
}
