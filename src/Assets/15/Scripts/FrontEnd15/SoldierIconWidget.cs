/*
 * Replaces its child icon with a prefab loaded by the soldier's model ID, and shows only that
 * icon's child for the soldier's model level.
 */
using UnityEngine;

class SoldierIconWidget : MonoBehaviour
{
	GameObject m_icon;
	SoldierData m_soldier;
	
	public void OnSetSoldier( SoldierData soldier )
	{
		GameObject soldierIconBase = Resources.Load("FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID(), typeof(GameObject)) as GameObject;
		
		if(m_icon!=null)
		Destroy(m_icon);
		
		m_soldier = soldier;
		if(soldierIconBase==null)
		{
			Debug.LogWarning("Couldn't find: FrontEnd15/SoldierIcons/Soldier" + soldier.GetModelID());
			return;
		}
		
		m_icon = Instantiate(soldierIconBase) as GameObject;
		
		m_icon.transform.parent = transform;
		m_icon.transform.localPosition = Vector3.back;
		m_icon.transform.localRotation = Quaternion.identity;
		m_icon.transform.localScale = Vector3.one;
		// Deactivates every descendant and then reactivates the root, so only the Level child
		// enabled below is visible. For example, model ID 3 at level 2 loads "Soldier3" and shows
		// "Level2".
		m_icon.SetActiveRecursively(false);
		m_icon.active = true;
		
		m_icon.transform.FindChild("Level" + soldier.GetModelLevel()).gameObject.active = true;
	}
}
