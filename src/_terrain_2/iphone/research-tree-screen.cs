/*
 * Runs the research screen, which switches between an equipment unlock list and the research tree
 * for one piece of equipment. OnEnable resets to the list view; OnViewUpgradeTree moves that
 * equipment's tree from the shared container under the drag parent and records the selection, and
 * OnCloseUpgradeTree or DisableCurrentResearchTree hands it back. Each frame Update compares the
 * player's money with the last value seen, redraws the balance and tells the open tree to
 * recalculate costs on any change, and refills the stat rows while something is selected.
 */
using UnityEngine;
using System;


public class ResearchTreeScreen : MonoBehaviour 
{
	public GameObject	m_upgradeTreeParentObject; 
	public GameObject	m_upgradeTreeScreenObject;
	public MeshRenderer	m_infoPanel;
	public MeshRenderer[] m_equipmentIcons;
	public GameObject[]	m_statsBars;
	public SpriteText[] m_statsLabels;
	public GameObject[]		m_instructions;

	private GameObject			m_researchTreesRoot;
	private EquipmentUnlockTree m_unlockTree;
	private ResearchTree		m_currentTree;
	/// <summary>
	/// Non-null only while a tree is open; Update draws stats only while this is set.
	/// </summary>
	private UnlockableEquipment	m_selectedEquipment =  null;
	private FrontEndSlider[]	m_statsSliders;
	/// <summary>
	/// Starts at -1 so the first Update sees a change and draws the balance, unless the balance
	/// itself is -1.
	/// </summary>
	private int					m_money = -1;

	
	void Awake()
	{
		m_unlockTree = gameObject.GetComponentInChildren<EquipmentUnlockTree>();

		// must be disabled else it starts animating straight away
		gameObject.active = false;

		// create the sliders
		m_statsSliders = new FrontEndSlider[m_statsBars.Length];
		for(var i=0; i < m_statsBars.Length; i++)
		{
			m_statsBars[i].active = false;	// awake() is called once gameObject becomes active, so temporarily disable
			// The bar is inactive here, so the slider's mesh and direction are set before it
			// starts running.
			m_statsSliders[i] = m_statsBars[i].AddComponent<FrontEndSlider>() as FrontEndSlider;
			m_statsSliders[i].m_sliderMesh = m_statsBars[i];
			m_statsSliders[i].m_reverseSlider = true;
			m_statsBars[i].active = true;
		}
	}
	
	
	public void OnEnable()
	{
		// Returns the screen to the list view: tree screen hidden, info panel and instructions
		// shown, icons hidden, no selection.
		GameObjectUtils.EnableRecursive(transform, true);

		m_upgradeTreeScreenObject.SetActiveRecursively(false);
		m_infoPanel.enabled = true;

		foreach(MeshRenderer icon in m_equipmentIcons)
			icon.enabled = false;
		
		foreach(GameObject instructions in m_instructions)
			instructions.active = true;

		m_selectedEquipment = null;
	
		// Fetched on each enable; DisableCurrentResearchTree does nothing until this is set.
		m_researchTreesRoot = GameData.GetResearchTreeContainer().gameObject;
		
		UpdateText();
	}


	void OnDisable()
	{
		// The tree goes back to its container before this screen's children are switched off.
		DisableCurrentResearchTree();

		GameObjectUtils.EnableRecursive(transform, false);
	}


	void Update()
	{
		// update money
		int money = GameData.GetPlayerData().GetMoney();
		if(money != m_money)
		{
			m_money = money;
			UpdateText();
	
			// need to keep the upgrade tree costs up to date
			// so call enable on the tree so it can recalulcate
			// how much each tree costs
			if(m_currentTree != null)
			{
				// Re-running OnEnable on the tree's children is how they pick up the new balance;
				// it happens only when the money value changes.
				GameObjectUtils.SendMessageToChildren(m_currentTree.transform, "OnEnable", true);
			}
			
		}
		
		if(m_selectedEquipment != null)
			UpdateStats();
	}

	
	public void OnButtonPressed(string buttonName)
	{
		// All buttons are ignored while the camera is moving.
		if(FrontEndAnimations.Instance().IsCameraMoving())
			return;
		
		if(buttonName == "PlayerStats")
		{
			// Camera move and sounds run even if no character screen is found; the screen swap and
			// profile save need it.
			FrontEndAnimations.Instance().MoveCameraFromCentreToLeftScreen(false);
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
			FrontEndAudioManager.Instance().OnCaseHatchet();

			// exit research tree
			CharacterScreen charScreen = FrontEndScreens.Instance().GetScreen<CharacterScreen>();
			if(charScreen != null)
			{
				gameObject.active = false;

				charScreen.gameObject.active = true;

				ProfileManager.Instance().Save(true);
			}
		}
		else if(buttonName == "PurchaseMoney")
		{
			PurchasesScreen purchasesScreen = FrontEndScreens.Instance().GetScreen<PurchasesScreen>();
			// Opened on top, with this screen left active.
			if(purchasesScreen != null)
				purchasesScreen.gameObject.active = true;

			// don't disable since we want to go back to this screen
		}
		else if(buttonName == "CloseUpgradeTree")
			OnCloseUpgradeTree();

	}


	//
	// Internal
	//

	void OnViewUpgradeTree(UnlockableEquipment equipment)
	{
		FrontEndAudioManager.Instance().OnConfirmButtonPress();

		// The list is hidden before the tree view is shown.
		m_unlockTree.gameObject.SetActiveRecursively(false);
		m_upgradeTreeScreenObject.SetActiveRecursively(true);

		// Any tree already open goes back to its container before the new one is taken.
		DisableCurrentResearchTree();

		// enable specific tree
		Transform treeTransform = m_researchTreesRoot.transform.FindChild(equipment.name + "_ResearchTree");
		
		// The tree is found by name: equipment "X" looks for a child "X_ResearchTree".
		m_currentTree = treeTransform.GetComponent<ResearchTree>();
		
		// return tree to parent
		ChildDragNavigator dragNav = m_upgradeTreeParentObject.GetComponent<ChildDragNavigator>();
		dragNav.Reset();
		m_currentTree.gameObject.SetActiveRecursively(false);
		// Turning the tree off and on again runs its enable handlers on this fresh showing.
		m_currentTree.gameObject.SetActiveRecursively(true);
		m_currentTree.transform.parent = m_upgradeTreeParentObject.transform;
		m_currentTree.transform.localPosition = Vector3.zero;

		m_infoPanel.enabled = false;

		// calculate the limit the drag can go
		Bounds bounds = GameObjectUtils.GetMeshBounds(m_currentTree.gameObject);
		dragNav.m_minTranslation.x = 0;
		// Dragging runs from 0 to one unit less than the tree's mesh width; a width of 5 gives a
		// limit of 4.
		dragNav.m_maxTranslation.x = bounds.size.x - 1;

		// turn on the icon of the current equipment
		foreach(MeshRenderer icon in m_equipmentIcons)
		{
			// This is a substring match, so every icon whose name contains the equipment name is
			// shown.
			if(icon.name.Contains(equipment.name))
				icon.enabled = true;
		}

		foreach(GameObject instructions in m_instructions)
			instructions.active = false;

		// Set last; from the next Update the stat rows are filled for this equipment.
		m_selectedEquipment = equipment;
	}


	void OnCloseUpgradeTree()
	{
		DisableCurrentResearchTree();

		m_unlockTree.gameObject.SetActiveRecursively(true);
		m_upgradeTreeScreenObject.SetActiveRecursively(false);
		m_infoPanel.enabled = true;

		foreach(MeshRenderer icon in m_equipmentIcons)
			icon.enabled = false;
		
		foreach(GameObject instructions in m_instructions)
			instructions.active = true;

		m_selectedEquipment = null;
	}

	/// <summary>
	/// Does nothing when no tree is open; clearing m_currentTree makes a second call a no-op.
	/// </summary>
	void DisableCurrentResearchTree()
	{
		// return tree to its container
		if(m_currentTree != null && m_researchTreesRoot != null)
		{
			m_currentTree.transform.parent = m_researchTreesRoot.transform;
			m_currentTree.transform.localPosition = Vector3.zero;
			m_currentTree = null;
		}
	}

	void UpdateText()
	{
		// If the "ValueMoney" child is missing, the balance is not drawn.
		Transform moneyTransform = transform.FindChild("ValueMoney");
		if(moneyTransform)
		{
			SpriteText spriteText = moneyTransform.GetComponent<SpriteText>();
			spriteText.Text = StringUtils.GetNiceNumber(GameData.GetPlayerData().GetMoney());
			spriteText.UpdateMesh();
		}		
	}
	
	void UpdateStats()
	{
		// The slider array is filled in Awake, so this check guards a call made before Awake has
		// run.
		if(m_statsSliders == null)	// could have been destroyed
			return;
		
		// Stat components are checked in a fixed order and the first one found wins. Guns and
		// sentry guns return at once and leave the rows as they were.
		GunStats gunStats = m_selectedEquipment.GetComponent<GunStats>();
		if(gunStats)
		{
			return;
		}
		
		SentryGunStats sentryStats = m_selectedEquipment.GetComponent<SentryGunStats>();
		if(sentryStats)
		{
			return;
		}
		
		DroidStats droidStats = m_selectedEquipment.GetComponent<DroidStats>();
		if(droidStats)
		{
			// Each branch writes all five rows, so m_statsLabels and m_statsSliders need at least
			// five entries. Rows shown as text have their bar set to 0.
			m_statsLabels[0].Text	= "DAMAGE";	
			m_statsLabels[0].UpdateMesh();	
			m_statsSliders[0].SetValue(droidStats.GetStatsBarDamageValue());

			m_statsLabels[1].Text	= "TURRET SPEED";	
			m_statsLabels[1].UpdateMesh();
			m_statsSliders[1].SetValue(droidStats.GetStatsBarTurretSpeedValue());

			m_statsLabels[2].Text	= "BATTERY:";	
			m_statsLabels[2].UpdateMesh();
			m_statsSliders[2].SetValue(droidStats.GetStatsBarBatteryValue());

			m_statsLabels[3].Text	= "AMMO: " + droidStats.GetAmmo();	
			m_statsLabels[3].UpdateMesh();
			m_statsSliders[3].SetValue(0);

			m_statsLabels[4].Text	= "CAPACITY: " + droidStats.GetCapacity();	
			m_statsLabels[4].UpdateMesh();
			m_statsSliders[4].SetValue(0);

			return;	// we found the stats we were looking for
		}
		
		MissileDroneStats missileDroid= m_selectedEquipment.GetComponent<MissileDroneStats>();
		if(missileDroid)
		{
			m_statsLabels[0].Text	= "DAMAGE";	
			m_statsLabels[0].UpdateMesh();	
			m_statsSliders[0].SetValue(missileDroid.GetStatsBarDamageValue());

			m_statsLabels[1].Text	= "BLAST RADIUS: " + missileDroid.GetStatsBarBlastRadiusValue();	
			m_statsLabels[1].UpdateMesh();
			m_statsSliders[1].SetValue(0);

			m_statsLabels[2].Text	= "AMMO: " + missileDroid.GetAmmo();	
			m_statsLabels[2].UpdateMesh();
			m_statsSliders[2].SetValue(0);

			m_statsLabels[3].Text	= "CAPACITY: " + missileDroid.GetCapacity();	
			m_statsLabels[3].UpdateMesh();
			m_statsSliders[3].SetValue(0);

			// Unused rows are blanked so text from a previously selected item does not remain.
			m_statsLabels[4].Text	= String.Empty;	
			m_statsLabels[4].UpdateMesh();
			m_statsSliders[4].SetValue(0);

			return;	// we found the stats we were looking for
		}		
				
		DefectantDroneStats defectDroid = m_selectedEquipment.GetComponent<DefectantDroneStats>();
		if(defectDroid)
		{
			m_statsLabels[0].Text	= "BLAST RADIUS";	
			m_statsLabels[0].UpdateMesh();				
			m_statsSliders[0].SetValue(defectDroid.GetStatsBarBlastRadiusValue());

			m_statsLabels[1].Text	= "CAPACITY: " + defectDroid.GetCapacity();	
			m_statsLabels[1].UpdateMesh();
			m_statsSliders[1].SetValue(0);

			m_statsLabels[2].Text	= String.Empty;	
			m_statsLabels[2].UpdateMesh();
			m_statsSliders[2].SetValue(0);

			m_statsLabels[3].Text	= String.Empty;	
			m_statsLabels[3].UpdateMesh();
			m_statsSliders[3].SetValue(0);

			m_statsLabels[4].Text	= String.Empty;	
			m_statsLabels[4].UpdateMesh();
			m_statsSliders[4].SetValue(0);

			return;	// we found the stats we were looking for
		}
	}
	
	//
	// EXTERNAL
	//
	public void OnPurchaseMade()
	{
		// Runs after each purchase, so the report is made again on every later purchase once
		// everything is bought.
		if(m_unlockTree.EverythingPurchased())
			StatsData.Instance().OnEverythingBought();
	}

}
