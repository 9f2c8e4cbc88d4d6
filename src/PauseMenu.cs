using UnityEngine;
using System.Collections;

// A small menu displayd during game pauses.
// With quit & restart mission entires.
class PauseMenu : MonoBehaviour
{
	// Publically adjustable menu data for height in/out.
	public float m_offPositionY;
	public float m_onPositionY;

	// Access to our camera.
	Camera m_camera;
	// Access to our buttons.
	HudButton m_unpauseButton;
	HudButton m_quitButton;
	HudButton m_restartButton;

	// Access to our sliders.
	FrontEndSlider m_musicSlider;
	FrontEndSlider m_sfxSlider;

	// Static instance of the class.
	static PauseMenu g_instance = null;

	// Current state - off, transitioning in or out, or on.
	enum eState
	{
		E_OUT,
		E_TRANS_IN,
		E_IN,
		E_TRANS_OUT
	}
	eState m_state;
	float m_lastFrameTime;

	// Called on createion.
	// Sets up static object instance.
	void Awake()
	{
		g_instance = this;
	}

	// Monobehaviour called functions.
	// Waits for HUD Instance to be created so it can get HUD camera.
	// Also, sets up button references.
	IEnumerator Start()
	{
		while(Hud.Instance()==null)
		{
			yield return 0;
		}
		m_camera = Hud.Instance().GetHUDCamera();		
		
		// Menu starts in the on-position, inactive.
		Vector3 pos = transform.position;
		pos.y = m_onPositionY;
		transform.position = pos;
		
		// Setup the unpause button.
		Transform buttonsNode = gameObject.transform.FindChild("Buttons");
		m_unpauseButton = HudUtils.FindButton(buttonsNode, "Back");
		m_unpauseButton.Setup(m_camera);

		// Setup the quit button.
		m_quitButton = HudUtils.FindButton(buttonsNode, "Quit");
		m_quitButton.Setup(m_camera);

		// Setup the restart button.
		m_restartButton = HudUtils.FindButton(buttonsNode, "Restart");
		m_restartButton.Setup(m_camera);

		// Setup the music slider.
		Transform slidersNode = gameObject.transform.FindChild("Sliders");
		Transform musicNode = slidersNode.FindChild("Music");
		m_musicSlider = musicNode.GetComponent<FrontEndSlider>();

		// Setup the sfx slider.
		Transform sfxNode = slidersNode.FindChild("Sfx");
		m_sfxSlider = sfxNode.GetComponent<FrontEndSlider>();

		// Setup the sliders to the global settings.
		m_sfxSlider.SetValue( PlayerPreferences.Instance().m_sfxVolume );
		m_musicSlider.SetValue( PlayerPreferences.Instance().m_musicVolume );

		// Disable our menu so it is not rendered.
		GameObjectUtils.EnableRecursive( transform, false );
	}

	// Open the menu.
	public void Pause()
	{
		MessageManager2d.Instance().Clear();
		AudioManager.Instance().SetMix(0.0f);

		// Default to off-position.
		Vector3 pos = transform.position;
		pos.y = m_offPositionY;
		transform.position = pos;

		// Turn us on.
		GameObjectUtils.EnableRecursive( transform, true );
		
		// Start transitioning in.
		m_state = eState.E_TRANS_IN;
		m_lastFrameTime = Time.realtimeSinceStartup;
		
		// Pause game.
		Time.timeScale = 0.0f;//EG-1395
	}

	// Close the menu.
	public void Unpause()
	{
		m_state = eState.E_TRANS_OUT;
	}

	// Query - are we paused?
	public bool IsPaused()
	{
		return (m_state!=eState.E_OUT);
	}

	// Pass Start-Touch and Update-Touch inputs on to all buttons.
	public void BeginTouch( Vector2 screenPosition )
	{
		m_unpauseButton.BeginTouch(screenPosition);
		m_quitButton.BeginTouch(screenPosition);
		m_restartButton.BeginTouch(screenPosition);
	}

	// Pass Update-Touch inputs on to all buttons
	public void UpdateTouch( Vector2 screenPosition )
	{
		m_unpauseButton.UpdateTouch(screenPosition);
		m_quitButton.UpdateTouch(screenPosition);
		m_restartButton.UpdateTouch(screenPosition);
		
		// Update the sfx slider value
		if( m_sfxSlider.SetValueFromTouch( screenPosition, m_camera ) )
		{
			GlobalSettings.Instance().m_sfxVolume = m_sfxSlider.GetValue();
		}
		// Update the music slider value
		if( m_musicSlider.SetValueFromTouch( screenPosition, m_camera ) )
		{
			GlobalSettings.Instance().m_musicVolume = m_musicSlider.GetValue();
		}
	}

	// Pass End-Touch inputs on to all buttons.
	public void EndTouch( Vector2 screenPosition )
	{
		// Check if buttons were released.
		
		// Unpause
		if( m_unpauseButton.EndTouch(screenPosition) )
		{
			Unpause();
			AudioManager.Instance().OnConfirmButton();
			AudioManager.Instance().RestoreMix();
			return;
		}
		// QUIT - Stop game, load front end.
		if( m_quitButton.EndTouch(screenPosition) )
		{
			Time.timeScale = 1.0f;
			GameData.GetMissionData().OnQuitMission();
			AudioManager.Instance().OnCancelButton();
			LoadScene.Instance().LoadLevel("StoryScreens");
			return;
		}
		// RESTART - restart level, no load!
		if( m_restartButton.EndTouch(screenPosition) )
		{
			MusicManager.Instance().OnRestartMission();
			AudioManager.Instance().OnCancelButton();
			if (LoadingScreen.Instance() != null)
			{
				LoadingScreen.Instance().StartReloading();
			}
			else
				GameData.GetMissionData().RestartMission();
			return;
		}
	}

	// Monobehaviour called functions.
	// Just update menu transition.
	void Update ()
	{
		float dt = Time.realtimeSinceStartup - m_lastFrameTime;
		// Clamp the frame delta so a long frame doesn't make the transition jump.
		if( dt > 0.067f )
		{
			dt = 0.067f;
		}
		m_lastFrameTime = Time.realtimeSinceStartup;
		UpdateTransition(dt);
	}

	void UpdateTransition(float dt)
	{
		// Standard speed.
		float velocity = 5.0f;
		
		switch(m_state)
		{
		case eState.E_TRANS_IN:
			// Slide in - stop when in position.
			Vector3 pos = transform.position;
			pos.y = Mathf.Lerp( pos.y, m_onPositionY, dt*velocity );
			if( MathUtils.SloppyCompare( pos.y, m_onPositionY, 0.01f ) )
			{
				pos.y = m_onPositionY;
				m_state = eState.E_IN;
			}
			transform.position = pos;
			// We are paused while closing and open.
			Time.timeScale = 0.0f;
			break;
		case eState.E_TRANS_OUT:
			// Slide out - disable when out of position.
			Vector3 pos2 = transform.position;
			pos2.y = Mathf.Lerp( pos2.y, m_offPositionY, dt*velocity );
			if( MathUtils.SloppyCompare( pos2.y, m_offPositionY, 0.1f ) )
			{
				pos2.y = m_offPositionY;
				m_state = eState.E_OUT;
				GameObjectUtils.EnableRecursive( transform, false );
				// We are NOT paused while the menu slides away and if we are out.
				Time.timeScale = 1.0f;
			}
			transform.position = pos2;
			break;
		case eState.E_IN:
			Time.timeScale = 0.0f;
			break;
		case eState.E_OUT:
			break;
		}
	}

	// Return global static object instance.
	public static PauseMenu Instance()
	{
		return g_instance;
	}
}
