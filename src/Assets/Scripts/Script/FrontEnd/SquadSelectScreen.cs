/*
 * Counts the roster soldiers assigned to the selected helicopter, shows that count against
 * capacity, and tells the soldier list whether the helicopter is full. OnTransitionToScreenStarted
 * sets the first count. Update recounts every frame and notifies the list and relabels only when
 * the assigned count or the roster size changes. Confirm goes once to a forced screen if one was
 * set, and otherwise to the outpost control screen.
 */
using System;
using UnityEngine;

class SquadSelectScreen : MonoBehaviour
{
    UILabel m_capacityLabel;

    int m_assignedSoldiers;
    int m_maxNumSoldiers;
    int m_numSoldiersInRoster;
    SquadSelectSoldierList m_soldierList;
    /// <summary>
    /// Empty means no override. ForceNextReturnScreen sets it, and OnConfirmClicked clears it after
    /// one use.
    /// </summary>
    string m_nextForcedReturnScreen = String.Empty;

    void Awake()
    {
        m_soldierList = gameObject.GetComponentInChildren<SquadSelectSoldierList>();
        m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CapacityLabel");
    }

    void OnTransitionToScreenStarted()
    {

        HelicopterData helicopterData = FrontEndStateController.Instance().GetSelectedHelicopter();
        if (helicopterData != null)
        {
            m_assignedSoldiers = 0;
            m_maxNumSoldiers = helicopterData.m_capacity;
            SoldierRoster roster = SoldierRoster.Instance();
            foreach (SoldierData soldier in roster.m_soldiers)
            {
                if (soldier.GetHelicopterID() == helicopterData.GetID())
                {
                    m_assignedSoldiers++;
                }
            }

            // Only an exact match counts as full here, so a count above capacity sends has-space.
            if (m_assignedSoldiers == m_maxNumSoldiers)
            {
                m_soldierList.OnHelicopterFull();
            }
            else
            {
                m_soldierList.OnHelicopterHasSpace();
            }
        }
        else
        {
            // Without a helicopter the label reads 0/0 and the list gets no message.
            m_assignedSoldiers = 0;
            m_maxNumSoldiers = 0;
        }

        m_capacityLabel.text = m_assignedSoldiers + "/" + m_maxNumSoldiers;

    }

    public void ForceNextReturnScreen(string screenName)
    {
	    m_nextForcedReturnScreen = screenName;
    }

    void OnConfirmClicked()
    {
		if (m_nextForcedReturnScreen != string.Empty ) {
			FrontEndStateController.Instance().TransitionToNewScreen(m_nextForcedReturnScreen);	
			m_nextForcedReturnScreen = string.Empty;
		} else {
        	    FrontEndStateController.Instance().TransitionToNewScreen("OutPostControlScreen");
		}
    }

    void Update()
    {
        // Check for new soldiers.
        HelicopterData helicopterData = FrontEndStateController.Instance().GetSelectedHelicopter();
        if (helicopterData != null)
        {
            SoldierRoster roster = SoldierRoster.Instance();
            int numSoldiers = 0;
            foreach (SoldierData soldier in roster.m_soldiers)
            {
                if (soldier.IsAssignedToHelicopter(helicopterData.GetID()))
                {
                    numSoldiers++;
                }
            }
    
            if ((numSoldiers != m_assignedSoldiers) || (m_numSoldiersInRoster != roster.m_soldiers.Count))
            {
                // Tracking the roster size as well re-sends the state when a soldier is added
                // without joining, so newly spawned items also receive the full or has-space
                // message.
                m_numSoldiersInRoster = roster.m_soldiers.Count;
                // A count above capacity sends neither message, so the list keeps its last state.
                if (numSoldiers == m_maxNumSoldiers)
                {
                    m_soldierList.OnHelicopterFull();
                }
                else if (numSoldiers < m_maxNumSoldiers)
                {
                    m_soldierList.OnHelicopterHasSpace();
                }
                
                m_capacityLabel.text = numSoldiers + "/" + m_maxNumSoldiers;
                m_assignedSoldiers = numSoldiers;
            }
        }
    }


}
