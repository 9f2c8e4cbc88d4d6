/*
 * Waits m_yieldFrames frames after Start, then starts loading m_sceneToLoad additively without
 * waiting for it to finish.
 */
using UnityEngine;
using System.Collections;

class LoadSceneOnStart : MonoBehaviour 
{
    public string m_sceneToLoad = string.Empty;

	public int m_yieldFrames = 10;

	// Use this for initialization
	IEnumerator Start () 
	{
		for (int i = 0; i < m_yieldFrames; i++)
		{
			yield return 0;
		}
        Application.LoadLevelAdditiveAsync(m_sceneToLoad);
	}
}
