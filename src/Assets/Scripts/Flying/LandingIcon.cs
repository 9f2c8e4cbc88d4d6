/*
 * Shows this object's renderer only while the local player is at or above its height, and hides it
 * once the player drops below.
 */
using UnityEngine;

internal class LandingIcon : MonoBehaviour 
{
    	
	private Transform 	m_playerTransform;
	private bool		m_isVisible = true;
	
		
	
	private void Awake()
	{
		// A LocalPlayer must exist when Awake runs, because its transform is cached here and read
		// every frame.
		LocalPlayer player = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		m_playerTransform = player.transform;
	}
	
		
	private void Update()
	{
		bool wantsToBeVisible = m_playerTransform.position.y >= transform.position.y;
			
		// Sets renderer.enabled only when visibility flips, not every frame.
		if (wantsToBeVisible != m_isVisible)		
		{
			renderer.enabled = wantsToBeVisible;
			m_isVisible = wantsToBeVisible;
		}
	}
}
