/*
 * When OnLevelBuilt is called, clones m_prefab at this transform under the same parent, then
 * destroys this marker. If m_instantiateTime is positive, the clone is kept inactive for that many
 * seconds first.
 */
using UnityEngine;

public class InstantiatePrefabOnLevelBuilt : MonoBehaviour
{
    public GameObject   m_prefab;
    public float        m_instantiateTime = -1.0f;

    public void OnLevelBuilt()
    {
        if(m_prefab == null)
        {
            Debug.LogWarning("prefab not set in InstantiatePrefabOnLevelBuilt - " + name);
            return;
        }

        GameObject clone = Instantiate(m_prefab, transform.position, transform.rotation) as GameObject;
        clone.transform.parent = transform.parent;

        // Zero or a negative time destroys the marker at once, and the clone stays active.
        if(m_instantiateTime > 0)
        {
            StartCoroutine(WaitForInstantiateTime(clone));
        }
        else
        {
            Destroy(gameObject);
        }
    }

    System.Collections.IEnumerator WaitForInstantiateTime(GameObject obj)
    {
        obj.SetActiveRecursively(false);
        yield return new WaitForSeconds(m_instantiateTime);
        obj.SetActiveRecursively(true);
        // The marker is destroyed only after the wait, because the coroutine runs on this
        // component and would stop if it were destroyed earlier.
        Destroy(gameObject);
    }
}
