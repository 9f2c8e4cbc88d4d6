/*
 * Singleton help popup. ShowMessage activates it with the text and either the boss icon or the
 * engineer icon. Each enable restarts a fade box from transparent toward 0.8 alpha. A Continue
 * button press hides the popup again.
 */
using UnityEngine;

class FrontEndHelpPopUp : MonoBehaviour
{	
	public SpriteText 		m_helpText = null;
	public MeshRenderer		m_bossIcon = null;
	public MeshRenderer		m_engineerIcon = null;
	public MeshRenderer		m_fadeBox = null;
	
	private Color			m_fadeColor = Color.black;
	private float 			m_targetFade = 0f;
	
	private static FrontEndHelpPopUp g_instance = null;
	
	void Awake()
	{
		g_instance = this;
		gameObject.active = false;
	}
	
	void OnEnable()
	{
		m_fadeColor.a = 0f;
		m_fadeBox.renderer.material.SetColor("_Color", m_fadeColor);
		
		m_targetFade = 0.8f;
		
		gameObject.SetActiveRecursively(true);
	}
	
	void OnDisable()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void ShowMessage(string message, bool theBoss)
	{
		gameObject.active = true;
		m_helpText.Text = message;
		m_helpText.UpdateMesh();
		m_bossIcon.enabled = theBoss;
		// Exactly one of the two icons is shown.
		m_engineerIcon.enabled = m_bossIcon.enabled == false;
	}
	
	public void OnButtonPressed(string buttonName)
	{
		if(buttonName == "Continue")
		{
			gameObject.active = false;
		}
	}
	
	void Update()
	{
		// At 60 fps the factor is 1/60 * 3 = 0.05, so each frame closes about 5% of the remaining
		// gap to 0.8.
		m_fadeColor.a = Mathf.Lerp(m_fadeColor.a, m_targetFade, Time.deltaTime * 3f);
		m_fadeBox.renderer.material.SetColor("_Color", m_fadeColor);
	}
	
	public static FrontEndHelpPopUp Instance()
	{
		return g_instance;
	}
}
