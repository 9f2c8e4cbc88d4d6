/*
 * Revival prompt for a downed soldier. Init stores the soldier's health, index and level and fills
 * the labels with the gold cost. The two button handlers then either pay to revive or give up;
 * each reports to LocalSoldierController and closes the panel.
 */
using UnityEngine;

class RevivePanel : MonoBehaviour
{
	UILabel	m_goldLabel;
	UILabel m_levelLabel;
	UILabel	m_nameLabel;
	
	Health	m_soldierHealth;
	int		m_soldierIndex = -1;
	int		m_goldCost;
	int		m_soldierLevel;
	
	void Awake()
	{
		m_goldLabel  = GameObjectUtils.GetChildComponent<UILabel>( transform, "ReviveButton" );
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "LevelLabel" );
		m_nameLabel  = GameObjectUtils.GetChildComponent<UILabel>( transform, "SoldierNameLabel" );
	}
	
	public void Init( int soldierIndex, LocalPlayer player, Health health )
	{
		SoldierData soldier_data = player.GetSoldierData();
		m_soldierHealth = health;
		m_soldierIndex = soldierIndex;
		m_soldierLevel = soldier_data.GetLevel();
		
		// Premium soldiers cost 1 gold; others cost whatever CalbemexParams gives for their level.
		if( soldier_data.IsPremium() )
		{
			m_goldCost = 1;
		}
		else
		{
			m_goldCost = CalbemexParams.Instance().GetKilledSoldierCost( soldier_data.GetLevel() );
		}

		m_goldLabel.text = "" + m_goldCost; 
		m_levelLabel.text = "" + soldier_data.GetLevel(); 
		m_nameLabel.text = soldier_data.GetName();
	}
	
	void OnReviveClicked()
	{
		// Revive, notify and close happen only if the spend succeeds; otherwise the panel stays
		// open.
		if( InGameGoldIAPDialog.Instance().SpendZomberries( m_goldCost, "InGame Revive Lv" + m_soldierLevel ) )
		{
			m_soldierHealth.Revive();
			LocalSoldierController.Instance().SoldierRevived( m_soldierIndex );
			HUDPanelController.Instance().CloseRevivalPanel();
		}
	}
	
	public void OnAbandonClicked()
	{
		LocalSoldierController.Instance().SoldierNotRevived( m_soldierIndex );
		HUDPanelController.Instance().CloseRevivalPanel();
	}
}
