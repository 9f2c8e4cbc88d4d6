/*
 * Shows the title logo for a language by instantiating a Resources prefab as a child of this
 * object. Awake picks the startup language. Refresh re-reads the language from the profile or
 * device locale, but only when localised strings are on. SetLanguage rebuilds the logo only when
 * the language changed or no logo exists.
 */
using UnityEngine;

internal class TitleLogo : MonoBehaviour
{
	private GameObject m_logo;
	private string m_language = string.Empty;
	
	private static TitleLogo g_instance = null;
	
	void Awake()
	{
		g_instance = this;
		SetLanguage( GetStartupLanguage() );
	}
	
	void OnDestroy()
	{
		g_instance = null;
	}
	
	public void Refresh()
	{
        if( BuildSettings.UseLocalisedStrings() == true )
        {
			if( ProfileManager.Instance() != null )
			{
				SetLanguage( ProfileManager.Instance().GetLanguage() );
			}
			else
			{
				SetLanguage( LocaleAndroid.GetLanguageName() );
			}
        }
	}

    void SetLanguage( string language )
    {
		// m_language is stored before the prefab loads. If the prefab for Korean is missing,
		// Korean is recorded, the call recurses with English and the English logo is shown.
		if( ( m_language != language ) || ( m_logo == null ) )
		{
			m_language = language;
			
	        if( m_logo != null )
	        {
	            Destroy( m_logo );
	        }
			
	        GameObject logo = Resources.Load( "Logo/TitleLogo_" + language, typeof(GameObject) ) as GameObject;
	        if( logo != null )
	        {
		        m_logo = Instantiate( logo ) as GameObject;
		        m_logo.transform.parent = transform;
		        m_logo.transform.localPosition = Vector3.zero;
		        m_logo.transform.localRotation = Quaternion.identity;
		        m_logo.transform.localScale = Vector3.one;
	        }
			else
			{
				SetLanguage( "English" );
			}
		}
    }

    string GetStartupLanguage()
    {
        if( BuildSettings.UseLocalisedStrings() == false )
        {
            return "English";
        }

        if( ProfileManager.Instance() == null || ProfileManager.Instance().ProfileExists(0) == false )
        {
            return LocaleAndroid.GetLanguageName();
        }

        return ProfileManager.Instance().GetLanguage();
    }
	
	public static TitleLogo Instance()
	{
		return g_instance;
	}
}
