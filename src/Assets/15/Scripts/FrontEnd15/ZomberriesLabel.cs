/*
 * Shows the player's zomberries count, animating over one second from the last shown value to each
 * new value that Update sees.
 */
using UnityEngine;

class ZomberriesLabel : MonoBehaviour
{
	UILabel m_label;
	UILabelNumberTicker m_numberTicker;
	int m_showingNum;
	
	void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();

		m_numberTicker = gameObject.AddComponent<UILabelNumberTicker>();
		m_numberTicker.m_time = 1.0f;
		m_numberTicker.Set( PlayerData15.Instance().GetNumZomberries() );
		
		m_showingNum = PlayerData15.Instance().GetNumZomberries();
	}
	
	void Update()
	{
		int zomberries = PlayerData15.Instance().GetNumZomberries();
		if(m_showingNum!=zomberries)
		{
			m_numberTicker.Go( m_showingNum, zomberries );
			m_showingNum = zomberries;
		}
	}
}
