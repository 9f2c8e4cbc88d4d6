/*
 * Runs the first-run name prompt. Update copies the text-entry popup's text into a label and opens
 * the entry on a click, a single touch or when a ten-second countdown runs out. An entered name is
 * checked by IsValidName and then sent to the R2User component added in Awake. Its status callback
 * either shows a taken or not-allowed prompt, or creates the profile and starts a new game.
 * m_loading and R2User.IsBusy stop ShowNameEntry from reopening the entry while a request or load
 * is under way.
 */
using UnityEngine;
using System.Collections.Generic;

class ProfileSelectPopup : MonoBehaviour
{	
	private FrontEndTextEntryPopup 	m_nameEntry;

	private UILabel				    m_nameEntryLabel;
	private UILabel				    m_promptLabel;

    private R2User                  m_r2User;

    private GameObject              m_flashingIcon;

	/// <summary>
	/// Seconds until the entry opens by itself. It is set to -1 once triggered, so the countdown
	/// fires only once.
	/// </summary>
	private float                   m_autoPressTimer = 10.0f;

	private string                  m_enteredName = string.Empty;
	
	private bool                    m_loading = false;

	void Awake()
	{
		m_nameEntry 		= gameObject.GetComponentInChildren<FrontEndTextEntryPopup>();
	
		m_nameEntryLabel 	= GameObjectUtils.GetChildComponent<UILabel>( transform, "NameEntryLabel" );
		m_promptLabel 	    = GameObjectUtils.GetChildComponent<UILabel>( transform, "PromptLabel" );

        m_r2User            = gameObject.AddComponent<R2User>();

        m_flashingIcon      = GameObjectUtils.FindChildGameObject( transform, "FlashingIcon" );

        SetPromptLabel( false, false );

		m_loading           = false;
	}
	
	void Update ()
	{
		m_nameEntryLabel.text = m_nameEntry.GetText();
		
	    // Keeping the previous value makes the auto-press fire only on the frame the timer crosses
	    // zero. For example, 0.01 before and -0.006 after triggers it, while later frames start
	    // from a value already at or below zero.
	    float t = m_autoPressTimer;
	    m_autoPressTimer -= Time.deltaTime;
		
	    bool autoTrigger = (t > 0.0f && m_autoPressTimer <= 0.0f );
		
	    if( autoTrigger ||
	        Input.GetMouseButtonDown(0) ||
	        ( Input.touchCount == 1 &&  Input.GetTouch( 0 ).phase == TouchPhase.Began ) )
	    {
	        ShowNameEntry();
		    // The timer stays negative even if ShowNameEntry declined to open the entry, so the
		    // auto-press cannot fire again.
		    m_autoPressTimer = -1.0f;
	    }
	}

    bool IsValidName( string name )
    {
        if( name.Length == 0 || name == string.Empty )
        {
            return false;
        }

        // in non-English languages, basically any characters are OK
        if( ProfileManager.Instance().GetLanguage() != "English" )
        {
            return true;
        }

        // Also fail if we have no alpha-numeric characters in the string.
	    for( uint i = 0; i < name.Length; ++i )
        {	
            // One letter or digit anywhere is enough: "--a" passes and "!!!" fails.
            if( char.IsLetterOrDigit( name[(int)i] ) == true )
            {
                return true;
            }
        }

        return false;
    }

	void OnNameEntered( string name )
	{
        if( IsValidName( name ) == false )
        {
            SetPromptLabel( false, false );
			m_nameEntryLabel.text = string.Empty;
			return;
        }
        else
        {
            m_enteredName = name;
            // The name is kept because OnNameVerified receives only a status and needs the name to
            // create the profile.
            m_r2User.RegisterUserName( name, OnNameVerified );
        }
	}

    void OnNameVerified( R2User.eStatus status )
    {
        if( status != R2User.eStatus.OK )
        {
			// Any failure status other than taken or rude shows the plain enter-your-name prompt.
			SetPromptLabel( ( status == R2User.eStatus.NAME_TAKEN ), ( status == R2User.eStatus.NAME_TOO_RUDE ) );
			m_nameEntryLabel.text = string.Empty;
        }
        else
        {
			// This is set before loading so that a later tap cannot reopen the entry.
			m_loading = true;
            ProfileManager.Instance().CreateProfile( 0, m_enteredName );

			AnalyticsTracker.Instance().NewInstall();
			AnalyticsTracker.Instance().StartSession();
			
			Dictionary<string, string> params_dictionary = AnalyticsTracker.Instance().GetParamsDictionary();
			AnalyticsTracker.Instance().LogEvent( "NewPlayerName", params_dictionary );
			
            FlowController.Instance().LoadNewGame();
			
			if( AntiPiracy.IsPirateCopy() == true )
			{
				FlurryBinding.logEvent( "PIRATE COPY INSTALLED", false );
			}
			else
			{
				FlurryBinding.logEvent( "GENUINE COPY INSTALLED", false );
            }
			
            PlayerInventory.Instance().ReadFromServer();
        }
    }

    void ShowNameEntry()
    {
		if( m_loading == false &&
			m_nameEntry.enabled == false &&
			m_r2User.IsBusy() == false )
		{
	        m_nameEntry.Enter( OnNameEntered );
		}
    }

    /// <summary>
    /// Taken wins over rude if both are true. Each branch uses a localisation key or a fixed
    /// English string, chosen by BuildSettings. The icon flashes only with the plain prompt.
    /// </summary>
    void SetPromptLabel( bool dupeName, bool rudeName )
    {
        if( dupeName == true )
        {
			m_flashingIcon.SetActiveRecursively(false);
			if(BuildSettings.UseLocalisedStrings())
            {
				m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Taken");
			}
            else
            {
				m_promptLabel.text = "Player name is taken, please enter a different name";
            }
            return;
        }
        else if( rudeName == true )
        {
			m_flashingIcon.SetActiveRecursively(false);
        	if(BuildSettings.UseLocalisedStrings())
            {
				m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Not_Allowed");
			}
            else
            {
				m_promptLabel.text = "Name not allowed, please enter a different name";
			}
            return;
        }
        else
        {
			m_flashingIcon.SetActiveRecursively(true);
			if(BuildSettings.UseLocalisedStrings())
            {
				m_promptLabel.text = Localization.instance.Get("TEXT_PlayerName_Enter");
			}
            else
            {
				m_promptLabel.text = "Please enter your name";
			}
        }
    }
}
