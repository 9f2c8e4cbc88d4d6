/*
 * Marks the root of one research tree and finds the Equipment it belongs to among its parents.
 * Affordability queries compare each RESEARCHABLE node's research point cost with the player's
 * current points. EquipmentDatabase reads these counts to drive its UI lists.
 */
using UnityEngine;

public class ResearchTree15 : MonoBehaviour
{

    private Equipment m_equipment;
    private Researchable[] m_researchables;

    // Methods

    // Use this for initialization
    private void Awake()
    {
        // GetComponentsInChildren without arguments returns only active objects, and it includes
        // Researchables in nested trees below this one.
        m_researchables = this.gameObject.GetComponentsInChildren<Researchable>();
        m_equipment = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment)) as Equipment;
    }

    public Equipment GetEquipment()
    {
        return m_equipment;
    }

    public bool IsAnythingAffordable()
    {
        // The player's points are read once, and each node is checked against that total alone;
        // costs of several nodes are not added together.
        int rp = PlayerData15.Instance().GetNumResearchPoints();
        foreach (Researchable researchItem in m_researchables)
        {
            if (researchItem.GetState() == Researchable.eState.RESEARCHABLE)
            {
                if (researchItem.m_researchPoints <= rp)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public int GetNumAffordable()
    {
        int rp = PlayerData15.Instance().GetNumResearchPoints();
        int count = 0;
        foreach (Researchable researchItem in m_researchables)
        {
            if (researchItem.GetState() == Researchable.eState.RESEARCHABLE)
            {
                if (researchItem.m_researchPoints <= rp)
                {
                    ++count;
                }
            }
        }
        return count;
    }

    public bool IsFullyUnlocked()
    {
        // An empty tree counts as fully unlocked.
        for (int i = 0; i < m_researchables.Length; ++i)
        {
            Researchable researchable = m_researchables[i];
            if (researchable.GetState() != Researchable.eState.UNLOCKED)
            {
                return false;
            }
        }
        return true;
    }

    private void OnDrawGizmos()
    {
        // Draws only in the editor while the game is not playing.
        if (!Application.isPlaying)
        {
            Gizmos.color = Color.green;
            Vector3 size = new Vector3(10f, 1000f, 1f);
            Gizmos.DrawCube(this.transform.position, size);
        }
    }
}
