/*
 * Grid of weapon items for the selected soldier, rebuilt on screen transition and when equipment
 * is researched while enabled. The list holds researchable items, then owned items of the static
 * type, plus any of the soldier's equipment that the database does not count as owned. The grid
 * sorts items by descending ScoreWeapon.
 */
using UnityEngine;
using System.Collections.Generic;

class WeaponSelectList : MonoBehaviour
{
	/// <summary>
	/// Static, so the type set before a rebuild applies to every instance of the list.
	/// </summary>
	static Equipment.eType m_type;
	public static void SetWeaponType(Equipment.eType type)
	{
		m_type = type;
	}
	
	public GameObject m_weaponItem;	
	SRUIGrid m_grid;
	
	void Awake()
	{
		m_grid = gameObject.GetComponent<SRUIGrid>();
		m_grid.SetSortFunction(WeaponComparison);
		m_grid.sorted = true;
	}
	
	void OnEnable()
	{
		// Registered only while enabled, so research while hidden does not rebuild; the next
		// transition does.
		SigslotController.RegisterSlot(this, "OnEquipmentResearched");
	}
	
	void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
	}
	
	int WeaponComparison(Transform a, Transform b)
	{
		WeaponSelectItem wa = a.GetComponent<WeaponSelectItem>();
		WeaponSelectItem wb = b.GetComponent<WeaponSelectItem>();
		
		int scoreA = wa.ScoreWeapon();
		int scoreB = wb.ScoreWeapon();
		
		// Higher scores sort first: with a scoring 5 and b scoring 3 this returns -1, putting a
		// ahead.
		if ( scoreA < scoreB )
		{
			return 1;
		}
		else if ( scoreB < scoreA )
		{
			return -1;
		}
		
		return 0;
	}
	
	void OnTransitionToScreenStarted()
	{
		Reset();
	}
	
	void OnEquipmentResearched(Equipment equipment)
	{
		Reset();
	}

	public void Reset()
	{
		m_grid.DestroyItems();
		
		SoldierData soldier = FrontEndStateController.Instance().GetSelectedSoldier();
		
		EquipmentDatabase db = EquipmentDatabase.Instance();
		
		List<Equipment> allItems = new List<Equipment>(32);		
		db.GetResearchableItems(m_type, ref allItems);
		db.GetOwnedItems(m_type, ref allItems);

		// Add current equipment if not in lists above
		for (int i = 0; i < soldier.GetNumOwnedEquipment(); ++i)
		{
			Equipment eq = soldier.GetOwnedEquipment(i);
			if (!db.IsOwned(eq))
			{
				allItems.Add(eq);
			}
		}

		foreach(Equipment item in allItems)
		{	
			GameObject go = Instantiate(m_weaponItem, transform.position, transform.rotation) as GameObject;
			m_grid.AddItem(go.transform);
			
			WeaponSelectItem weaponListItem = go.GetComponent<WeaponSelectItem>();	
			weaponListItem.Init(soldier, item);		
		}
		
		// Asks the grid to lay out the newly added items.
		m_grid.repositionNow = true;
	}
}
