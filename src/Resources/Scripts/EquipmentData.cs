/*
 * Collects the UnlockableEquipment components under this object at Awake and answers lookups by
 * name. Profile load, save and reset are forwarded to the children. After a load or a reset in a
 * marketing build, every locked item is unlocked and every unlocked item is bought.
 */
using UnityEngine;
using System.Runtime.Serialization;

public class EquipmentData : MonoBehaviour {

	UnlockableEquipment[] m_equipment;

	// Use this for initialization
	void Awake () {
		m_equipment = gameObject.GetComponentsInChildren<UnlockableEquipment>();
	}

	public bool IsOwned( string id ){
		foreach( UnlockableEquipment item in m_equipment ){
			// The compare ignores case, the first item whose name matches wins, and an unknown id
			// falls through to false.
			if ( string.Compare(item.name.ToLower(), id.ToLower() ) == 0)
				return item.IsOwned();
		}
		return false;
	}

	public GameObject GetEquipmentGO( string id ){
		foreach( UnlockableEquipment item in m_equipment ){
			if ( string.Compare(item.name.ToLower(), id.ToLower() ) == 0)
				return item.gameObject;
		}
		return null;
	}

	public UnlockableEquipment GetEquipment( string id ){
		foreach( UnlockableEquipment item in m_equipment ){
			if ( string.Compare(item.name.ToLower(), id.ToLower() ) == 0)
				return item;
		}
		return null;
	}

	///////Profile Saving/Loading//////
	public void OnLoadProfile( SerializationInfo info ){
		GameObjectUtils.SendMessageToChildren( transform, "OnLoadProfile", info, true );
		// This runs after the children load, so the marketing grants apply on top of the loaded
		// state.
		SetupMarketingBuild();
	}

	public void OnSaveProfile(  SerializationInfo info  ){
		GameObjectUtils.SendMessageToChildren( transform, "OnSaveProfile", info, true );
	}

	public void OnResetProfile(){
		GameObjectUtils.SendMessageToChildren( transform, "OnResetProfile", null, true );
		SetupMarketingBuild();
	}

	private void SetupMarketingBuild(){
		if ( GameData.IsMarketingBuild() )
		{
			foreach( UnlockableEquipment item in m_equipment )
			{
				// The purchase check comes after the unlock, so an item unlocked here can also be
				// bought in the same pass.
				if ( item.IsLocked() )
				{
					item.OnEquipmentUnlocked();
				}
				if( item.IsUnlocked() )
				{
					item.OnEquipmentPurchased();
				}
			}
		}
	}
}
