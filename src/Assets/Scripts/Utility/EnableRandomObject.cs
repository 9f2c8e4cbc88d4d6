/*
 * Each time it is enabled, activates one randomly picked entry of m_gameObjects and deactivates
 * all the others.
 */
using UnityEngine;

public class EnableRandomObject : MonoBehaviour {
	
	public 			GameObject[] 		m_gameObjects;
	
	public 			EnableRandomObject()
	{
	}
	
	private void 	OnEnable()
	{
		int row = Random.Range(0, m_gameObjects.Length);
		
		for (int i=0; i<m_gameObjects.Length; i++)
		{
			m_gameObjects[i].active = (i == row);		
		}
	}
}
