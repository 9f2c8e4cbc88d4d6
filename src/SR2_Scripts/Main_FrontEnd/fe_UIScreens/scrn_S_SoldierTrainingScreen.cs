/*
 * Training widget that shows a soldier's name, available XP and level. Init stores the soldier,
 * shows its level, and stops and rewinds the level-up and scanner animations before sending
 * OnSetSoldier to children. Update then polls the soldier each frame and rewrites labels only on
 * change; a level change plays both animations and turns on the sparks.
 */
using UnityEngine;

class SoldierTrainingScreen : MonoBehaviour
{
	/// <summary>
	/// -1 makes the first Update write the XP label unless available XP is itself -1.
	/// </summary>
	int m_showingXP = -1;
	int m_showingLevel = -1;
	
	UILabel m_availableXPLabel;
	UILabel m_soldierLevelLabel;
	UILabel m_soldierNameLabel;
	
	Animation m_levelUpAnimation;
	Animation m_scannerAnimation;
	GameObject m_levelUpParticles;
	
	SoldierData m_soldier;
	
	void Awake()
	{
		m_availableXPLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "XPAvailableLabel");
		m_soldierLevelLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SoldierLevelLabel");
		m_soldierNameLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");

		GameObject levelUpWidget = GameObjectUtils.FindChildGameObject(transform, "Level");
		m_levelUpAnimation = levelUpWidget.animation;
		m_levelUpParticles = GameObjectUtils.FindChildGameObject(levelUpWidget.transform, "Sparks");

		GameObject soldierScanner = GameObjectUtils.FindChildGameObject(transform, "SoldierUpgradeScanner");
		m_scannerAnimation = soldierScanner.animation;
		
	}
	
	public void Init(SoldierData soldier)
	{
		m_soldier = soldier;
		
		m_showingLevel = m_soldier.GetLevel();
		// Levels are counted from zero but shown from one, e.g. level 0 shows as 1.
		m_soldierLevelLabel.text = "" + (m_showingLevel + 1);
		
		m_levelUpParticles.SetActiveRecursively(false);
		
		m_levelUpAnimation.Stop();
		m_levelUpAnimation.Rewind();
		
		m_scannerAnimation.Stop();
		m_scannerAnimation.Rewind();
		
		GameObjectUtils.SendMessageToChildren(transform, "OnSetSoldier", m_soldier, true);
	}
	
	void Update()
	{
		if (m_soldier != null)
		{
			m_soldierNameLabel.text = m_soldier.GetName();

			if (m_showingXP != m_soldier.GetAvailableXP() )
			{
				m_showingXP = m_soldier.GetAvailableXP();
				m_availableXPLabel.text = NGUIUtils.GetNiceNumber( m_showingXP );
			}
			
			// Init already set m_showingLevel to the current level, so the animations play only
			// when the level changes after Init.
			if (m_showingLevel != m_soldier.GetLevel() )
			{
				m_showingLevel = m_soldier.GetLevel();
				m_soldierLevelLabel.text = "" + (m_showingLevel + 1);
				
				m_levelUpAnimation.Play();
				m_scannerAnimation.Play();
				
				m_levelUpParticles.SetActiveRecursively(true);
			}
		}
	}
}
