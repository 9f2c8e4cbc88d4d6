/*
 * Keeps a static handle to the most recently awakened pause button, which opens the pause dialog
 * when clicked while its object is active.
 */
using UnityEngine;

class OverlayPauseButton : MonoBehaviour
{
	
	private static OverlayPauseButton g_instance = null;
	public static OverlayPauseButton Instance()
    {
	    return g_instance;
    }
	
	void Awake()
	{
		g_instance = this;
		SetButtonEnabled(true);
	}
	
	void OnClick()
	{
		if(gameObject.active==true)
		DialogManager.Instance().ShowPause();
	}
	
	public void SetButtonEnabled( bool state )
	{
		if(gameObject.active!=state)
		gameObject.SetActiveRecursively(state);
	}
}
