/*
 * Plays the start screen intro and then waits for a thumb scan. Update starts the camera move on
 * the first frame with elapsed time and marks the intro done once the camera stops; until then
 * OnButtonPressed ignores every button, and a scan hands over to the profile screen.
 */
using UnityEngine;


public class StartScreen : MonoBehaviour 
{
	private float	m_timer;
	private bool	m_introPlayed;
	
	void Awake()
	{
		gameObject.active = false;
	}

	void Update()
	{
		if(m_introPlayed == false)
		{
			float prevTimer = m_timer;
			m_timer+= Time.deltaTime;

			// m_timer starts at 0, so only the first frame that adds time passes this test.
			if(prevTimer <= 0 && m_timer > 0)
			{// this is the trigger to move the camera
				FrontEndAnimations.Instance().MoveCameraFromFrontToSlider(true);
				
			}
			else if(m_timer > 0 && FrontEndAnimations.Instance().IsCameraMoving() == false)
			{// we've been waiting more than 0 seconds and the camera stopped moving
				m_introPlayed = true;
			}
		}
	}
	
	
	public void OnButtonPressed(string buttonName)
	{
		if(m_introPlayed == false)
			return;
				
		if(buttonName == "ThumbScan")
		{
			// The slider and scan sound play even when no profile screen is found; the camera move
			// and screen swap need one.
			FrontEndAnimations.Instance().OpenSlider(true);
			
			FrontEndAudioManager.Instance().OnThumbPrintScan();
			ProfileSelectScreen profilesScreen = FrontEndScreens.Instance().GetScreen<ProfileSelectScreen>();
			if(profilesScreen != null)
			{
				FrontEndAnimations.Instance().MoveCameraFromSliderToLid(true);
				gameObject.active = false;
	
				profilesScreen.gameObject.active = true;
			}
		}
	}

	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
	}



	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
	}
}
