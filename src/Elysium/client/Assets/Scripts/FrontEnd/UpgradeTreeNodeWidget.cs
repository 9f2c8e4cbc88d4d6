/*
 * Shows one node of an upgrade tree for a single Researchable, drawn either as an equipment icon
 * or as one matching stat icon. UpgradeTreeWidget pools these widgets and calls Init for each node
 * it places. Init picks the display form and binds the locked and unlocked child objects for that
 * form. Update then polls the researchable every frame and re-applies the visual state only when
 * it changes.
 */
using UnityEngine;

internal class UpgradeTreeNodeWidget : MonoBehaviour
{
	/// <summary>
	/// Read by UpgradeTreeWidget to find the widget showing a given Researchable when it draws
	/// auxiliary lines.
	/// </summary>
	public Researchable m_reserachable;

	private GameObject m_lockedState;

	private GameObject m_unlockedState;

	private GameObject m_ownedState;

	private GameObject m_statIcons;

	private GameObject m_equipmentIcon;

	private UILabel m_gunIconNameLabel;

	private Equipment m_equipment;

	private Researchable.eState m_state;

	private void Awake()
	{
		this.m_lockedState = GameObjectUtils.FindChildGameObject(base.transform, "LockedState");
		this.m_unlockedState = GameObjectUtils.FindChildGameObject(base.transform, "UnLockedState");
		this.m_ownedState = GameObjectUtils.FindChildGameObject(base.transform, "OwnedState");
		this.m_statIcons = GameObjectUtils.FindChildGameObject(base.transform, "StatIcons");
		this.m_equipmentIcon = GameObjectUtils.FindChildGameObject(base.transform, "EquipmentIcon");
		this.m_gunIconNameLabel = GameObjectUtils.GetChildComponent<UILabel>(this.m_equipmentIcon.transform, "Name");
	}

	public void Init(Researchable researchable)
	{
		this.m_reserachable = researchable;
		// A Researchable with no item to research is a grouping node: its widget stays hidden, and
		// the tree draws lines past it to its children.
		if (this.m_reserachable.m_itemToResearch == null)
		{
			base.gameObject.SetActiveRecursively(false);
		}
		else
		{
			ResearchableWidget researchableWidget = base.gameObject.GetComponentInChildren<ResearchableWidget>();
			researchableWidget.Init(this.m_reserachable);
			this.m_equipment = researchable.m_itemToResearch.GetComponent<Equipment>();
			if (this.m_equipment != null)
			{
				this.m_statIcons.SetActiveRecursively(false);
				EquipmentIconWidget iconWidget = this.m_equipmentIcon.GetComponentInChildren<EquipmentIconWidget>();
				iconWidget.OnSetEquipment(this.m_equipment);
				this.m_gunIconNameLabel.text = this.m_equipment.GetNiceName();
				// Rebinds the locked and unlocked states to the copies inside the equipment icon,
				// replacing the ones found in Awake.
				this.m_lockedState = GameObjectUtils.FindChildGameObject(this.m_equipmentIcon.transform, "LockedState");
				this.m_unlockedState = GameObjectUtils.FindChildGameObject(this.m_equipmentIcon.transform, "UnLockedState");
			}
			else
			{
				this.m_equipmentIcon.SetActiveRecursively(false);
				Transform transform = this.m_statIcons.transform;
				for (int i = 0; i < transform.childCount; i++)
				{
					Transform child = transform.GetChild(i);
					// Only the stat icon whose name equals the researched item's name, ignoring
					// case, stays visible.
					child.gameObject.SetActiveRecursively(string.Compare(child.name, this.m_reserachable.m_itemToResearch.name, true) == 0);
				}
				this.m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LockedState");
			}
			// SetState is called directly so the visuals are applied even when the first state
			// equals the field's default value, which Update alone would skip.
			this.SetState(this.m_reserachable.GetState());
			this.Update();
		}
	}

	private void Update()
	{
		Researchable.eState state = this.m_reserachable.GetState();
		if (state != this.m_state)
		{
			this.SetState(state);
		}
	}

	private void SetState(Researchable.eState state)
	{
		this.m_state = state;
		this.m_ownedState.SetActiveRecursively(this.m_state == Researchable.eState.UNLOCKED);
		this.m_lockedState.SetActiveRecursively(this.m_state == Researchable.eState.LOCKED);
		// Unity's implicit bool check skips this object when none was bound or it has been
		// destroyed.
		if (this.m_unlockedState)
		{
			this.m_unlockedState.SetActiveRecursively(this.m_state == Researchable.eState.UNLOCKED);
		}
	}

	private void OnUnlockedClicked()
	{
		// Selecting equipment here makes UpgradeTreeScreen.Update switch the screen to that
		// equipment on its next frame; stat nodes do nothing.
		if (this.m_equipment)
		{
			FrontEndStateController.Instance().SetSelectedEquipment(this.m_equipment);
		}
	}
}
