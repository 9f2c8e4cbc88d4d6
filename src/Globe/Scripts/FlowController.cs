/*
 * Drives the game's scene flow as a persistent singleton state machine. Each public loader rejects
 * a repeat of the current state or any call while m_loading is set, records the new state, stops
 * this object's coroutines and shows LoadingScreen15 with a callback. Once the loading screen has
 * faded in and saved, the callback starts a coroutine that swaps scenes, waits for the next
 * scene's singleton to appear, hides the loading screen and clears m_loading. BootGame starts the
 * title sequence, and PettyData carries the globe position between the front end and other scenes.
 */
using UnityEngine;
using System.Collections;

class FlowController : MonoBehaviour 
{
	private static FlowController g_instance = null;
	public static FlowController Instance(){return g_instance;}

	enum eState
	{
		/// <summary>
		/// Zero is the value m_state holds until BootGame sets INITIALISED.
		/// </summary>
		UNINITIALISED=0,
		INITIALISED,
		TITLE_SCREEN,
		PRE_TUTORIAL,
		POST_TUTORIAL,
		FRONTEND,
		MISSION,
		RESULTS
	};
	
	eState m_state;
	
	/// <summary>
	/// True from a loader's start until its coroutine finishes. It blocks every other loader
	/// meanwhile, except LoadResultsScreen, which checks only the state.
	/// </summary>
	bool m_loading = false;
	
	public bool m_simulateMissions = true;
	
	void Awake()
	{
		g_instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	void CreateLoadingScreen()
	{
	}
	
	//---------------------------------------------------------------------
	public void BootGame()
	{
		m_state = eState.INITIALISED;

		StartCoroutine( LoadTitleScreen() );
	}
	//**********************************
	public IEnumerator LoadTitleScreen()
	{
		yield return 0;
		// The data scene is loaded only when no ExtractionData exists, so returning to the title
		// does not add a second copy.
		if (ExtractionData.Instance() == null)
		{
			Application.LoadLevelAdditiveAsync("ExtractionData15");
		}
		if (Localization.instance != null)
		{
			Localization.instance.currentLanguage = Localization.instance.currentLanguage;
		}
		
		//Just being sure this gets killed. Because BackGround cam needs to come back.
		if (GlobeController.Instance () != null)
		{
			Destroy(GlobeController.Instance ().gameObject);
		}
		
		yield return 0;
		Debug.Log ("Load TitleScreen15");
		Application.LoadLevelAdditiveAsync("TitleScreen15");
		m_state = eState.TITLE_SCREEN;
		if (R2TimeSync.Instance() != null)
		{
			R2TimeSync.Instance().SyncTimeWithServer ();
		}
		// The Globe scene is loaded only after a GlobeDataController exists, which is polled once
		// per frame.
		while(GlobeDataController.Instance() == null)
		{
			yield return 0;
		}
		Application.LoadLevelAdditiveAsync("Globe");
	}
	

	//---------------------------------------------------------------------
	public void LoadNewGame()
	{
		LoadFrontEnd();
	}
	
	
	//---------------------------------------------------------------------
	public void LoadPreMissionStory()
	{
		if (m_state == eState.PRE_TUTORIAL || m_loading)
			return;
		
		// The campaign position is stored so LoadFrontEndCoroutine later aims the globe at it.
		PettyData.Instance ().m_globeLong = PlayerLocationData.Instance ().GetCampaignLong ();
		PettyData.Instance ().m_globeLat = PlayerLocationData.Instance ().GetCampaignLat ();
		
		m_state = eState.PRE_TUTORIAL;
		m_loading = true;
		
		// Any coroutine still running on this object from an earlier load is cancelled before the
		// new one is queued.
		StopAllCoroutines();
		
		LoadingScreen15.Instance().Show(LoadingScreenReadyForPreMissionStory);
	}
	void LoadingScreenReadyForPreMissionStory()
	{
		StartCoroutine(LoadFreshSceneCoroutine("Pre_Mission_StoryScreen"));
	}
	
	//---------------------------------------------------------------------
	public void LoadPostMissionStory()
	{
		if (m_state == eState.POST_TUTORIAL || m_loading)
			return;
		
		m_state = eState.POST_TUTORIAL;
		m_loading = true;
		
		StopAllCoroutines();
		
		LoadingScreen15.Instance().Show(LoadingScreenReadyForPostMissionStory);
		
	}
	void LoadingScreenReadyForPostMissionStory()
	{
		StartCoroutine(LoadFreshSceneCoroutine("Post_Mission_StoryScreen"));
	}
	
	//---------------------------------------------------------------------
	private IEnumerator LoadFreshSceneCoroutine(string sceneName)
	{
		// The previous scene is replaced by EmptyScene, which is fully loaded before the target
		// scene, so the two never coexist.
		AsyncOperation async = Application.LoadLevelAsync("EmptyScene");
		
		yield return async;
		
		Application.LoadLevel(sceneName);
		
		LoadingScreen15.Instance().Hide();
		while(!LoadingScreen15.Instance().IsFinishedFading())
		{
			yield return 0;
		}
		
		// The time scale and m_loading are reset only after the fade-out ends, so no new load can
		// start mid-fade.
		Time.timeScale = 1.0f;
		m_loading = false;
	}
	
	//---------------------------------------------------------------------
	public void LoadFrontEnd()
	{
		if (m_state == eState.FRONTEND || m_loading)
			return;
		
		m_state = eState.FRONTEND;
		
		StopAllCoroutines();
		
		m_loading = true;
		LoadingScreen15.Instance().Show(LoadingScreenReadyForFrontEnd);
		
		
	}
	
	void LoadingScreenReadyForFrontEnd()
	{
		StartCoroutine( LoadFrontEndCoroutine() );		
	}
	
	IEnumerator LoadFrontEndCoroutine()
	{
		Debug.Log ("Load EmptyScene");
		// The previous scene is replaced by EmptyScene; the Globe is loaded only when none exists.
		Application.LoadLevel("EmptyScene");
		if( GlobeController.Instance() == null )
		{
			Application.LoadLevelAdditive("Globe");
		}
		
		while( GlobeController.Instance() == null )
		{
			yield return 0;
		}
		
		GlobeController.Instance().EnableRenderering(true);
		// Restores the position and zoom saved in PettyData by LoadMissionCoroutine or
		// LoadPreMissionStory.
		GlobeController.Instance().SetTarget(PettyData.Instance().m_globeLong, PettyData.Instance().m_globeLat,1);
		GlobeController.Instance().SetTargetZoomScale(PettyData.Instance().m_globeZoomScale);
		
		Application.LoadLevelAdditive ("Frontend15");
		
		// The front end counts as loaded once its FrontEndStateController singleton appears.
		while( FrontEndStateController.Instance() == null )
		{
			yield return 0;
		}
		
		LoadingScreen15.Instance().Hide();
		m_loading = false;
	}
	

		

	//---------------------------------------------------------------------
	public bool LoadMission()
	{
		// Returns false when the request is rejected, and true once the loading screen has been
		// asked to show.
		if( m_state == eState.MISSION || m_loading)
			return false;
		
		if( LoadingScreen15.Instance() == null )
		{
			CreateLoadingScreen();
		}

		m_loading = true;
		m_state = eState.MISSION;
				
		StopAllCoroutines();
		
		LoadingScreen15.Instance().Show(LoadingScreenReadyForLoadMission);
		
		return true;
	}
	
	void LoadingScreenReadyForLoadMission()
	{
		StartCoroutine(LoadMissionCoroutine());
	}
	
	
	IEnumerator LoadMissionCoroutine()
	{
		//Store the current globe zoom and position so it can be put back once the Globe has loaded again.
		//Also destroy the existing Globe, as we don't want the Globe to be updated while loading into the 
		//mission. It would also negatively impact performance.
		if( GlobeController.Instance() != null )
		{
			PettyData.Instance().m_globeLong = GlobeController.Instance().GetLong();
			PettyData.Instance().m_globeLat = GlobeController.Instance().GetLat();
			PettyData.Instance().m_globeZoomScale = GlobeController.Instance().GetZoomScale();
			
			GlobeController.Instance().SetTargetZoomScale(PettyData.Instance().m_globeZoomScale);
				
			Destroy(GlobeController.Instance().gameObject);			
		}
		
		//Wait until the Globe is actually destroyed. It we don't do it then parts of it might
		//continue to linger into the mission scene.
		while( GlobeController.Instance() != null )
		{
			yield return 0;
		}

		Application.LoadLevel("LoadLevel");
		
		// The mission counts as loaded when the WorldGrid singleton exists and reports ready.
		while(WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
		{	
			yield return 0;
		}
		
		LoadingScreen15.Instance().Hide();
		m_loading = false;
	}
	

	//---------------------------------------------------------------------
	public void LoadResultsScreen()
	{
		if ( m_state == eState.RESULTS)
			return;
	
		Debug.Log ("LoadResultsScreen");
		
		StopAllCoroutines();
		
		StartCoroutine(LoadResultsScreenCoroutine());
		
	}
	
	//---------------------------------------------------------------------
	IEnumerator LoadResultsScreenCoroutine()
	{
		m_loading = true;
		m_state = eState.RESULTS;
		
		Application.LoadLevel("EmptyScene");
		
		// Waits for EmptyScene to finish loading, then waits eight more frames before the results
		// scene is requested.
		while(Application.isLoadingLevel)
		{
			yield return 0;
		}
		
		int numFrames = 8; // just to see if it is jittery resume
		for(int i=0; i<numFrames; i++)
		{
			yield return 0;
		}
		
		Debug.Log ("Now LoadResultsScreen");
		Application.LoadLevel ("ResultsScreen15");
		
		// Cleared straight after the load request, without waiting for the results scene.
		m_loading = false;
	}
}
