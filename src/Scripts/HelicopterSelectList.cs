/*
 * Builds the grid of helicopter choices: one entry for each owned helicopter type still under its
 * instance limit, plus a locked entry for each type not owned. The list is rebuilt when the screen
 * starts its transition in and when an equipment research signal arrives, and it only listens for
 * that signal while enabled. Each rebuild first grants every helicopter that needs no research
 * points or unlocks from the start. It then clears the grid, sets the sort comparison, creates
 * items from the prefab and finally resets an enclosing keep-on-screen panel if one exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helicopter select list
/// List of helicopters that can be selected and purchased on HelicopterSelectScreen
/// </summary>
internal class HelicopterSelectList : MonoBehaviour
{
		/// <summary>
		/// Prefab created once for each list entry; it must carry a HelicopterSelectListItem
		/// component.
		/// </summary>
		public GameObject 							m_helicopterListItem	= null;
		public HelicopterSelectEliteListItem[]		m_eliteHelicopters		= null;
		
		private void OnEnable()
		{
				// Registration is by method name, so the slot only receives OnEquipmentResearched
				// between OnEnable and OnDisable.
				SigslotController.RegisterSlot(this, "OnEquipmentResearched");
		}


		private void OnDisable()
		{
				SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
		}

		private void OnTransitionToScreenStarted()
		{
				Reset();
		}

		
		private void OnEquipmentResearched(Equipment equipment)
		{
				Reset();
		}
		
		
		private void Reset()
		{	
				// Runs before the owned list is read, so helicopters granted here appear as owned
				// entries and not as locked ones.
				SanityCheckLockedItems();
				
				SRUIGrid grid = gameObject.GetComponent<SRUIGrid>();
				grid.DestroyItems();
				grid.SetSortFunction(SortHelicopters);
				
				List<Equipment> ownedList = new List<Equipment>(32);
				EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.HELICOPTER, ref ownedList);
				                 
				foreach (Equipment owned in ownedList)
				{
						HelicopterEquipment helicopter = owned.GetComponent<HelicopterEquipment>() as HelicopterEquipment;
						// Counts the existing helicopters of this equipment. With a maximum of 2
						// and two already built, the type is skipped, so a fully used type drops
						// out of the available entries.
						int instancesOfHelicopter = GetInstancesOfHelicopter(owned.name);
						if (instancesOfHelicopter < owned.GetMaxAllowedInstances())
						{
								AddItem(helicopter.m_helicopterDataPrefab.GetComponent<HelicopterData>(), owned, grid,  false, false);
						}
				}

				List<Equipment> lockedList = new List<Equipment>(32);
				EquipmentDatabase.Instance().GetAllItems(Equipment.eType.HELICOPTER, ref lockedList);
				foreach (Equipment locked in lockedList)
				{
						// Owned types are left out here even when they were skipped above for
						// reaching their limit, so a maxed-out type shows neither as available nor
						// as locked.
						if (!ownedList.Contains(locked))
						{	
								HelicopterEquipment helicopter = locked.GetComponent<HelicopterEquipment>() as HelicopterEquipment;
								AddItem(helicopter.m_helicopterDataPrefab.GetComponent<HelicopterData>(), locked, grid, false, true);
						}
				}

				
				UIPanelKeepOnScreen keepOnScreen = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanelKeepOnScreen)) as UIPanelKeepOnScreen;
				if (keepOnScreen)
				{
						keepOnScreen.Reset();
				}
		}
		
		
		/// <summary>
		/// Scans every helicopter the controller holds and counts those whose equipment ID matches
		/// the equipment's object name.
		/// </summary>
		private int GetInstancesOfHelicopter(string equipName)
		{
				int result = 0;
				int numHelis = HelicopterDataController.Instance().GetNumHelicopters();
				for (int i=0; i<numHelis; i++)
				{
						HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopterByIndex(i);
						if (helicopter.GetEquipmentID() == equipName)
						{
								result++;
						}
				}
				
				return result;
		}

		
		private void AddItem(HelicopterData helicopter, Equipment equip, SRUIGrid grid, bool currentlyInstalled, bool locked)
		{
				GameObject obj = (GameObject)Instantiate(m_helicopterListItem, transform.position, transform.rotation);
				grid.AddItem(obj.transform);
				
				HelicopterSelectListItem item = obj.GetComponent<HelicopterSelectListItem>() as HelicopterSelectListItem;
				item.SetHelicopter(helicopter, equip, currentlyInstalled, locked);
		}


		private void OnSelectionChange(string selected)
		{
		}

		/// <summary>
		/// Sorts in ascending order of sort score; scores 3 and 7 give -4, which places a before b.
		/// </summary>
		public int SortHelicopters(Transform a, Transform b)
		{
				HelicopterSelectListItem ai = a.GetComponent<HelicopterSelectListItem>() as HelicopterSelectListItem;
				HelicopterSelectListItem bi = b.GetComponent<HelicopterSelectListItem>() as HelicopterSelectListItem;
				
				return ai.GetSortScore() - bi.GetSortScore();
		}
		
		/// <summary>
		/// Owned items that the player started out with (or should have earned already) may be missing
		/// because save files were corrupted or whatever. Sanity check shouldn't do any harm and will only kick
		/// in when they buy the wrong number of items from the limits.csv for that particular playstage. e.g.
		/// reinstalls or hacking files.
		/// </summary>
		private void SanityCheckLockedItems()
		{
				List<Equipment> ownedList = new List<Equipment>(32);
				EquipmentDatabase.Instance().GetOwnedItems(Equipment.eType.HELICOPTER, ref ownedList);	
				
				List<Equipment> lockedList = new List<Equipment>(32);
				EquipmentDatabase.Instance().GetAllItems(Equipment.eType.HELICOPTER, ref lockedList);
			
				// OnResetProfile is called on every helicopter type, owned or not, before the
				// free-unlock test.
				foreach (Equipment locked in lockedList)
				{
						locked.OnResetProfile();
					
						// A type is granted when it needs zero research points or is flagged to
						// unlock from the start, and only if it is missing from the owned list
						// read at the top of this method.
						if (locked.m_researchPointCost == 0 || locked.m_unlockFromStart)
						{
								if (!ownedList.Contains(locked))
								{
										EquipmentDatabase.Instance().MakeOwned(locked);
								}
						}
				}
		}
}
