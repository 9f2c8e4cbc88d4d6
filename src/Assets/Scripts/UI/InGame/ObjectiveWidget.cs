/*
 * HUD widget, reached through a static instance, that shows the current objective text and lights
 * the icon for the current mode. The icons are found by child name in Awake and stored at the
 * index of their eMode value.
 */
using UnityEngine;

class ObjectiveWidget : MonoBehaviour
{	
	UILabel					m_primaryObjectiveLabel;
	eMode					m_modeIcon;
	GameObject[]			m_modeIcons = new GameObject[6];
	
	static ObjectiveWidget g_instance = null;
	public static ObjectiveWidget Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
		m_primaryObjectiveLabel = GameObjectUtils.GetChildComponent<UILabel>( transform ,"PrimaryLabel" );
		m_primaryObjectiveLabel.text = string.Empty;
		
		// SetIcon walks all six slots, so each slot index here must be the matching eMode value
		// and every slot must be filled.
		m_modeIcons[(int)eMode.RESCUE] 		 = GameObjectUtils.FindChildGameObject( transform ,"RescueIcon" );
		m_modeIcons[(int)eMode.ESCORT] 		 = GameObjectUtils.FindChildGameObject( transform ,"EscortIcon" );
		m_modeIcons[(int)eMode.REPAIR] 		 = GameObjectUtils.FindChildGameObject( transform ,"RepairIcon" );
		m_modeIcons[(int)eMode.EXTERMINATE] 		 = GameObjectUtils.FindChildGameObject( transform ,"ZomPodIcon" );
		m_modeIcons[(int)eMode.REINFORCEMENT]	 = GameObjectUtils.FindChildGameObject( transform ,"ReInforcementIcon" );
		m_modeIcons[(int)eMode.TUTORIAL]	 = GameObjectUtils.FindChildGameObject( transform ,"TutorialIcon" );
	}
	
	void OnEnable()
	{
		// Reapplies the stored mode on every enable. Before any SetIcon call, that is the default
		// eMode value.
		SetIcon( m_modeIcon );
	}
	
	public void SetIcon( eMode mode )
	{
		m_modeIcon = mode;
		for( int i = 0; i < m_modeIcons.Length; i++ )
		{
			// Only the slot whose index equals the mode stays active. For example, ESCORT shows
			// EscortIcon and hides the other five.
			m_modeIcons[i].SetActiveRecursively( i == (int)mode );
		}
	}
	
	public void SetPrimaryText( string text )
	{
		m_primaryObjectiveLabel.text = text;
	}
}
