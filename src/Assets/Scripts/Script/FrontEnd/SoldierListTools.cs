/*
 * Supplies the sort order for squad-select grid items and the score given to each soldier item.
 */
using System;
using UnityEngine;

class SoldierListTools : MonoBehaviour
{
    public static int SoldierComparison(Transform a, Transform b)
    {
        SquadSelectSoldierItem soldierItemA = a.GetComponent<SquadSelectSoldierItem>();
        SquadSelectSoldierItem soldierItemB = b.GetComponent<SquadSelectSoldierItem>();

        int orderA;
        if (soldierItemA != null)
        {
            orderA = soldierItemA.GetOrderScore();
        }
        else
        {
            SquadSelectRecruitItem recruitItemA = a.GetComponent<SquadSelectRecruitItem>();
            // A row without a soldier item must carry a recruit item, or this throws. Its order is
            // 100000 plus its level, so a level-2 recruit scores 100002 and sorts after any
            // soldier with a lower order score.
            orderA = 100000 + recruitItemA.GetLevel();
        }

        int orderB;
        if (soldierItemB != null)
        {
            orderB = soldierItemB.GetOrderScore();
        }
        else
        {
            SquadSelectRecruitItem recruitItemB = b.GetComponent<SquadSelectRecruitItem>();
            orderB = 100000 + recruitItemB.GetLevel();

        }

        if (orderA < orderB)
        {
            return -1;            
        }
        else if (orderA > orderB)
        {
            return 1;
        }

        // Equal scores fall back to name order, so items with distinct names get a fixed order.
        return a.name.CompareTo(b.name);

    }

    public static int ScoreSoldier(SoldierData soldier)
    {
        int score = 0;

        score = soldier.GetID();

        return score;
    }


}
