/*
 * Shows a single message for a set number of seconds over a dimming box, reached through a static
 * instance that Awake sets before deactivating the object. The timer alone decides whether the
 * text, panel and fade renderers are drawn. The object stays active after the message expires.
 */
using UnityEngine;
 
class FrontEndPurchasePopUp : MonoBehaviour
{
	public SpriteText	m_popupText;
	public MeshRenderer	m_panel;
	public MeshRenderer	m_fadeBox;
	
	Color 				m_fadeColor = Color.black;
	float 				m_targetFade;
	float				m_timer;
	
	void Awake()
	{
		g_instance = this;
		gameObject.active = false;
	}
	
	void OnEnable()
	{
		UpdateMeshes();
	}
	
	void OnDisable()
	{
		UpdateMeshes();
	}
	
	public void ShowMessage(string message,float time)
	{
		gameObject.active = true;
		
		m_popupText.Text = message;
		m_popupText.UpdateMesh();
		
		// The fade restarts from transparent only when no message is showing. A message that
		// replaces a visible one keeps the current dim.
		if(m_timer <= 0.0f)
		{
			m_fadeColor.a = 0.0f;
			m_fadeBox.renderer.material.SetColor("_Color",m_fadeColor);
		}
		
		m_timer = time;
		m_targetFade = 0.8f;

		UpdateMeshes();
	}
	
	public void Dismiss()
	{
		UpdateMeshes();
	}
	
	public bool IsShowing()
	{
		return (m_timer > 0.0f);
	}
	
	void Update()
	{
		// Alpha eases toward the target at rate 3 per second. At 60 fps it goes from 0 to Lerp(0,
		// 0.8, 0.05) = 0.04.
		m_fadeColor.a = Mathf.Lerp(m_fadeColor.a,m_targetFade,Time.deltaTime * 3.0f);
		m_fadeBox.renderer.material.SetColor("_Color",m_fadeColor);
		
		// The timer keeps falling below zero, so renderers stay hidden until the next ShowMessage.
		m_timer -= Time.deltaTime;
		if(m_timer <= 0.0f)
			Dismiss();
	}
	
	void UpdateMeshes()
	{
		m_popupText.renderer.enabled = (m_timer > 0.0f);
		m_panel.renderer.enabled = (m_timer > 0.0f);
		m_fadeBox.renderer.enabled = (m_timer > 0.0f);	
	}
	
	public static FrontEndPurchasePopUp Instance()
	{
		return g_instance;
	}
	
	static FrontEndPurchasePopUp g_instance = null;
    
}
