/*
 * Apply copies every child of m_parentPrefab under this object with the same local position,
 * rotation and scale. Before each copy, it destroys a first existing child that has the same name.
 */
using UnityEngine;

public class ReferencedChildren : MonoBehaviour
{
	public GameObject m_parentPrefab;

	public void Apply()
	{		
		for(int i = 0; i < m_parentPrefab.transform.childCount; i++)
		{
			Transform child = m_parentPrefab.transform.GetChild(i);
			Transform oldChildObject = transform.FindChild(child.name);
			if(oldChildObject != null)
			{
				DestroyImmediate(oldChildObject.gameObject);
			}

			GameObject instanceGO = Instantiate(child.gameObject) as GameObject;
			instanceGO.transform.parent = transform;
			instanceGO.transform.localPosition = child.transform.localPosition;
			instanceGO.transform.localRotation = child.transform.localRotation;
			instanceGO.transform.localScale = child.transform.localScale;
		}
	}
}
