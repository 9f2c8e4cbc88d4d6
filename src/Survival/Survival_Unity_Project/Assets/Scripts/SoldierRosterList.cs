/*
 * Fills a sortable grid with the roster: Reset runs when a screen transition starts, destroys old
 * rows, then adds one row per roster soldier, per free recruit level and per premium recruit
 * level. SortSoldierItem orders soldiers by order score and recruits by 100000 plus level, with
 * names breaking ties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class SoldierRosterList : MonoBehaviour 
{
	public GameObject m_soldierItem;
	public GameObject m_soldierRecruitItem;
	
	private SRUIGrid m_grid;
	
	/// <summary>
	/// Items without SoldierRosterListItem are taken to carry SquadSelectRecruitItem; a level 3
	/// recruit scores 100003, so it follows any soldier scoring below that.
	/// </summary>
	static private int SortSoldierItem(Transform a, Transform b) 
	{
		SoldierRosterListItem soldierItemA = a.GetComponent<SoldierRosterListItem>();
		SoldierRosterListItem soldierItemB = b.GetComponent<SoldierRosterListItem>();
		
		int scoreA, scoreB;
		if (soldierItemA != null)
		{
			scoreA = soldierItemA.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem recruitItemA = a.GetComponent<SquadSelectRecruitItem>();		
			scoreA = (100000 + recruitItemA.GetLevel());			
		}
		
		if (soldierItemB != null)
		{
			scoreB = soldierItemB.GetOrderScore();
		}
		else
		{
			SquadSelectRecruitItem recruitItemB = b.GetComponent<SquadSelectRecruitItem>();		
			scoreB = (100000 + recruitItemB.GetLevel());			
		}

		
		if (scoreA < scoreB)
		{
			return -1;
		}
		else if (scoreA > scoreB)
		{
			return 1;
		}
		else
		{			
			// Equal scores fall back to object names, which Reset sets to the soldier name or
			// "Recruit " plus level.
			return a.name.CompareTo(b.name);            
		}
    }		

	private void Awake() 
	{
		m_grid = gameObject.GetComponent<SRUIGrid>();
       	m_grid.SetSortFunction(SortSoldierItem);
		m_grid.sorted = true;
	}
		
	private void OnTransitionToScreenStarted() 
	{
		Reset();
	}
	
	public void Reset() 
	{		
		// Old rows go first so repeated transitions don't duplicate items.
		m_grid.DestroyItems();
		
		SoldierRoster soldierRoster = SoldierRoster.Instance();
		
		// First add soldiers currently in roster
		foreach(SoldierData soldier in soldierRoster.m_soldiers) 
		{		
			GameObject soldierItemObj = Instantiate(m_soldierItem, transform.position, transform.rotation) as GameObject;
			soldierItemObj.name = soldier.GetName();
			m_grid.AddItem(soldierItemObj.transform);
			SoldierRosterListItem soldierItem = soldierItemObj.GetComponent<SoldierRosterListItem>();
			soldierItem.Init(soldier, soldier.GetID());
		}
		
		// Then add free recruits
		List<int> soldierRecruitList = SoldierRoster.Instance().GetAvailableRecruits();
		foreach(int soldierLevel in soldierRecruitList)
		{		
			GameObject soldierRecruitObj = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
			soldierRecruitObj.name = "Recruit " + soldierLevel;
			m_grid.AddItem(soldierRecruitObj.transform);
			SquadSelectRecruitItem soldierRecruitItem = soldierRecruitObj.GetComponent<SquadSelectRecruitItem>();
		    // Free recruits take their price from the roster by level and pass false, while
		    // premium rows below pass true.
		    soldierRecruitItem.Init(m_soldierItem, soldierLevel, SoldierRoster.Instance().GetCostToRecruitLevel(soldierLevel), false, null);
		}		

		// Then add premium recruits
		List<int> soldierRecruitPremiumList = SoldierRoster.Instance().GetAvailablePremiumRecruits();
		for(int i = 0; i < soldierRecruitPremiumList.Count; i++)
		{		
			int soldierLevel = soldierRecruitPremiumList[i];
			GameObject soldierRecruitObj = Instantiate(m_soldierRecruitItem, transform.position, transform.rotation) as GameObject;
			soldierRecruitObj.name = "Recruit " + soldierLevel;
			m_grid.AddItem(soldierRecruitObj.transform);
			SquadSelectRecruitItem soldierRecruitItem = soldierRecruitObj.GetComponent<SquadSelectRecruitItem>();
		    // Premium cost depends on the position i as well as the level, so two premium recruits
		    // of equal level can cost differently.
		    soldierRecruitItem.Init(m_soldierItem, soldierLevel, CalbemexParams.Instance().GetPremiumRecruitCost(i, soldierLevel), true, null);
		}		
		
		// Asks the grid to lay out the newly added rows.
		m_grid.repositionNow = true;
		
		
	}
}
