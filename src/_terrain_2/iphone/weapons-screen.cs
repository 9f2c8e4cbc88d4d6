/*
 * Runs the loadout screen, where the player picks a primary and a secondary gun before a mission.
 * m_choosingPrimary decides which list the five label buttons and SelectWeapon work on, and
 * UpdateScreen redraws the equipped guns, the list colours, padlocks and new labels from inventory
 * and equipment data. Going back to mission select turns the map screen on and sets a flag; Update
 * then slides this panel and the map screen together along z until the panel is near its off
 * position and switches this screen off.
 */
using UnityEngine;

public class WeaponsScreen : MonoBehaviour 
{
	public Color m_selectedWeaponFontColor 	= Color.white;
	public Color m_unselectedWeaponFontColor = Color.green;
	public string[] m_primaryWeaponIDs;
	public string[] m_secondaryWeaponIDs;
	public MeshRenderer[] m_weaponPadlocks;

	public GameObject m_weaponsPanel;

	public float m_weaponsOnPosition;
	public float m_weaponsOffPosition;
	
	public MeshRenderer m_weaponBoxPrimary;
	public MeshRenderer m_weaponBoxSecondary;
	public MeshRenderer[] m_newLabels;
	
	private bool m_choosingPrimary = true; // are we choosing primary or secondary gun?
	private bool m_exitingToMissionScreen;
	private MapScreen m_missionSelectScreen;
	
	// Stats bars
	private FrontEndSlider m_statsBarDamage;
	private FrontEndSlider m_statsBarRange;
	private FrontEndSlider m_statsBarAccuracy;
	private FrontEndSlider m_statsBarFireRate;

	private Material	m_weaponBoxSelectedMat;
	private Material  m_weaponBoxUnselectedMat;

	
	void Awake()
	{
		m_statsBarDamage	= transform.FindChild("StatsBarDamage").GetComponent<FrontEndSlider>();
		m_statsBarRange		= transform.FindChild("StatsBarRange").GetComponent<FrontEndSlider>();
		m_statsBarAccuracy	= transform.FindChild("StatsBarAccuracy").GetComponent<FrontEndSlider>();
		m_statsBarFireRate 	= transform.FindChild("StatsBarFireRate").GetComponent<FrontEndSlider>();

		// Both materials are copies of the primary box's material; only the selected one gets a
		// different shader.
		m_weaponBoxUnselectedMat 	  = new Material(m_weaponBoxPrimary.material);
		m_weaponBoxSelectedMat		  = new Material(m_weaponBoxPrimary.material);
		m_weaponBoxSelectedMat.shader = Shader.Find("FX/Flare");

		UpdateWeaponBoxMaterials();

		
		gameObject.active = false;
	}
	
	void Start()
	{
		// Looked up in Start, after Awake has run on the front-end screens.
		m_missionSelectScreen = FrontEndScreens.Instance().GetScreen<MapScreen>();
	}

	void OnEnable()
	{
		GameObjectUtils.EnableRecursive(transform, true);
		// The weapons panel is switched on separately from this hierarchy.
		m_weaponsPanel.SetActiveRecursively(true);
		
		UpdateScreen();
		
		MusicManager.Instance().OnSelectingWeapon();
	}

	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);
		
		if(m_weaponsPanel)
			m_weaponsPanel.SetActiveRecursively(false);
	}

	void Update()
	{
		if(m_exitingToMissionScreen)
		{
			// The slide ends once the panel is within 0.005 of the off position.
			if(MathUtils.SloppyCompare(m_weaponsPanel.transform.position.z, m_weaponsOffPosition, 0.005f))
			{
				gameObject.active = false;
				m_exitingToMissionScreen = false;
			}
			else
			{
				Vector3 panelPos = m_weaponsPanel.transform.position;
				// Each frame covers a fraction of the remaining distance; at 0.02 s a frame that
				// is 6%, so the panel slows as it nears the target.
				panelPos.z = Mathf.Lerp(panelPos.z, m_weaponsOffPosition, Time.deltaTime * 3.0f);
				
				float zOffset = panelPos.z - m_weaponsPanel.transform.position.z;
			
				// apply same to children
				ApplyZOffset(zOffset);	
				// The map screen moves by the same offset as this panel.
				m_missionSelectScreen.ApplyZOffset(zOffset);	
	
			}
			
		}
	}
	
	public void OnButtonPressed(string buttonName)
	{
		// Buttons are ignored until the slide-out has finished.
		if(m_exitingToMissionScreen)
			return;
		
		if(buttonName == "MissionSelect")
		{
			// Only starts when the map screen is present and inactive; Update switches this screen
			// off when the slide ends.
			if(m_missionSelectScreen && m_missionSelectScreen.gameObject.active == false)
			{
				m_missionSelectScreen.gameObject.active = true;
				m_exitingToMissionScreen = true;
				
				MusicManager.Instance().OnEnteredFrontEnd();
				FrontEndAudioManager.Instance().OnCancelButtonPress();
			}	
		}
		else if(buttonName == "ChoosePrimaryWeapon")
		{
			m_choosingPrimary = true;
			UpdateScreen();
			UpdateWeaponBoxMaterials();
			
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
		}
		else if(buttonName == "ChooseSecondaryWeapon")
		{
			m_choosingPrimary = false;
			UpdateScreen();
			UpdateWeaponBoxMaterials();
			
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
		}
		else if(buttonName == "PlayMission")
		{
			Inventory inventory = GameData.GetInventory();
			// Both equipped guns are marked used before the mission loads.
			inventory.GetPrimaryGun().SetUsed();
			inventory.GetSecondaryGun().SetUsed();

			FrontEndAudioManager.Instance().OnConfirmButtonPress();
			LoadingScreen.Instance().StartLoading(LoadingScreen.eLevel.MISSION);
		}
		// select weapons from secondary panel
		else if(buttonName == "LabelWeapon1")
		{
			SelectWeapon(1);
		}
		else if(buttonName == "LabelWeapon2")
		{
			SelectWeapon(2);
		}
		else if(buttonName == "LabelWeapon3")
		{
			SelectWeapon(3);
		}
		else if(buttonName == "LabelWeapon4")
		{
			SelectWeapon(4);
		}
		else if(buttonName == "LabelWeapon5")
		{
			SelectWeapon(5);
		}		
			
	}
	
	public void SelectWeapon(int weapon)
	{
		if(m_choosingPrimary)
		{
			// Weapon numbers start at 1: weapon 2 while choosing primary uses
			// m_primaryWeaponIDs[1]. Out-of-range numbers and unowned guns leave the inventory
			// unchanged.
			if(weapon > 0 && weapon <= m_primaryWeaponIDs.Length)
			{
				UnlockableEquipment gunEq = GameData.GetEquipmentData().GetEquipment(m_primaryWeaponIDs[weapon - 1]);
				if(gunEq.IsOwned())
				{
					GameData.GetInventory().SetPrimaryGun(m_primaryWeaponIDs[weapon - 1]);
				}
			}
		}
		else
		{
			if(weapon > 0 && weapon <= m_secondaryWeaponIDs.Length)
			{
				UnlockableEquipment gunEq = GameData.GetEquipmentData().GetEquipment(m_secondaryWeaponIDs[weapon - 1]);
				if(gunEq.IsOwned())
				{
					GameData.GetInventory().SetSecondaryGun(m_secondaryWeaponIDs[weapon - 1]);
				}
			}			
		}

		// The screen is redrawn and the sound plays even if nothing changed.
		UpdateScreen();

		FrontEndAudioManager.Instance().OnChangeWeaponPress();
	}
	
	//
	//  INTERNAL
	//
	void UpdateScreen()
	{
		UnlockableEquipment curWeapon = GameData.GetInventory().GetPrimaryGun();
		if(curWeapon)
		{
 			// The icon and name are redrawn from whatever guns the inventory holds now.
 			Transform iconTransform = gameObject.transform.Find("IconPrimaryWeapon");
			iconTransform.GetComponent<FrontEndIcon>().SwitchToIcon(curWeapon.name);

 			// update name of current weapon
			Transform nameTransform = transform.FindChild("ValuePrimaryWeapon");
			if(nameTransform)
			{
				SpriteText spriteText = nameTransform.GetComponent<SpriteText>();
				if(spriteText)
				{
					spriteText.Text = curWeapon.m_niceName;
					spriteText.UpdateMesh();
				}
			}
		}
		
		curWeapon = GameData.GetInventory().GetSecondaryGun();
		if(curWeapon)
		{
 			Transform iconTransform = gameObject.transform.Find("IconSecondaryWeapon");
			iconTransform.GetComponent<FrontEndIcon>().SwitchToIcon(curWeapon.name);

			Transform nameTransform = transform.FindChild("ValueSecondaryWeapon");
			if(nameTransform)
			{
				SpriteText spriteText = nameTransform.GetComponent<SpriteText>();
				if(spriteText)
				{
					spriteText.Text = curWeapon.m_niceName;
					spriteText.UpdateMesh();
				}
			}
		}

		// Only the list being edited is redrawn on the label buttons.
		string[] weaponIDs = (m_choosingPrimary) ? m_primaryWeaponIDs : m_secondaryWeaponIDs;
		// update current secondary/primary weapon stuff
		for(int i = 0; i < weaponIDs.Length; i++)
		{// for all secondary/primary weapons
			UnlockableEquipment guneq 	= GameData.GetEquipmentData().GetEquipment(weaponIDs[i]);

			string					spriteTextName	= "LabelWeapon" + (i + 1).ToString();
			Transform				labelTransform	= gameObject.transform.FindChild(spriteTextName);	
			if(labelTransform)
			{	
				SpriteText 				spriteText		= labelTransform.GetComponentInChildren<SpriteText>();
				if(spriteText)
				{
					// The label is drawn in the selected colour when its gun is the one equipped
					// for this list.
					bool isWeaponCurrent   = (m_choosingPrimary) 
											? guneq == GameData.GetInventory().GetPrimaryGun()
											: guneq == GameData.GetInventory().GetSecondaryGun();
	
					spriteText.SetColor((isWeaponCurrent) ? m_selectedWeaponFontColor : m_unselectedWeaponFontColor);
					
					spriteText.Text			= guneq.m_niceName;
					spriteText.UpdateMesh();
				}
			}
			
			// update locks
			m_weaponPadlocks[i].enabled = guneq.IsOwned() == false;
			m_newLabels[i].enabled = guneq.IsOwned() == true && guneq.IsNew();
		}
		
		// get target weapon
		curWeapon = (m_choosingPrimary) 
					? GameData.GetInventory().GetPrimaryGun()
					: GameData.GetInventory().GetSecondaryGun();
		
		if(curWeapon)
		{
			GunStats gunStats = curWeapon.GetComponent<GunStats>();
		}

	}
	
		/// <summary>
		/// Moves the panel and this screen's transform by the same z offset.
		/// </summary>
		public void ApplyZOffset(float offset)
	{
		Vector3 panelPos = m_weaponsPanel.transform.position;
		panelPos.z += offset;
		m_weaponsPanel.transform.position = panelPos;

		panelPos = transform.position;
		panelPos.z += offset;
		transform.position = panelPos;
	}

	void UpdateWeaponBoxMaterials()
	{
		// Exactly one box gets the selected material, matching the list being edited.
		m_weaponBoxPrimary.material 	= m_choosingPrimary 	? m_weaponBoxSelectedMat : m_weaponBoxUnselectedMat;
		m_weaponBoxSecondary.material = (m_choosingPrimary == false) 	? m_weaponBoxSelectedMat : m_weaponBoxUnselectedMat;

	}
}
