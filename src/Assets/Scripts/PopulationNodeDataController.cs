/*
 * Pools 256 population nodes cloned from a template child; each starts inactive, with its pool
 * index as its ID. CreateNode hands out the first inactive node. Time lapse advances only active
 * nodes, which deactivate themselves on arrival and so free their slot. Save writes an Active flag
 * for each slot index, plus the node's data when it is active; load reads by the same index, so
 * each node returns to its own slot. Profile and scenario resets deactivate every node.
 */
using UnityEngine;

public class PopulationNodeDataController : MonoBehaviour
{

    private static PopulationNodeDataController g_instance = null;
    public static PopulationNodeDataController Instance() { return g_instance; }

    void Awake()
    {
        g_instance = this;

        // Returns the first active PopulationNodeData on this object or below it, which serves as
        // the template for all the clones.
        var child = gameObject.GetComponentInChildren<PopulationNodeData>();
        var go = new GameObject("PopulationDataPool");
        go.transform.parent = transform;
        for (int i = 0; i < m_populationNodes.Length; ++i)
        {
            var newGo = Instantiate(child.gameObject) as GameObject;
            newGo.transform.parent = go.transform;
            newGo.SetActiveRecursively(false);

            var gamedata = newGo.GetComponent<PopulationNodeData>();
            gamedata.Init(i);

            m_populationNodes[i] = gamedata;
        }
    }

    private PopulationNodeData[] m_populationNodes = new PopulationNodeData[256];

    void OnResetProfile()
    {
        for (int i = 0; i < m_populationNodes.Length; ++i)
        {
            var go = m_populationNodes[i].gameObject;
            go.SetActiveRecursively(false);
        }
    }

    void OnSaveProfile(SaveProfileUtil profile)
    {
        for (int i = 0; i < m_populationNodes.Length; ++i)
        {
            profile.PushPath("popNode" + i);

            // The flag is written for every slot, active or not, so load can read "Active" at each
            // of the 256 paths.
            bool active = m_populationNodes[i].gameObject.active;
            profile.AddValue("Active", active);
            if (active)
            {
                if (m_populationNodes[i] != null)
                {
                    m_populationNodes[i].SaveToProfile(profile);
                }
            }
            profile.PopPath();
        }
    }

    void OnLoadProfile(LoadProfileUtil profile)
    {
        for (int i = 0; i < m_populationNodes.Length; ++i)
        {
            profile.PushPath("popNode" + i);

            if (m_populationNodes[i] != null)
            {
                bool active = (bool)profile.GetValue("Active", typeof(bool), false);
                if (active)
                {
                    // Data is loaded before activation and Create is not called, so no
                    // OnPopulationNodeCreated signal fires for restored nodes.
                    m_populationNodes[i].LoadFromProfile(profile);
                    m_populationNodes[i].gameObject.SetActiveRecursively(true);
                }
            }
            profile.PopPath();
        }
    }

    void OnResetScenario()
    {
        for (int i = 0; i < m_populationNodes.Length; ++i)
        {
            var go = m_populationNodes[i].gameObject;
            go.SetActiveRecursively(false);
        }
    }

    public int GetMaxNumNodes()
    {
        return m_populationNodes.Length;
    }

    public PopulationNodeData GetNode(int i)
    {
        return m_populationNodes[i];
    }

    public bool CreateNode(int linkID, float speed, float population, int startLocationID, Vector3 startCoords, int targetLocationID, Vector3 targetCoords)
    {
        foreach (var node in m_populationNodes)
        {
            // Returns false when all 256 slots are active, and the request is then dropped.
            if (!node.gameObject.active)
            {
                node.gameObject.SetActiveRecursively(true);
                node.Create(linkID, speed, population, startLocationID, startCoords, targetLocationID, targetCoords);
                return true;
            }
        }

        return false;
    }

    public void OnApplyTimeLapse(float dt)
    {
        foreach (var node in m_populationNodes)
        {
            if (node.gameObject.active)
            {
                // A node that arrives deactivates itself inside this loop; the array itself is
                // unchanged, so iteration carries on.
                node.ApplyTimeLapse(dt);
            }
        }
    }
}
