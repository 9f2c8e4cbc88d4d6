/*
 * Shows a logo that stays opaque for two seconds, fades out over the next two and then hides
 * itself. Enabling it also switches on the title screen. On start it waits for the front-end audio
 * manager and then triggers its helicopter sound.
 */
using UnityEngine;
using System.Collections;

public class CompanyLogoScreen : MonoBehaviour
{
	
	
	private Material 	m_material = null;
	private float		m_timer = 0f;
	
	
	void Awake()
	{
		MeshRenderer mr = transform.GetComponentInChildren<MeshRenderer>();
		// Gives the renderer its own material copy, so the fade set in Update changes only this
		// screen.
		m_material = new Material(mr.material);
		mr.material = m_material;
		
		gameObject.active = false;
	}
	
	IEnumerator Start()
	{
		while(FrontEndAudioManager.Instance() == null)
			yield return 0;
		
		FrontEndAudioManager.Instance().OnTriggerHelicopter();
	}
	
	public void OnEnable()
	{
		transform.EnableRecursive(true);
		
		FrontEndScreens.Instance().GetScreen("TitleScreen").gameObject.active = true;
	}
	
	void OnDisable()
	{
		transform.EnableRecursive(false);
	}
	
	void Update()
	{
		m_timer += Time.deltaTime;
		if(m_timer > 4f)
		{
			gameObject.active = false;
		}
		else if(m_timer > 2f)
		{
			
			Color c = Color.white;
			// At m_timer 3 the alpha is (4 - 3) * 0.5 = 0.5.
			c.a = (4f - m_timer) * 0.5f;
			m_material.SetColor("_Color", c);
		}
	}
}
