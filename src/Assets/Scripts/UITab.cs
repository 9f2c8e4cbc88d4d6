/*
 * Switches between a selected and an unselected sprite. On press, the tab asks the nearest parent
 * UITabGroup to select it, and the group deselects the other tabs.
 */
using UnityEngine;

public class UITab : MonoBehaviour
{
	public UISlicedSprite 	m_selectedSprite;
	public UISlicedSprite	m_unselectedSprite;
	UITabGroup				m_group;

	void Awake()
	{
		m_group = GameObjectUtils.FindComponentInParents( transform, typeof(UITabGroup) ) as UITabGroup;
	}

	void OnPress (bool isPressed)
	{
		if( enabled && isPressed && m_group )
			m_group.SelectTab( this );		
	}

	public void SetSelected(bool state)
	{
		if( m_selectedSprite != null )
			m_selectedSprite.enabled = state;
		if( m_unselectedSprite != null )
			m_unselectedSprite.enabled = !state;
	}
}
