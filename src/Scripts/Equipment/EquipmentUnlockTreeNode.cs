/*
 * One clickable node of the unlock tree for a single equipment item. Set stores the item and
 * refreshes the padlock and spanner icons, which are refreshed again whenever the node is
 * re-enabled. Start adds a title showing the item's display name, a press on an owned item asks a
 * parent to open its upgrade tree, and AllUpgradesPurchased checks that item's research tree.
 */
using UnityEngine;
using System;

public class EquipmentUnlockTreeNode : MonoBehaviour {

	GameObject m_overlay;
	UnlockableEquipment m_equipment;
	MeshRenderer m_padlock;
	MeshRenderer m_spanner;
	EquipmentUpgrade [] m_upgrades = null;	
	EquipmentPurchase [] m_newEquipment = null;
	
	/// <summary>
	/// Requires Set to have run first, since the title reads the equipment's display name.
	/// </summary>
	void Start () 
	{
		//
		// RESEARCH TREE TEXT
		//
		GameObject titleTextPrefab = Resources.Load( "ResearchTree/GunTitleText", typeof( GameObject ) ) as GameObject;
		GameObject textGameObject = Instantiate( titleTextPrefab ) as GameObject;
		textGameObject.transform.parent = transform;
		textGameObject.transform.localRotation = Quaternion.Euler(90.0f, 180.0f, 0.0f);
		textGameObject.transform.localPosition = Vector3.forward * -0.109f;
		textGameObject.transform.localPosition += Vector3.up * 0.0035f;
		textGameObject.transform.localPosition += Vector3.right * 0.0175f;
		SpriteText text = textGameObject.GetComponentInChildren< SpriteText >();
		text.Text = m_equipment.m_niceName;
		
	}
	
	public void Set( UnlockableEquipment equip, GameObject padLockPrefab, GameObject buySignPrefab ) 
	{	
		m_equipment = equip;
		OnEnable();		
	}
	
	void OnEnable()
	{
		// OnEnable can run when the component is added, before Set has supplied the equipment,
		// hence the null check.
		if( m_equipment != null )
		{			
			if( m_overlay != null )
			{
				Destroy( m_overlay );
			}
			UpdateIcons();
		}
	}
	
	void OnPressed()
	{
		if( m_equipment.IsOwned() )
		{
			gameObject.SendMessageUpwards( "OnViewUpgradeTree", m_equipment, SendMessageOptions.RequireReceiver );
		}
	}
	
	void UpdateIcons()
	{
		// The child search repeats on each refresh until both icons are found, matching any child
		// whose name contains "Spanner" or "Padlock".
		if( !m_padlock || !m_spanner )
		{
			for( int i = 0; i < transform.GetChildCount(); ++i )
			{
				Transform child = transform.GetChild( i );
				if( child.name.Contains( "Spanner" ) )
				{
					m_spanner = child.GetComponent<MeshRenderer>();
				}
				if( child.name.Contains( "Padlock" ) )
				{
					m_padlock = child.GetComponent<MeshRenderer>();
				}
			}
		}
		
		if( m_padlock )
		{
			m_padlock.enabled = !m_equipment.IsOwned();
		}
		if( m_spanner )
		{
			// For example, an owned item with one upgrade still unbought hides the padlock and
			// shows the spanner.
			m_spanner.enabled = m_equipment.IsOwned() && !AllUpgradesPurchased();
		}
	}
	
	public bool AllUpgradesPurchased()
	{
		// The upgrades and purchases under the "<equipment name>_ResearchTree" child are cached on
		// the first successful lookup; if no such child is found, the lookup is retried on each
		// call and the result is true.
		if( m_upgrades == null )
		{
			Transform researchTreeContainer = GameData.GetResearchTreeContainer().transform;
			Transform researchTree = researchTreeContainer.FindChild( m_equipment.name + "_ResearchTree" );
			if( researchTree )
			{
				m_upgrades = researchTree.GetComponentsInChildren< EquipmentUpgrade >();
				m_newEquipment = researchTree.GetComponentsInChildren< EquipmentPurchase >();
			}
		}
		if( m_upgrades != null )
		{
			foreach( EquipmentUpgrade upgrade in m_upgrades )
			{
				if( !upgrade.HasBeenPurchased() )
				{
					return false;
				}
			}
		}
		if( m_newEquipment != null )
		{
			foreach( EquipmentPurchase newEquipment in m_newEquipment )
			{
				if( !newEquipment.m_equipmentToUnlock.IsOwned() )
				{
					return false;
				}
			}
		}
		
		return true;
	}
}
