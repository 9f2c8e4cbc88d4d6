using UnityEngine;

// Manages and monitors the flow of control between screens.

public class FrontEndFlow : MonoBehaviour
{
	// The first screen that appears when control passes to the front end:
	public string m_firstScreenType = null;
	
	private static FrontEndFlow g_instance = null;
	void Awake()
	{
		g_instance = this;
		DontDestroyOnLoad(this.gameObject);
	}
	
	void OnEnable()
	{
		if(m_firstScreenType == null)
			return;
		
		GameObject screen = FrontEndScreens.Instance().GetScreen(m_firstScreenType);
		if(screen != null)
		{
			screen.active = true;
		}
		gameObject.active = false;
	}
	
	public bool HasJustStarted(string typeName)
	{
		if(gameObject.active && m_firstScreenType == typeName)
			return true;
		
		return false;
	}
	
	public static FrontEndFlow Instance()
	{
		return g_instance;
	}
}
