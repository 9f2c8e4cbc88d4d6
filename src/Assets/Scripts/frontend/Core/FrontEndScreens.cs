/*
 * Holds the front-end screen objects behind a static instance set in Awake. Lookups scan m_screens
 * in array order and return the first screen with the requested component, either that component
 * or, by type name, the screen object. Both return null when nothing matches.
 */
using UnityEngine;

public class FrontEndScreens : MonoBehaviour 
{
	public GameObject[] m_screens;
	
	void Awake()
	{
		g_instance = this;
	}
	
	public T GetScreen<T>() where T : Component
    {
        foreach(GameObject screen in m_screens)
        {
            T comp = screen.GetComponent<T>();
            if (comp)
            {
				return comp;
            }
        }
        return null;
    }
	
	public GameObject GetScreen(string typeName)
	{
		foreach(GameObject screen in m_screens)
        {
			Component comp = screen.GetComponent(typeName);
            if (comp)
            {
                return screen;
            }
		}
		return null;
	}
	
	public static FrontEndScreens Instance()
	{
		return g_instance;
	}
	
	static FrontEndScreens g_instance = null;
}
