/*
 * Presents the soldier stat chosen by m_statType, with its level, an upgrade button priced in XP
 * and a training progress bar. OnSetSoldier looks up the stat and broadcasts it to the children as
 * OnSetStat. From then on, Update refreshes the view every frame.
 */
using UnityEngine;

class SoldierStatUpgradeWidget : MonoBehaviour
{
	public eSoldierStat m_statType;
	
	GameObject m_upgradeButton;
	UILabel m_xpPointsLabel;
	UILabel m_levelLabel;
	SoldierLevelBarWidget m_levelBar;
	SoldierStat m_stat;
	SoldierData m_soldier;
	
	void Awake()
	{
		m_upgradeButton = transform.FindChild("UpgradeButton").gameObject;
		m_xpPointsLabel = m_upgradeButton.GetComponentInChildren<UILabel>();
		m_levelBar = gameObject.GetComponentInChildren<SoldierLevelBarWidget>();
		m_levelLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "LevelLabel");
	}
	
	void OnSetSoldier( SoldierData soldier )
	{
		m_soldier = soldier;
		m_stat = m_soldier.GetStat(m_statType);
		GameObjectUtils.SendMessageToChildren( transform, "OnSetStat", m_stat, true );
		
		UpdateView();
	}
	
	void Update()
	{
		if(m_stat != null)
		UpdateView();
	}
	
	void UpdateView()
	{
		// Levels are shown one-based, so a stat at level 0 reads "Lv.1".
		if(BuildSettings.UseLocalisedStrings())
			m_levelLabel.text = string.Format(Localization.instance.Get("TEXT_Level_Abbreviation"), m_stat.GetLevel() + 1);
		else
			m_levelLabel.text = "Lv." + (m_stat.GetLevel() + 1);
		
		// The upgrade button appears only when no stat is training and this one is upgradable.
		// Otherwise the level bar shows only on the stat that is currently training.
		if(!m_soldier.HasStatSelectedForTraining() && m_stat.IsUpgradable())
		{	
			m_levelBar.gameObject.SetActiveRecursively(false);
			m_upgradeButton.SetActiveRecursively(true);
			m_xpPointsLabel.text = NGUIUtils.GetNiceNumber(m_stat.GetUpgradeCost());
		}
		else
		{
			m_upgradeButton.SetActiveRecursively(false);
			m_levelBar.gameObject.SetActiveRecursively(m_soldier.GetUpgradingStat()==m_stat.m_type);
		}
	}
	
	void OnUpgradeClicked()
	{
		// An upgrade the player cannot afford opens the XP boost purchase prompt instead of
		// starting training.
		if(m_stat.CanAfford())
		{
			m_soldier.StartTraining(m_stat.m_type, m_stat.GetUpgradeCost());
			GameObjectUtils.SendMessageToChildren( transform, "UpdateView", m_stat, true );
		}
		else
		GameCurrencyController.Instance().ShowConfirmXPBoostPurchase();
	}
}
