/*
 * Weapon selection screen that finds its child weapon list; confirm pops the screen, and the other
 * handlers do nothing.
 */
using UnityEngine;

class WeaponSelectScreen : MonoBehaviour
{
	WeaponSelectList m_weaponList;
	Equipment.eType m_type;

	void Awake()
	{
		m_weaponList = gameObject.GetComponentInChildren<WeaponSelectList>();
	}
	
	void OnTransitionToScreenStarted()
	{				
	}
	
	void OnConfirmClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}
	
	void Update()
	{
	}
}
