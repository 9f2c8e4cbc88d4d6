/*
 * Loads a scene by way of the scene named EmptyScene. LoadLevel remembers the target and loads the
 * empty scene first, and OnLevelWasLoaded loads the target once the empty scene arrives.
 */
using UnityEngine;

class LoadScene : MonoBehaviour 
{
	string m_sceneToLoad = string.Empty;

    static LoadScene g_instance = null;
    public static LoadScene Instance() { return g_instance; }

	// Use this for initialization
	void Awake () 
	{	
        g_instance = this;
	}

	public void LoadLevel(string sceneName)
	{
		m_sceneToLoad = sceneName;
        Application.LoadLevel("EmptyScene");
	}

	void OnLevelWasLoaded(int levelIndex)
	{
		if (Application.loadedLevelName == "EmptyScene")
		{
            Application.LoadLevel(m_sceneToLoad);
		}
	}
}
