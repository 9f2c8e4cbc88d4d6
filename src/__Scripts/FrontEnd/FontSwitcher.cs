using UnityEngine;
using System.Collections;

/*
 * Each language folder in Resources contains two font prefabs, FE_Font and HeroFont.
 * This class loads them for the current language
 * and sets them as replacements for the fonts.
 */

public class FontSwitcher : MonoBehaviour
{
    public UIFont m_frontendFont;
    public UIFont m_heroFont;
    public UIFont m_feHeroFont;
    public UIFont m_inAppHeroFont;

    private static FontSwitcher g_instance = null;

	IEnumerator Start()
	{		
		g_instance = this;

		while( FlowController.Instance() == null )
		{
			yield return 0;
		}

		SetLanguage( Localization.instance.currentLanguage );
	}

    void OnDestroy()
    {
        // reset on scene change
        SetLanguage("English");
        g_instance = null;
    }

    void OnLocalize( Localization loc )
    {
        SetLanguage( loc.currentLanguage );
    }

    void SetLanguage( string language )
    {
        // replace the fonts if prefabs exist for the language
        GameObject fe_font = Resources.Load( "Fonts/" + language + "/FE_Font", typeof(GameObject) ) as GameObject;
        if( fe_font )
        {
            m_frontendFont.replacement = fe_font.GetComponent<UIFont>();
        }

        GameObject hero_font = Resources.Load( "Fonts/" + language + "/HeroFont", typeof(GameObject) ) as GameObject;
        if( hero_font )
        {
            m_heroFont.replacement = hero_font.GetComponent<UIFont>();
            m_feHeroFont.replacement = hero_font.GetComponent<UIFont>();
            m_inAppHeroFont.replacement = hero_font.GetComponent<UIFont>();
        }
    }
	
	// Returns Instance of FontSwitcher Class
	public static FontSwitcher Instance()
	{
		return g_instance;
	}
}
