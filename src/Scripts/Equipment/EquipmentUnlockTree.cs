/*
 * Builds the equipment unlock view. Awake clones the authored tree, keeps it inactive and parents
 * it here. Start turns the node in that clone that matches each equipment item into a clickable
 * EquipmentUnlockTreeNode with a shared material and a box collider, and EverythingPurchased then
 * queries those nodes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EquipmentUnlockTree : MonoBehaviour {

	public GameObject m_authoredAssetTree;
	public Material m_nodeMaterial;
	public GameObject m_padLockPrefab;
	public GameObject m_buySignPrefab;	
	public Vector3 m_nodeExtents = new Vector3( 0.15f, 2.0f, 0.2f );
	
	void Awake()
	{			
		// The field is overwritten with the clone, so from here on it refers to the instance under
		// this object, not the authored asset.
		m_authoredAssetTree = Instantiate( m_authoredAssetTree, new Vector3( -4.65f, 1.54f, 0.80f ), Quaternion.identity ) as GameObject;
		m_authoredAssetTree.SetActiveRecursively( false );
		m_authoredAssetTree.transform.parent = transform;
	}
	
	IEnumerator Start () 
	{
		yield return 0; //<- can't find EquipmentData as its order of execution is undefined, so wait one frame...
		m_authoredAssetTree.SetActiveRecursively( gameObject.active );
		
		EquipmentData equipmentData = GameData.GetEquipmentData();
		
		UnlockableEquipment [] equipmentArray = equipmentData.GetComponentsInChildren< UnlockableEquipment >();
		
		foreach( UnlockableEquipment equip in equipmentArray )
		{
			// Nodes are matched by name, so an item named "SentryGun" uses "SentryGun_Node"; items
			// with no such node get no tree node.
			Transform assetNode = m_authoredAssetTree.transform.FindChild( equip.name + "_Node" );
			
			if( assetNode != null )
			{
				assetNode.renderer.sharedMaterial = m_nodeMaterial;
				
				EquipmentUnlockTreeNode treeNode = assetNode.gameObject.AddComponent< EquipmentUnlockTreeNode >();				
				treeNode.Set( equip, m_padLockPrefab, m_buySignPrefab )  ;
				
				BoxCollider nodeCollider = treeNode.gameObject.AddComponent< BoxCollider >();
				nodeCollider.size = m_nodeExtents;
			}
		}
		
		m_padLockPrefab.active = false;
		m_buySignPrefab.active = false;
	}
	
	public bool EverythingPurchased()
	{
		EquipmentData equipmentData = GameData.GetEquipmentData();
		UnlockableEquipment [] equipmentArray = equipmentData.GetComponentsInChildren< UnlockableEquipment >();
		
		foreach( UnlockableEquipment equip in equipmentArray )
		{
			// Items not owned or without a node are skipped, so it returns true when nothing is
			// owned; it relies on Start having added the node components.
			if( equip.IsOwned() )
			{
				Transform assetNode = m_authoredAssetTree.transform.FindChild( equip.name + "_Node" );
				if( assetNode != null )
				{
					EquipmentUnlockTreeNode treeNode = assetNode.GetComponent<EquipmentUnlockTreeNode>() as EquipmentUnlockTreeNode;				
					if( !treeNode.AllUpgradesPurchased() )
					{
						return false;
					}
				}
			}			
		}
		return true;
	}
	

}
