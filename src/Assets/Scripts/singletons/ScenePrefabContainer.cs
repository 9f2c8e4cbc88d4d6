// Holds a screen's widget prefabs inside the scene (its m_prefabs, or else its own children, kept switched off) and makes
// named copies of them under a parent, e.g. the results screen's panels and soldier widgets.
using UnityEngine;
using System.Collections.Generic;

public class ScenePrefabContainer : MonoBehaviour
{
	public List<GameObject> m_prefabs = new List<GameObject>(16);

	void Awake()
	{
		if ( m_prefabs.Count == 0 )
		{
			for ( int i = 0; i < transform.childCount; ++i )
			{
				m_prefabs.Add( transform.GetChild( i ).gameObject );
			}
		}

		foreach ( GameObject prefab in m_prefabs )
		{
			if ( prefab != null && prefab.transform.IsChildOf( transform ) )
			{
				prefab.SetActiveRecursively( false );
			}
		}
	}

	// A switched-on copy of the named prefab, placed under the parent with the given local position, rotation and scale.
	public GameObject Instantiate( string prefabName, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale )
	{
		GameObject prefab = null;
		foreach ( GameObject candidate in m_prefabs )
		{
			if ( candidate != null && candidate.name == prefabName )
			{
				prefab = candidate;
				break;
			}
		}
		if ( prefab == null )
		{
			Debug.LogError( "ScenePrefabContainer " + name + " has no prefab called " + prefabName );
			return null;
		}

		GameObject instance = Object.Instantiate( prefab ) as GameObject;
		instance.name = prefabName;
		instance.transform.parent = parent;
		instance.transform.localPosition = localPosition;
		instance.transform.localRotation = localRotation;
		instance.transform.localScale = localScale;
		instance.SetActiveRecursively( true );
		return instance;
	}
}
