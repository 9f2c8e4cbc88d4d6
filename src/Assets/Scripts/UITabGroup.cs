using UnityEngine;

public class UITabGroup : MonoBehaviour
{
	UITab[]	m_tabs;

	void Awake()
	{
		m_tabs = GetComponentsInChildren<UITab>();
	}

	void OnEnable()
	{
		if( m_tabs != null )
		{
			// The first tab we hook up should be the leftmost from a screen point of view
			int index = 0;
			float left = float.MaxValue;
			for( int i = 0; i < m_tabs.Length; ++i )		
			{
				float x = m_tabs[i].transform.position.x;
				if( x < left )
				{
					left = x;
					index = i;
				}
			}

			SelectTab( m_tabs[ index ] );
		}		
	}

	public void SelectTab( UITab selectedTab )
	{
		if( selectedTab != null )
		{
			if( m_tabs != null )
			{
				foreach( UITab tab in m_tabs )
				{
					if( tab != selectedTab )
						tab.SetSelected( false );
				}
			}

			selectedTab.SetSelected( true );
		}
	}
}
