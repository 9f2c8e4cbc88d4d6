/*
 * Shows a syncing dialog when the app resumes if R2TimeSync has not yet synced, and hides it once
 * syncing completes. Resuming waits 60 frames before checking, and pausing stops the coroutines.
 * The dialog root (first child) starts hidden, and its first UILabel, found even while inactive,
 * holds the message.
 */
using UnityEngine;
using System.Collections;

class SyncingDialog: MonoBehaviour
{
	UILabel m_label;
	GameObject m_dialogRoot;
	private static SyncingDialog   g_instance = null;
	public static SyncingDialog Instance()
	{
		return SyncingDialog.g_instance;
	}
	
	void Awake()
	{
	  g_instance = this;
		m_label = this.gameObject.GetComponentsInChildren<UILabel>(true)[0];
		m_dialogRoot = this.transform.GetChild(0).gameObject;
		
		m_dialogRoot.SetActiveRecursively(false);
	}
	
	public void TestingServerTime()
	{
		OnApplicationPause(false);
	}
	
	void OnApplicationPause(bool pause)
	{
		// Calls Awake first when it has not run, so the fields are set before use.
		if(g_instance == null)
		{
			Awake();
		}
		
		m_dialogRoot.SetActiveRecursively(false);
		
		if(pause)
		{
			// This stops both ShowSyncingMessage and any UpdateLabel it started.
			StopAllCoroutines();
		}
		else
		{
			StartCoroutine(ShowSyncingMessage());
		}
	}

    IEnumerator ShowSyncingMessage()
    {
        // Let the game breath for a little while before checking to see if we're synced.
        int frames = 0;
        while (frames < 60)
        {
            yield return 0;
            frames++;
        }
        
        if (R2TimeSync.Instance().HasSynced())
		{
			yield break;
		}
        
        m_dialogRoot.SetActiveRecursively(true);
        StartCoroutine( UpdateLabel() );
        while (R2TimeSync.Instance().IsBusy())
		{
			yield return 0;
		}
		
		// Waits until a sync has succeeded and no request is still in progress.
		while (!R2TimeSync.Instance().HasSynced() || R2TimeSync.Instance().IsBusy())
		{
			yield return 0;
		}

        m_dialogRoot.SetActiveRecursively(false);
    }

    IEnumerator UpdateLabel()
    {
        if (!BuildSettings.UseLocalisedStrings())
        {
            m_label.text = "Syncing With Server";
        }
        else
        {
            m_label.text = Localization.instance.Get("TEXT_Syncing");
        }

        int frames = 0;
        // After 300 frames, the label changes to ask for a network connection.
        while (frames < 300)
        {
            yield return 0;
            frames++;
        }

        if (!BuildSettings.UseLocalisedStrings())
        {
            m_label.text = "Please turn on your net connection";
        }
        else
        {
            m_label.text = Localization.instance.Get("TEXT_Net_Turn_On");
        }
    }
}
