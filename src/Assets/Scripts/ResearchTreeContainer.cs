/*
 * Singleton that gathers its ResearchTree children once in Awake and puts its whole hierarchy on
 * the UI layer in Start. It forwards profile reset, save and load to every tree's children,
 * activating each tree first, so all trees end up active.
 */
using UnityEngine;
using System.Runtime.Serialization;

public class ResearchTreeContainer : MonoBehaviour
{
	ResearchTree [] m_trees = null;
	
	
	static public ResearchTreeContainer Instance()
	{
		return g_instance;
	}
	void Awake()
	{
		g_instance = this;
		m_trees = gameObject.GetComponentsInChildren< ResearchTree >();
	}
	void Start()
	{	
		GameObjectUtils.SetLayersRecursive( transform, LayerMask.NameToLayer( "UI" ) );
	}
	
	public bool IsAnythingAvailableToBuy()
	{
		// Trees that are neither unlocked nor owned are skipped even if they have items to buy;
		// with no trees it returns false.
		foreach( ResearchTree tree in m_trees )
		{
			if( tree.IsUnlocked() || tree.IsOwned() )
			{
				if( tree.IsAnythingAvailableToBuy() )
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
		
	public void OnResetProfile()
	{		
		foreach( ResearchTree tree in m_trees )
		{
			tree.gameObject.SetActiveRecursively( true );	
			GameObjectUtils.SendMessageToChildren( tree.transform, "OnResetProfile", true );
		}	
	}
	public void OnSaveProfile( System.Runtime.Serialization.SerializationInfo info )
	{
		foreach( ResearchTree tree in m_trees )
		{
			tree.gameObject.SetActiveRecursively( true );	
			GameObjectUtils.SendMessageToChildren( tree.transform, "OnSaveProfile", info, true );
		}
	}
	public void OnLoadProfile( System.Runtime.Serialization.SerializationInfo info )
	{
		foreach( ResearchTree tree in m_trees )
		{
			tree.gameObject.SetActiveRecursively( true );
			GameObjectUtils.SendMessageToChildren( tree.transform, "OnLoadProfile", info, true );			
		}
	}
	static ResearchTreeContainer g_instance = null;
}
