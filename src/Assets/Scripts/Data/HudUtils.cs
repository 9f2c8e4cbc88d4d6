using UnityEngine;

// Finds the in-game HUD's touch buttons and text labels by name under a HUD node.
public class HudUtils
{
	public static HudButton FindButton( Transform parent, string name )
	{
		Transform child = FindChild( parent, name );
		if ( child == null )
		{
			Debug.LogError( "HudUtils: no button " + name + " under " + parent.name );
			return null;
		}
		return child.GetComponent<HudButton>();
	}

	public static SpriteText GetLabel( Transform parent, string name )
	{
		Transform child = FindChild( parent, name );
		if ( child == null )
		{
			Debug.LogError( "HudUtils: no label " + name + " under " + parent.name );
			return null;
		}
		return child.GetComponent<SpriteText>();
	}

	// A direct child first, else anywhere below
	static Transform FindChild( Transform parent, string name )
	{
		Transform child = parent.FindChild( name );
		if ( child == null )
		{
			child = GameObjectUtils.FindChildTransform( parent, name );
		}
		return child;
	}
}
