/*
 * Runs the title screen. Start waits for the FlowController, R2TimeSync and GlobeController
 * singletons and starts a server time sync. It then restores or picks the UI language and shows a
 * connecting dialog until time has synced. After that it either downloads an expansion file or
 * shows tap-to-start. StartGame loads profile 0 into the front end, or opens the profile popup
 * when no profile exists. m_showingTitle turns false once the game starts, which stops later
 * language changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class TitleScreen15 : MonoBehaviour
{
	public GameObject   	m_prolilePopup;
	public GameObject   	m_tapToStart;
	
	public GameObject		m_languageSelectPopup;
	public GameObject		m_languageChangeButton;
	
	public GameObject   	m_internetDialog;

	public GameObject       m_englishFlag;
	public GameObject       m_chineseFlag;
	public GameObject       m_japaneseFlag;
	public GameObject       m_koreanFlag;

    private bool            m_downloadPending = false;

    private UILabel         m_internetMsg;
	private UILabel			m_tapToStartMsg;

	private bool            m_showingTitle = true;

	private void Awake()
	{
        m_prolilePopup.SetActiveRecursively( false );
        // The label is found before the dialog is deactivated, using a lookup that also searches
        // inactive children.
        m_internetMsg = GameObjectUtils.GetComponentInChildrenInactive<UILabel>(m_internetDialog.transform);
		m_internetDialog.SetActiveRecursively( false );
		
		m_tapToStartMsg = GameObjectUtils.GetComponentInChildrenInactive<UILabel>(m_tapToStart.transform);
	}

	private IEnumerator Start()
	{
		while( FlowController.Instance() == null )
		{
			yield return 0;
		}

        if( BuildSettings.UseLocalisedStrings() == true )
        {
            m_internetMsg.text = Localization.instance.Get( "TEXT_Net_Connecting" );
        }
        else
        {
            m_internetMsg.text = "Connecting to the internet...";
        }

		while( R2TimeSync.Instance() == null )
		{
			yield return 0;
		}

        R2TimeSync.Instance().SyncTimeWithServer();

		while( GlobeController.Instance() == null )
		{
			yield return 0;
		}

		GlobeController.Instance().EnableRenderering( false );

		m_languageSelectPopup.SetActiveRecursively( false );
		m_languageChangeButton.SetActiveRecursively( false );

        m_tapToStart.SetActiveRecursively( false );
		
	    if( BuildSettings.UseLocalisedStrings() == true )
        {
			string language = ProfileManager.Instance().GetLanguage();
			// An empty stored language, such as the one ChangeLanguage leaves, falls back to the
			// device locale name.
			if( string.IsNullOrEmpty( language ) == true )
			{
				language = LocaleAndroid.GetLanguageName();
			}
				
			m_languageSelectPopup.SetActiveRecursively( false );
            m_languageChangeButton.SetActiveRecursively( true );
			
			SelectLanguage( language );
        }

        // The dialog appears only if the sync has not already finished. The loops first wait for
        // the request to end, then keep waiting until HasSynced reports true.
        if( R2TimeSync.Instance().HasSynced() == false )
        {
            m_internetDialog.SetActiveRecursively( true );
			
            while( R2TimeSync.Instance().IsBusy() == true )
            {
                yield return 0;
            }
			
	        while( R2TimeSync.Instance().HasSynced() == false )
	        {
	            yield return 0;
	        }
        }

        m_internetDialog.SetActiveRecursively( false );

        // Tap-to-start stays hidden while an expansion download is pending; DownloadCompleted
        // shows it afterwards.
        m_downloadPending = DownloadObb.Instance().ExpansionNeedsDownloading();

	    if( m_downloadPending == true )
	    {
	        DownloadObb.Instance().DownloadExpansion( DownloadCompleted );
	    }
	    else
	    {
	        // Waits until UI input is accepted again before showing the prompt.
	        while( UICamera.ignoreInput == true )
	        {
	            yield return 0;
	        }

	        m_tapToStart.SetActiveRecursively( true );
			
            ShowRateDialog();
	    }

        LocationController.Instance().RefreshLocation();
	}
	
	private void Update()
	{
        if( Input.GetKeyDown( KeyCode.Escape ) == true )
        {
			// Back closes the language popup by reselecting the current language, or English if
			// none is set. Otherwise Back quits.
			if( m_languageSelectPopup.active == true )
			{
				string language = Localization.instance.currentLanguage;
				if( string.IsNullOrEmpty( language ) == true )
				{
					language = "English";
				}
				
				SelectLanguage( language );
			}
			else
			{
            	Application.Quit();
			}
        }
	}

	public void StartGame()
	{
		// Taps are ignored until the title is showing, no download is pending and time has synced.
		// With localisation on, a language must also be chosen.
		if( m_showingTitle == false ||
			m_downloadPending == true ||
            R2TimeSync.Instance() == null || R2TimeSync.Instance().HasSynced() == false ||
			( string.IsNullOrEmpty( ProfileManager.Instance().GetLanguage() ) == true && BuildSettings.UseLocalisedStrings() ) )
		{
			return;
		}

		m_tapToStart.SetActiveRecursively( false );
		m_showingTitle = false;

        MusicManager.Instance().OnEnteredProfileScreen();

		ProfileManager profile_manager = ProfileManager.Instance();
	    if( profile_manager.ProfileExists( 0 ) == true )
	    {
	        profile_manager.Load( 0 );
			AnalyticsTracker.Instance().StartSession();

            // A profile still in the tutorial leaves its stage. If its unlocked stage index is 0,
            // the profile is also reset before the front end loads.
            if( GameStateDataController.Instance().IsTutorial() == true )
            {
                ExtractionData.Instance().QuitStage();

                if( GameStateDataController.Instance().GetUnlockedStageIndex() == 0 )
                {
                    GameStateDataController.Instance().OnResetProfile();
                }
            }

	        FlowController.Instance().LoadFrontEnd();
            PlayerInventory.Instance().ReadFromServer();
	    }
	    else
	    {
	        m_prolilePopup.SetActiveRecursively( true );
	    }
	}

    void DownloadCompleted( bool success )
    {
        if( success == true )
        {
            m_downloadPending = false;
	        m_tapToStart.SetActiveRecursively( true );
			
            ShowRateDialog();
        }
        else
        {
            Debug.LogWarning( "Failed to download expansion file, retrying..." );
            // A failed download retries immediately with the same callback and no limit on
            // attempts.
            DownloadObb.Instance().DownloadExpansion( DownloadCompleted );
        }
    }
	
	public void SelectChinese()
	{
		SelectLanguage( "Chinese" );
	}

	public void SelectEnglish()
	{
		SelectLanguage( "English" );
	}

	public void SelectJapanese()
	{
		SelectLanguage( "Japanese" );
	}
	
	public void SelectKorean()
	{
		SelectLanguage( "Korean" );
	}
	
	private void SelectLanguage( string language )
	{
		// Ignored after StartGame, so the language cannot change once the profile step begins.
		if( m_showingTitle == true )
		{
			ProfileManager.Instance().SetLanguage( language );
	        Localization.instance.currentLanguage = language;
			
	        m_languageSelectPopup.SetActiveRecursively(false);
	        m_languageChangeButton.SetActiveRecursively(true);
			
			// Only the matching flag is shown; a language outside these four hides all flags.
			m_englishFlag.SetActiveRecursively( ( language == "English" ) );
			m_chineseFlag.SetActiveRecursively( ( language == "Chinese" ) );
			m_japaneseFlag.SetActiveRecursively( ( language == "Japanese" ) );
			m_koreanFlag.SetActiveRecursively( ( language == "Korean" ) );

            if (BuildSettings.UseLocalisedStrings()) {
                m_tapToStartMsg.text = Localization.instance.Get("TEXT_TitleTap");
            }

			Dictionary<string, string> params_dictionary = AnalyticsTracker.Instance().GetParamsDictionary();
			params_dictionary.Add("Language", language);
			AnalyticsTracker.Instance().LogEvent("LanguageSelected", params_dictionary);
			
			if( TitleLogo.Instance() != null )
			{
				TitleLogo.Instance().Refresh();
			}
		}
	}
	
	public void ChangeLanguage()
	{
		if( m_showingTitle == true )
		{
			// Clearing the stored language blocks StartGame, when localised, until a language is
			// picked again.
			ProfileManager.Instance().SetLanguage( string.Empty );
			
	        m_languageSelectPopup.SetActiveRecursively(true);
	        m_languageChangeButton.SetActiveRecursively(false);
		}
	}

    void ShowRateDialog()
    {
        // The rate prompt is skipped when the profile records a crash.
        if( ProfileManager.Instance() != null && ProfileManager.Instance().HasAppCrashed() == false )
        {
            Appirater.OnAppLaunched();
        }
    }
}
