/*
 * Shows a help message and pauses the game. ShowMessage activates the popup, plays FadeUp and sets
 * Time.timeScale to 0. A press either fast-forwards the text ticker or closes the popup.
 * ClosePopup plays the animation backwards, then restores time and deactivates the object.
 */
using UnityEngine;
using System.Collections;

class HudHelpPopUp : MonoBehaviour
{
	private UILabel m_helpText;
	private UILabelTicker m_helpTextTicker;	
	private AnimationState m_anim;
	
	bool m_isClosing;

    void Awake()
    {
		g_instance = this;
		m_helpText = gameObject.GetComponentInChildren<UILabel>();
		m_helpTextTicker = gameObject.GetComponentInChildren<UILabelTicker>();		
		m_anim = gameObject.animation[ "FadeUp" ];
		// The popup starts hidden; ShowMessage reactivates it.
		gameObject.SetActiveRecursively( false );
    }
	
	
	void OnDisable()
	{
		m_isClosing = false;
	}

    public void ShowMessage( string message, bool theBoss = false )
    {
		m_anim.time = 0.0f;
		m_anim.speed = 1.0f;
		gameObject.animation.Play();
				
		gameObject.SetActiveRecursively( true );
		
		m_helpText.text = message;
		m_helpTextTicker.Setup( m_helpText );
		
		Time.timeScale = 0.0f;
    }
	
	public bool IsShowing(){ return gameObject.active; }
		
	public void Close()
	{
		// Close requests made while the reverse animation runs are ignored. OnDisable clears the
		// flag if the object is switched off mid-close.
		if ( m_isClosing )
			return;
		
        StartCoroutine( ClosePopup() );
    }

	void OnPress( bool isPressed )
	{
		if( isPressed && IsShowing() )
		{
			if( m_helpTextTicker.AllTextDisplayed() )
				Close();
			else
				m_helpTextTicker.FastForward( 5.0f );
		}
	}

    IEnumerator ClosePopup()
    {
		m_isClosing = true;

		// Don't totally pause because we don't want to stop the animations
        Time.timeScale = 0.001f;
			
		// At time scale 0.001, a speed of -1000 gives an effective speed of about -1, so the fade
		// plays backwards at normal rate.
		m_anim.speed = -1000.0f;
		gameObject.animation.Play();
		
        while ( gameObject.animation.isPlaying )
            yield return 0;
			
        Time.timeScale = 1.0f;
        gameObject.active = false;

		m_isClosing = false;
    }




    private static HudHelpPopUp g_instance = null;
	public static HudHelpPopUp Instance() { return g_instance; }
}
