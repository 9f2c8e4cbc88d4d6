/*
 * Fills a grid with tower purchase items each time the screen transitions in. It first marks as
 * owned every tower that is free or unlocked from the start. It then adds owned towers cheapest
 * first, followed by unowned towers, marked locked, also cheapest first. The grid sorts by each
 * item's position in m_sortedTowers, so it keeps this insertion order.
 */
using UnityEngine;
using System.Collections.Generic;

class TowerPurchaseList : MonoBehaviour
{
	List<Transform> m_sortedTowers = new List<Transform>(8);
	
	void OnTransitionToScreenStarted()
	{
		Reset();
	}
	
	void Reset()
	{
		SanityCheckLockedItems();
	
		SRUIGrid grid = gameObject.GetComponent<SRUIGrid>();
		grid.DestroyItems();
		
		grid.SetSortFunction( SortTowers );
		m_sortedTowers.Clear();	

		// purchased items
		List<Equipment> ownedItems = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref ownedItems);
		ownedItems.Sort(EquipmentDatabase.SortByCost);
		foreach(Equipment tower in ownedItems)
		{			
			AddItem(tower, grid, false);
		}
		
		// locked items
		List<Equipment> allItems = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref allItems);
		allItems.Sort(EquipmentDatabase.SortByCost);
		foreach(Equipment tower in allItems)
		{	
			// Owned towers were added above, so only the rest go in, as locked.
			if (!ownedItems.Contains(tower))
			{
				AddItem(tower, grid, true);		
			}
		}

		// The enclosing keep-on-screen panel, if there is one, is reset after the grid is
		// refilled.
		UIPanelKeepOnScreen keep = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
		if (keep)
		{
			keep.Reset();
		}
	}
	
	void AddItem(Equipment tower, SRUIGrid grid, bool locked)
	{		
		TowerEquipment equipment = tower.GetComponent<TowerEquipment>();
		GameObject prefab = Instantiate(equipment.m_purchasePrefab, transform.position, transform.rotation) as GameObject;
		
		grid.AddItem(prefab.transform);
		TowerPurchaseListItem towerPurchaseListItem = prefab.GetComponent<TowerPurchaseListItem>();
		towerPurchaseListItem.Init(tower, locked);

		m_sortedTowers.Add(prefab.transform);
	}

	public int SortTowers(Transform a, Transform b)
	{
		// Order follows insertion: the third item against the first gives 2 - 0 = 2, so the first
		// comes before it.
		return m_sortedTowers.IndexOf(a) - m_sortedTowers.IndexOf(b);		
	}
	
	void SanityCheckLockedItems()
	{
		List<Equipment> ownedItems = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.TOWER, ref ownedItems);
		
		List<Equipment> allItems = new List<Equipment>(8);
		EquipmentDatabase.Instance().GetAllItems(Equipment.eType.TOWER, ref allItems);

		foreach(Equipment tower in allItems)
		{
			// Every tower's profile is reset before it is checked.
			tower.OnResetProfile();
			// Towers with no research cost, or flagged to unlock from the start, are made owned.
			if (tower.m_researchPointCost == 0 || tower.m_unlockFromStart)
			{
				if (!ownedItems.Contains(tower))
				{
					EquipmentDatabase.Instance().MakeOwned(tower);
				}
			}
		}
	}
}
