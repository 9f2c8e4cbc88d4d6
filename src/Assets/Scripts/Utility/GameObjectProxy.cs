/*
 * Makes the listed objects follow this one: Awake can reparent them under it, and enabling or
 * disabling it activates or deactivates each one recursively. Null entries are skipped everywhere.
 */
using UnityEngine;

public class GameObjectProxy : MonoBehaviour 
{
	public GameObject[]		m_gameObjects;
	public bool				m_reparentGameObjects = true;

	public 	GameObjectProxy()
	{
	}

	private void			Awake () 
	{
        if(m_reparentGameObjects)
        {
		    foreach(GameObject gameObject in m_gameObjects)
		    {
                if(gameObject)
			        gameObject.transform.parent = transform;
            }
		}
	}
	
	private void			OnEnable()
	{
		foreach(GameObject gameObject in m_gameObjects)
		{
            if(gameObject)
			    gameObject.SetActiveRecursively(true);
		}
	}

	private void			OnDisable()
	{
		foreach(GameObject gameObject in m_gameObjects)
		{
            if(gameObject)
    			gameObject.SetActiveRecursively(false);
		}
	}
}
