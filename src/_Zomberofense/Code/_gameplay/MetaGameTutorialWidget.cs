using UnityEngine;

// The meta-game tutorial: a sequence of pages (m_pages, in order) paged through with Next and Previous.
// Shown at the end of the first tutorial, where it has to be read to the last page before it closes,
// and again from the pause dialog, where it can be closed at any time.
class MetaGameTutorialWidget : MonoBehaviour
{
	private static MetaGameTutorialWidget g_instance = null;
	public static MetaGameTutorialWidget Instance()
	{
		return g_instance;
	}

	public GameObject[] m_pages;

	int m_page;
	bool m_mustReadAll;
	GameObject m_closeButton;
	GameObject m_nextButton;
	GameObject m_previousButton;

	void Awake()
	{
		g_instance = this;

		m_closeButton = GameObjectUtils.FindChildGameObject( transform, "CloseButton" );
		m_nextButton = GameObjectUtils.FindChildGameObject( transform, "NextButton" );
		m_previousButton = GameObjectUtils.FindChildGameObject( transform, "PreviousButton" );

		gameObject.SetActiveRecursively( false );
	}

	public void Show( bool firstTime )
	{
		m_mustReadAll = firstTime;
		m_page = 0;

		gameObject.SetActiveRecursively( true );
		ShowPage();
	}

	public bool IsShowing()
	{
		return gameObject.active;
	}

	public void ForceClose()
	{
		gameObject.SetActiveRecursively( false );
	}

	void ShowPage()
	{
		int numPages = m_pages != null ? m_pages.Length : 0;
		for ( int i = 0; i < numPages; ++i )
		{
			m_pages[ i ].SetActiveRecursively( i == m_page );
		}

		bool lastPage = m_page >= numPages - 1;
		SetActive( m_closeButton, !m_mustReadAll || lastPage );
		SetActive( m_nextButton, !lastPage );
		SetActive( m_previousButton, m_page > 0 );
	}

	void SetActive( GameObject button, bool active )
	{
		if ( button != null )
		{
			button.SetActiveRecursively( active );
		}
	}

	void OnNextClicked()
	{
		int numPages = m_pages != null ? m_pages.Length : 0;
		if ( m_page >= numPages - 1 )
		{
			ForceClose();
			return;
		}
		++m_page;
		ShowPage();
	}

	void OnPreviousClicked()
	{
		if ( m_page > 0 )
		{
			--m_page;
			ShowPage();
		}
	}

	void OnCloseClicked()
	{
		if ( m_mustReadAll && m_pages != null && m_page < m_pages.Length - 1 )
		{
			return;
		}
		ForceClose();
	}
}
