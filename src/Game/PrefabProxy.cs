using UnityEngine;

// Class to handle patching of assets in editor
public class PrefabProxy : MonoBehaviour
{
	public GameObject m_prefab;
	public int m_assetPathID = -1;
	public string m_prefabName = string.Empty;

	public void SetAssetPathID( string path )
	{
		m_assetPathID = path.ToLower().GetHashCode();
		m_prefabName = m_prefab.name;
	}

	public int GetAssetPathID()
	{
		return m_assetPathID;
	}

	public string GetPrefabName()
	{
		return m_prefabName;
	}
	
	// This should only be called in edit mode
	public void ApplyPrefab()
	{		
		if(m_prefab == null)
		{
			Debug.Log ("m_prefab not set on " + gameObject.name);
			return;
		}

		if( m_prefab.name != m_prefabName ) // In this function we leave the asset path as is, though that doesn't match the name iff the prefab is changed
		{
			Debug.LogWarning (transform);
			Debug.LogWarning ("Possible incorrect prefab proxy on " + name);
			return;
		}
		
		GameObject instanceGO = Instantiate(m_prefab) as GameObject;
		instanceGO.transform.parent = transform.parent;
		instanceGO.transform.position = transform.position;
		instanceGO.transform.rotation = transform.rotation;
		instanceGO.transform.localScale = transform.localScale;
		instanceGO.isStatic = gameObject.isStatic;
		instanceGO.name = m_prefab.name + "_Proxy"; // For convenience we call it the same as the prefab plus "_Proxy" to identify it during debugging.

		// We need to ensure it's still a proxy so we can replace it again.
		PrefabProxy proxy = instanceGO.AddComponent<PrefabProxy>();
		proxy.m_prefab = m_prefab;
		proxy.m_assetPathID = m_assetPathID;
		

		proxy.m_prefabName = m_prefabName;
		DestroyImmediate(gameObject);
	}

	[ExecuteInEditMode]
	void OnInspectorGUI()
	{
		if(m_prefabName != name)
		{
			Debug.LogWarning ("Hello");
		}
	}
}
