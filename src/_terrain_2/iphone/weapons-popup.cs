/*
 * Shows a weapon choice popup for one weapon category. Awake finds the three carousels and calls
 * Exit, so the popup starts hidden. Enter turns everything on, including the overlay model outside
 * this hierarchy, keeps only the carousel for the requested category, puts a lock on each menu
 * item whose name is not owned equipment, and sets the title.
 */
using UnityEngine;


public class WeaponsPopup : MonoBehaviour 
{
	public enum eWeapon
	{
		PRIMARY,
		SECONDARY,
		SPECIAL_1,
		SPECIAL_2,
		SPECIAL_3,
		SPECIAL_4
	}
	public GameObject m_overlayModel;

	private Transform m_primaryCarousel;
	private Transform m_secondaryCarousel;
	private Transform m_specialCarousel;

	void Awake()
	{
		m_primaryCarousel		= transform.FindChild("PrimaryCarousel");
		m_secondaryCarousel	= transform.FindChild("SecondaryCarousel");
		m_specialCarousel 	= transform.FindChild("SpecialCarousel");
		
		Exit();
	}
	
	
	public void Enter(eWeapon weapon)
	{
		gameObject.active = true;
		GameObjectUtils.EnableRecursive(transform, true);
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, true);

		GameObjectUtils.EnableRecursive(m_primaryCarousel, 		weapon == eWeapon.PRIMARY);
		GameObjectUtils.EnableRecursive(m_secondaryCarousel, 	weapon == eWeapon.SECONDARY);
		// All four special slots share the one special carousel.
		GameObjectUtils.EnableRecursive(m_specialCarousel, 		weapon == eWeapon.SPECIAL_1 ||
																weapon == eWeapon.SPECIAL_2 ||
																weapon == eWeapon.SPECIAL_3 ||
																weapon == eWeapon.SPECIAL_4);


		
		// enable locks of weapons that are locked
		EquipmentData equipData = GameData.GetEquipmentData();
		FrontEndHorizontalMenu horMenu = gameObject.GetComponentInChildren<FrontEndHorizontalMenu>();
		for(int i = 0; i < horMenu.m_menuItems.Length; i++)
		{
			// The menu item's object name is used as the equipment name for the ownership check.
			string weaponName = horMenu.m_menuItems[i].name;
			horMenu.EnableLock(i, !equipData.IsOwned(weaponName));

		}
		
		// set title
		Transform titleTransform = gameObject.transform.Find("Title");
		SpriteText spriteText = titleTransform.gameObject.GetComponent<SpriteText>();
		// Primary and secondary have their own titles; every other value gets the special title.
		if(weapon == eWeapon.PRIMARY)
			spriteText.Text = "Choose Primary Weapon";
		else if(weapon == eWeapon.SECONDARY)
			spriteText.Text = "Choose Secondary Weapon";
		else
			spriteText.Text = "Choose Special Weapon";
			
		spriteText.UpdateMesh();
	}
	
	void Exit()
	{
		gameObject.active = false;
		GameObjectUtils.EnableRecursive(transform, false);
		// The overlay model is outside this hierarchy, so it is switched off on its own.
		GameObjectUtils.EnableRecursive(m_overlayModel.transform, false);
		
		GameObjectUtils.EnableRecursive(m_primaryCarousel, 		false);
		GameObjectUtils.EnableRecursive(m_secondaryCarousel,	false);
		GameObjectUtils.EnableRecursive(m_specialCarousel, 		false);

	}
	
	
	
}
