/*
 * Represents one node in a research graph, stepping through LOCKED, RESEARCHABLE, RESEARCHING and
 * UNLOCKED. EquipmentDatabase sets its costs through Init and calls UpdateReseaching on it while
 * it researches. When it finishes it unlocks its child nodes and auxiliary nodes and sends
 * OnResearchFinished to the object it researches. The remaining time runs either on game time
 * advanced by time lapses or on a real-time deadline, depending on ResearchParams.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Researchable : MonoBehaviour
{
    // Types
    [Serializable]
    public enum eState
    {
        LOCKED,
        RESEARCHABLE,
        RESEARCHING,
        UNLOCKED
    }

    // Fields
    public GameObject m_itemToResearch;
    public Researchable[] m_auxiliaryUnlocks;  // Upgrades that get unlocked when this one is unlocked
    /// <summary>
    /// These inspector defaults are replaced by Init for every node that EquipmentDatabase walks.
    /// </summary>
    public int m_researchPoints = 123;
    public int m_minutesToResearch = 123;
    public int m_zomberries;

    private eState m_state;

    /// <summary>
    /// The value -1 means Init or StartResearch has not set it yet.
    /// </summary>
    int m_researchableNumber = -1;
    float m_timeToUpgrade = -1f;
    double m_realtimeToFinish = -1.0;

    // Methods

    private void Awake()
    {
    }

    // Use this for initialization
    private void Start()
    {
        if (m_itemToResearch != null)
        {
            // Lets the researched object, such as an Equipment, keep a reference to this node;
            // objects with no handler are ignored.
            m_itemToResearch.SendMessage("OnRegisterResearchable", this, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Init(int researchableNumber, int numResearchPoints, int minutesToResearch, int zomberries)
    {
        m_researchableNumber = researchableNumber;
        m_researchPoints = numResearchPoints;
        m_minutesToResearch = minutesToResearch;
        m_zomberries = zomberries;
    }

    public int GetResearchableNumber()
    {
        return m_researchableNumber;
    }

    public void OnResetProfile()
    {
        // Nodes directly under a ResearchTree15 are the tree's roots and start researchable; all
        // other nodes start locked. A parent transform is required.
        if (transform.parent.GetComponent<ResearchTree15>() != null)
        {
            m_state = eState.RESEARCHABLE;
        }
        else
        {
            m_state = eState.LOCKED;
        }

        // Resets the game-time countdown to the full duration, leaving the real-time deadline
        // untouched.
        m_timeToUpgrade = MathUtils.MinutesToSeconds(m_minutesToResearch);
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.SerialiseValue<eState>("m_state", ref m_state);
        profile.SerialiseValue<float>("m_timeToUpgrade", ref m_timeToUpgrade);
        profile.SerialiseValue<double>("m_realtimeToFinish", ref m_realtimeToFinish);
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue<eState>("m_state", ref m_state);
        profile.SerialiseValue<float>("m_timeToUpgrade", ref m_timeToUpgrade);
        profile.SerialiseValue<double>("m_realtimeToFinish", ref m_realtimeToFinish);

        // Research that was in progress is put back on the database's active list, so the database
        // must already exist when the profile loads.
        if (m_state == eState.RESEARCHING)
        {
            EquipmentDatabase.Instance().AddActiveResearch(this);

            // For saved researches...
            if( m_realtimeToFinish < 0.0 )
            {
                // When no deadline was saved (still -1), one is rebuilt from now plus the
                // remaining game time.
                m_realtimeToFinish = CurrentTime.GetCurrentTimeInSeconds()+m_timeToUpgrade;
            }
        }
        else if (m_state == eState.LOCKED)
        {
            // Root nodes saved as locked are promoted, so tree roots are never locked after
            // loading.
            if (transform.parent.GetComponent<ResearchTree15>() != null)
            {
                m_state = eState.RESEARCHABLE;
            }
        }
    }

    public void UpdateReseaching(float dt)
    {
        // The game-time countdown is reduced even in real-time mode, but completion is judged by
        // GetRemainingTime.
        m_timeToUpgrade -= dt;

        // The check is strict: a remaining time of exactly 0 waits for the next update.
        if (GetRemainingTime() < 0)
        {
            InstantFinish();
        }
    }

    public eState GetState()
    {
        return m_state;
    }

    public float GetRemainingTime()
    {
        if (ResearchParams.Instance().m_useRealTimeResearch)
        {
            return (float)(m_realtimeToFinish - CurrentTime.GetCurrentTimeInSeconds());
        }
        else
        {
            return m_timeToUpgrade;
        }
    }

    public float GetUpgradeTimePercentage()
    {
        // Example: a full duration of 600 seconds with 150 remaining gives 1 - 0.25 = 0.75.
        return 1f - GetRemainingTime() / MathUtils.MinutesToSeconds(m_minutesToResearch);
    }

    public int GetNumZomberriesToFinish()
    {
        return m_zomberries;
    }

    /// <summary>
    /// Sets both timers to the full duration, so either timing mode can be read afterwards. The
    /// current state is not checked.
    /// </summary>
    public void StartResearch()
    {
        m_state = eState.RESEARCHING;
        m_timeToUpgrade = MathUtils.MinutesToSeconds(m_minutesToResearch);
        m_realtimeToFinish = CurrentTime.GetCurrentTimeInSeconds() + m_timeToUpgrade;

        EquipmentDatabase.Instance().AddActiveResearch(this);
        
        // Track analytics
        if( m_itemToResearch != null )
        {
            // Analytics are sent only for nodes with an item, because GetItemName needs both the
            // item and its parent.
            Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
            analyticsParams.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
            analyticsParams.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
            analyticsParams.Add("StageTimeInHours", "" + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
            analyticsParams.Add("Item", this.GetItemName());
            analyticsParams.Add("UnlockNumber", "" + this.GetResearchableNumber());
            AnalyticsTracker.Instance().LogEvent("ResearchStarted", analyticsParams);
        }

    }

    /// <summary>
    /// Only a LOCKED node is promoted. A node with no item finishes at once, which unlocks its own
    /// children in turn and lets such nodes act as pass-through links.
    /// </summary>
    private void MakeResearchable()
    {
        if (m_state == eState.LOCKED)
        {
            m_state = eState.RESEARCHABLE;
        }

        if (m_itemToResearch == null)
        {
            InstantFinish();
        }
    }
    
    public string GetItemName()
    {
        // Builds "parentName/itemName" from the researched object; the object and its parent must
        // exist.
        return m_itemToResearch.transform.parent.name + "/" + m_itemToResearch.name;
    }

    public void InstantFinish()
    {
        m_state = eState.UNLOCKED;
        // Every direct child is expected to carry a Researchable; the children are unlocked before
        // the item is notified.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform childTransform = transform.GetChild(i);
            Researchable researchable = childTransform.GetComponent<Researchable>();
            researchable.MakeResearchable();
        }
        for (int i = 0; i < m_auxiliaryUnlocks.Length; ++i)
        {
            Researchable researchable = m_auxiliaryUnlocks[i];
            researchable.MakeResearchable();
        }

        if (m_itemToResearch != null)
        {
            // Sent without DontRequireReceiver, so the target is expected to handle
            // OnResearchFinished.
            m_itemToResearch.SendMessage("OnResearchFinished");
        }

    }

    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            if( m_itemToResearch != null )
            {
                // Nodes with an item get a large box and plain upgrades a small one; red lines
                // link the node to its children and to its auxiliary unlocks.
                Vector3 eqSize = new Vector3(270f, 100f, 1f);
                Gizmos.DrawCube(this.transform.position, eqSize);
            }
            else
            {
                Vector3 upgradeSize = new Vector3(50f, 50f, 1f);
                Gizmos.DrawCube(this.transform.position, upgradeSize);
            }

            Gizmos.color = Color.red;
            foreach (Transform child in transform)
            {
                Gizmos.DrawLine(this.transform.position, child.position);
            }

            foreach (Researchable child in m_auxiliaryUnlocks)
            {
                Gizmos.DrawLine(this.transform.position, child.transform.position);
            }
        }
    }

    public bool IsItemEquipment()
    {
        if (m_itemToResearch != null && m_itemToResearch.GetComponent<Equipment>() != null)
        {
            return true;
        }
        return false;
    }
}
