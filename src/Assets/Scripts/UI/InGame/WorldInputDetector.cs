/*
 * Each press turns player input back on. Five frames after release, PlayerControls is set to
 * ignore input again.
 */
using UnityEngine;

class WorldInputDetector : MonoBehaviour {

	int m_countDown = 0;
	
	bool m_isPressed = true;
	
	void OnPress(bool isPressed)
	{
		PlayerControls.Instance().m_ignorePlayerInput = false;
		m_isPressed = isPressed;
		m_countDown = 5;
	}
	
	void Update()
	{
		if( !m_isPressed && m_countDown > 0 )
		{
			--m_countDown;
			if( m_countDown == 0 )
			{
				PlayerControls.Instance().m_ignorePlayerInput = true;
			}
		}
	}
}
