/*
 * Icon that copies its appearance from one of several candidate objects. Awake adds its own mesh
 * filter and renderer, then gathers the collection object and its direct children that have a
 * MeshRenderer. SwitchToIcon copies the mesh, world scale and material of the first candidate
 * whose name matches. An unknown name leaves the icon unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndIcon : MonoBehaviour
{
	public GameObject	m_iconCollection = null;
	
	private MeshFilter m_meshFilter = null;
	private MeshRenderer m_meshRenderer = null;
	private List<GameObject> m_icons = new List<GameObject>();
	
	public void Awake()
	{
		m_meshFilter = gameObject.AddComponent<MeshFilter>();
		m_meshRenderer = gameObject.AddComponent<MeshRenderer>();
		
		// Gather up all the icons in the collection:
		if(m_iconCollection)
		{
			if(m_iconCollection.GetComponent<MeshRenderer>() != null)
				m_icons.Add(m_iconCollection);
				
			for(int i = 0; i < m_iconCollection.transform.GetChildCount(); i++)
			{
				if(m_iconCollection.transform.GetChild(i).GetComponent<MeshRenderer>() != null)
					m_icons.Add(m_iconCollection.transform.GetChild(i).gameObject);
			}
		}
	}
	
	public void SwitchToIcon(string name)
	{
		foreach(GameObject icon in m_icons)
		{
			if(icon.name == name)
			{
				m_meshFilter.mesh = icon.GetComponent<MeshFilter>().mesh;
				// The source icon's world scale becomes this object's local scale.
				transform.localScale = icon.transform.lossyScale;
				m_meshRenderer.material = icon.GetComponent<MeshRenderer>().material;
				break;
			}
		}
	}
}
