/*
 * Index-based helpers that toggle game objects, particle emitters and renderers held in inspector
 * arrays, and start level loads, so each action needs only one int or string argument.
 */
using UnityEngine;

class AnimationTools : MonoBehaviour
{
	public GameObject[] m_gameObjects;
	
	public ParticleEmitter[] m_emitters;

	public Renderer[] m_renderers;

	public void EnableGameObject(int objectElementNum)
	{
		// SetActiveRecursively also changes the active state of every child.
		m_gameObjects[objectElementNum].SetActiveRecursively(true);
	}

	public void DisableGameObject(int objectElementNum)
	{
		m_gameObjects[objectElementNum].SetActiveRecursively(false);
	}

	public void StartEmitting(int objectElementNum)
	{
		m_emitters[objectElementNum].emit = true;
	}

	public void StopEmitting(int objectElementNum)
	{
		m_emitters[objectElementNum].emit = false;
	}

	public void EnableRenderer(int objectElementNum)
	{
		m_renderers[objectElementNum].enabled = true;
	}

	public void DisableRenderer(int objectElementNum)
	{
		m_renderers[objectElementNum].enabled = false;
	}

	public void LoadLevel(string levelName)
	{
		// The exact name "LoadTutorialLevel" goes through the loading screen when one exists; any
		// other name, or no loading screen, goes to LoadScene.
		if (LoadingScreen.Instance() != null && levelName == "LoadTutorialLevel")
		{
			LoadingScreen.Instance().StartLoading(LoadingScreen.eLevel.TUTORIAL);
		}
		else
		{
			LoadScene.Instance().LoadLevel(levelName);
		}
	}
}
