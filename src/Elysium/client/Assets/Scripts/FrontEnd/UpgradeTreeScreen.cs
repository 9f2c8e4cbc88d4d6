/*
 * Screen that shows the upgrade tree and gun info for the equipment currently selected in
 * FrontEndStateController. It sets itself up when the transition starts. It also rebuilds whenever
 * the selection changes, for example after an equipment node inside the tree is clicked.
 */
using UnityEngine;

internal class UpgradeTreeScreen : MonoBehaviour
{
	private GameObject m_gunInfo;

	private UpgradeTreeWidget m_tree;

	private UIPanelRebuilder m_panelRebuilder;

	private Equipment m_equipment;

	private void Awake()
	{
		this.m_gunInfo = GameObjectUtils.FindChildGameObject(base.transform, "GunInfo");
		this.m_tree = base.gameObject.GetComponentInChildren<UpgradeTreeWidget>();
		// The rebuilder is added at runtime so SetupScreen can refresh the panel after the tree's
		// nodes are swapped.
		this.m_panelRebuilder = base.gameObject.AddComponent<UIPanelRebuilder>();
	}

	private void OnTransitionToScreenStarted()
	{
		this.SetupScreen(FrontEndStateController.Instance().GetSelectedEquipment());
	}

	private void SetupScreen(Equipment equip)
	{
		this.m_equipment = equip;
		GameObjectUtils.SendMessageToChildren(this.m_gunInfo.transform, "OnSetEquipment", equip, true);
		this.m_tree.SetEquipment(equip);
		// Rebuilds after the gun info and tree are updated, then resets the on-screen clamping for
		// the new layout.
		this.m_panelRebuilder.Rebuild();
		UIPanelKeepOnScreen keepOnScreen = base.GetComponentInChildren<UIPanelKeepOnScreen>();
		if (keepOnScreen)
		{
			keepOnScreen.Reset();
		}
	}

	private void OnCancelClicked()
	{
		FrontEndStateController.Instance().PopScreen();
	}

	/// <summary>
	/// Polls the selection every frame; a change rebuilds the whole screen for the new equipment.
	/// </summary>
	private void Update()
	{
		Equipment selectedEquipment = FrontEndStateController.Instance().GetSelectedEquipment();
		if (this.m_equipment != selectedEquipment)
		{
			this.SetupScreen(selectedEquipment);
		}
	}
}
