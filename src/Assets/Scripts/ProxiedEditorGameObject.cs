using UnityEngine;

// This is a simple class that gets a title that is different from its contents
// so we can easily edit content offline without Unity getting confused.
// It ensures the visible/proper gameObject is only present when not editing scenes.
public class ProxiedEditorGameObject : MonoBehaviour
{
	public GameObject m_prefab;
	public string m_proxyName;

	void Awake()
	{
		Debug.LogError ("ProxiedEditorGameObject found in-game. Make sure you disable the 'View Proxy Objects' setting in the 'Prefab Proxy Editor' " + gameObject.name);

		GameObject instance = Instantiate(m_prefab, transform.position, transform.rotation) as GameObject;
		instance.transform.parent = transform.parent;
		DestroyObject(gameObject);
	}
}
