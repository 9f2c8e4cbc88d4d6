/*
 * Shows and hides a loading overlay built from a prefab. Show instantiates the widget under this
 * object, sets a tip, plays the fade-in and blocks UI input. An optional callback runs only after
 * the fade and text tickers finish and the profile has been saved. Hide plays the fade-out,
 * destroys the widget and restores input.
 */
using UnityEngine;
using System.Collections;

class LoadingScreen15 : MonoBehaviour 
{	
	private static LoadingScreen15 g_instance = null;
	
	public static LoadingScreen15 Instance()
	{
		return g_instance;
	}
	
	public GameObject m_widgetPrefab;
	GameObject m_widgetGO;
	
    /// <summary>
    /// Used only when localized strings are off; one is picked at random each time.
    /// </summary>
    public string[] m_tips = new string[]{"Keep moving","Do better"};
	public string[] m_tipLocalizedTextIDs;
	
	Animation m_animation;
	UILabelTicker[] m_tickers;
	UILabelTicker m_tipsTicker;
	
	void Awake()
	{
		g_instance = this;
	}
	
	private string GetNextTip()
	{
		if(!BuildSettings.UseLocalisedStrings())
		{
			int tipNum = Random.Range(0,m_tips.Length);
			return m_tips[tipNum];
		}
		
		// Localized tips rotate from the saved index. The loop tries each ID once, wrapping to 0,
		// and skips IDs whose lookup returns the ID itself. Example with 3 IDs and m_tipNumber 2:
		// index 2 is tried, and if it resolves, 3 is stored, so the next call wraps to 0.
		int index = PettyData.Instance().m_tipNumber;
		
		if(m_tipLocalizedTextIDs.Length == 0)
		{
			return string.Empty;
		}
		
		for(int i = 0; i < m_tipLocalizedTextIDs.Length; ++i)
		{
			
			if(index >= m_tipLocalizedTextIDs.Length)
			{
				index = 0;
			}
			
			string text = Localization.instance.Get(m_tipLocalizedTextIDs[index]);
			
			if(text != m_tipLocalizedTextIDs[index])
			{			
				PettyData.Instance().m_tipNumber = index + 1;			
				return text;
			}
			++index;
		}
		
		return string.Empty;
		
	}
	
	public delegate void FinishedFadeInCallback();
	public void Show(FinishedFadeInCallback callback)
	{
		m_widgetGO = Instantiate(m_widgetPrefab) as GameObject;
		m_widgetGO.name = m_widgetPrefab.name;
		
		m_widgetGO.transform.parent = transform;
		m_widgetGO.transform.localPosition = Vector3.zero;
		m_widgetGO.transform.localScale = Vector3.one;
		m_widgetGO.transform.localRotation = Quaternion.identity;
		m_animation = gameObject.GetComponentInChildren<Animation>();
		m_tickers = gameObject.GetComponentsInChildren<UILabelTicker>();
		m_tipsTicker = GameObjectUtils.GetChildComponent<UILabelTicker>(transform,"MainTipText");
		
		m_tipsTicker.SetText(GetNextTip());
				
		m_animation.Rewind("MasterFadeIn");
		m_animation.Play("MasterFadeIn");
		
		UICamera.ignoreInput = true;
		
		if (callback != null)
			StartCoroutine(CallbackWhenFinished(callback));
	}
	
	public bool IsFinishedFading()
	{
		if (m_widgetGO == null)
			return true;
		
		// True once the widget is gone, or when its animation has stopped and every ticker has
		// shown all its text.
		if (!m_animation.isPlaying && AreTickersFinished())
			return true;
		
		return false;
	}
	
	IEnumerator CallbackWhenFinished(FinishedFadeInCallback callback)
	{
		float timeout = Time.realtimeSinceStartup + 15f;
		// Waits up to 15 real seconds for the fade-in and tickers, forcing the time scale to 1
		// meanwhile. The save wait that follows has its own 5-second limit, and the callback runs
		// whether or not either wait timed out.
		while((m_animation.isPlaying || !AreTickersFinished() ) && timeout > Time.realtimeSinceStartup)
		{
			Time.timeScale = 1f;
			yield return 0;
		}

		yield return 0;
		yield return 0;
		
		//Save the profile - it's safer to do it while the loading screen is up.
		Debug.Log("Waiting to save");
		timeout = Time.realtimeSinceStartup + 5.0f;
		while(!ProfileManager.Instance().IsSafeToSave(true) && Time.realtimeSinceStartup < timeout )
		{
			yield return 0;
		}
		Debug.Log("Trying to save timedout=" + (Time.realtimeSinceStartup >= timeout));
		ProfileManager.Instance().SaveSettings();
		ProfileManager.Instance().Save(true);
		
		callback();
	}
	
	public void Hide()
	{
		// With an empty player token, leaderboard data is initialised with the profile's player
		// name before hiding.
		if (R2Settings.Instance().PlayerToken() == string.Empty)
		{
			LeaderboardData.Instance().Initialise(ProfileManager.Instance().GetPlayerName());
		}	
		
		StartCoroutine(SaveAndHide());
	}
	
	IEnumerator SaveAndHide()
	{
		if (m_animation != null)
		{
			m_animation.Rewind("MasterFadeOut");
			m_animation.Play("MasterFadeOut");
		}
			
		while(m_animation != null && m_animation.isPlaying)
		{
			Time.timeScale = 1f;
			yield return 0;
		}

		// Clearing the references makes IsFinishedFading and AreTickersFinished return true until
		// the next Show.
		Destroy(m_widgetGO);
		m_widgetGO = null;
		m_animation = null;
		m_tickers = null;
		m_tipsTicker = null;
		
		UICamera.ignoreInput = false;
	}
	
	bool AreTickersFinished()
	{
		if (m_tickers == null)
			return true;
		
		foreach(UILabelTicker ticker in m_tickers)
		{
			if (!ticker.AllTextDisplayed())
				return false;
		}
		return true;
	}
	
	
}
