/*
 * Runs the boot splash as a coroutine. It waits some frames, boots the game through FlowController
 * and shows the publisher logos for a timed spell. It then shows the loading logo until
 * ExtractionData, GlobeDataController and Globe all exist, fades its own renderers out, turns UI
 * input back on and destroys itself.
 */
using System.Collections;
using UnityEngine;

class BootFrontend : MonoBehaviour
{
	public GameObject m_prinetiaLogo;
	public GameObject m_sylaVoLogo;
	public GameObject m_LoadingScreenLogo;
	public GameObject m_LoadingScreenSpinner;
	public GameObject m_blackPanel;

	public int m_yieldFrames = 10;
	
	UILabel m_loadingText;

	void Awake()
	{
		// Blocked here and released only after the fade at the end of Start, so no UI click lands
		// during boot.
		UICamera.ignoreInput = true;
		m_loadingText = m_LoadingScreenSpinner.GetComponentsInChildren< UILabel >( true )[ 0 ];

		m_prinetiaLogo.SetActiveRecursively( false );
		m_sylaVoLogo.SetActiveRecursively( false );
		m_LoadingScreenLogo.SetActiveRecursively( false );
		m_LoadingScreenSpinner.SetActiveRecursively( true );
		m_blackPanel.SetActiveRecursively( true );

		// -1 keeps the screen from sleeping while loading.
		Screen.sleepTimeout = -1;
	}
	
	IEnumerator	Start()
	{
		// Gives the scene m_yieldFrames frames (10 by default) before BootGame is called.
		for( int lii = 0 ; lii < m_yieldFrames ; ++lii )
		{
			yield return 0;
		}

		FlowController.Instance().BootGame();

		bool chinese = LocaleAndroid.GetLanguageName() == "Chinese";
		m_prinetiaLogo.SetActiveRecursively( !chinese );
		m_sylaVoLogo.SetActiveRecursively( chinese );
		// Both waits measure from start_time. The Chinese branch adds 2 later, so its two logos
		// get 2 s each, 4 s in all, against 3 s for the single logo.
		double timeout = chinese ? 2.0f : 3.0f;
		double start_time = CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
		while( CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() - start_time < timeout )
		{
			yield return 0;
		}
		
		if( chinese )
		{
			timeout += 2.0;
			
			m_prinetiaLogo.SetActiveRecursively( true );
			m_sylaVoLogo.SetActiveRecursively( false );
			yield return 0;
			yield return 0;
			while( CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe() - start_time < timeout )
			{
				yield return 0;
			}
			
			if( Localization.instance != null )
			{
				Localization.instance.currentLanguage = "Chinese";
			}
			
			m_loadingText.text = Localization.instance.Get("TEXT_Loading_Loading");
		}

		m_LoadingScreenLogo.SetActiveRecursively( true );
		m_blackPanel.SetActiveRecursively( false );
		m_prinetiaLogo.SetActiveRecursively( false );

		yield return 0;
		yield return 0;
		
		// Polls once per frame until all three singletons exist.
		while( ExtractionData.Instance() == null || GlobeDataController.Instance() == null || Globe.Instance() == null )
		{
			yield return 0;
		}
		
		m_LoadingScreenSpinner.SetActiveRecursively( false );
		
		Renderer[] loading_logo_renderers = this.gameObject.GetComponentsInChildren< Renderer >();
		float alpha = 1.0f;
		while( alpha > 0.0f )
		{
			// Alpha falls by 0.5 per second, so the fade from 1 to 0 takes about 2 seconds.
			alpha = Mathf.MoveTowards( alpha, 0.0f, 0.5f * Time.deltaTime );
			foreach( Renderer renderer in loading_logo_renderers )
			{
				if( renderer.material.HasProperty( "_Color" ) )
				{
					Color colour = renderer.material.GetColor( "_Color" );
					colour.a = alpha;
					renderer.material.SetColor( "_Color", colour );
				}
			}
			yield return 0;
		}
		
		UICamera.ignoreInput = false;
		
		Object.Destroy( gameObject );
	}
}
