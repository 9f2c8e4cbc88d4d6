using UnityEngine;

public class TitleScreen : MonoBehaviour 
{
	public Animation m_fadeTitles;
	
	private SpriteText m_prompt;
	private float	m_timer;

	void Awake()
	{
		m_prompt = transform.GetComponentInChildren<SpriteText>();
		m_prompt.transform.rotation = Camera.mainCamera.transform.rotation;

		gameObject.active = false;		
	}

	// Update is called once per frame
	void Update () 
	{
		m_timer += Time.deltaTime * 5;

		Color color = Color.white;
		color.a = 0.5f + Mathf.Sin(m_timer) * 0.25f;
		m_prompt.SetColor(color);	
	}
	
	
	public void OnButtonPressed(string buttonName)
	{
		if(buttonName == "Start")
		{
			if(FrontEndScreens.Instance().GetScreen("CompanyLogoScreen").gameObject.active == true)
				return; // ignore because we're in intro
			
			StartScreen startScreen = FrontEndScreens.Instance().GetScreen<StartScreen>();
			if(startScreen != null)
			{
				m_fadeTitles.Play();
				gameObject.active = false;
				startScreen.gameObject.active = true;
			}
		}
	}

	public void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
		m_fadeTitles.gameObject.SetActiveRecursively(true);
	}



	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
		
		// we must disable in onDisable else things like the logo scren will remain viewable
		// until the fading is completed
		if(m_fadeTitles && m_fadeTitles.isPlaying == false)
			m_fadeTitles.gameObject.SetActiveRecursively(false);
	}

}
