using UnityEngine;

// In-mission panel where the player spends level-ups on the character's stats (armour, speed, melee, gun skill).
// Opened from the HUD's flashing upgrade icon; the game is paused while it shows.
class CharacterUpgradePanel : MonoBehaviour
{
	private HudButton m_armourButton;
	private HudButton m_speedButton;
	private HudButton m_meleeButton;
	private HudButton m_gunSkillButton;
	private HudButton m_continueButton;
	private bool m_touching;

	private static CharacterUpgradePanel g_instance = null;
	public static CharacterUpgradePanel Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
		GameObjectUtils.EnableRecursive( transform, false );
	}

	public void Enter()
	{
		MessageManager2d.Instance().Clear();

		GameObjectUtils.EnableRecursive( transform, true );

		Camera cam = Hud.Instance().GetHUDCamera();
		m_armourButton = SetupButton( "Armour", cam );
		m_speedButton = SetupButton( "Speed", cam );
		m_meleeButton = SetupButton( "Melee", cam );
		m_gunSkillButton = SetupButton( "GunSkill", cam );
		m_continueButton = SetupButton( "ContinueButton", cam );
		m_touching = false;

		Time.timeScale = 0.0f;
	}

	public void Exit()
	{
		GameObjectUtils.EnableRecursive( transform, false );
		Time.timeScale = 1.0f;
	}

	public bool IsShowing()
	{
		return gameObject.active;
	}

	HudButton SetupButton( string name, Camera cam )
	{
		HudButton button = HudUtils.FindButton( transform, name );
		button.Setup( cam );
		return button;
	}

	// The number of level-ups not yet spent on a stat
	int GetNumAvailableUpgrades()
	{
		CharacterData charData = GameData.GetCharacterData();
		int totalStat = charData.m_armorStat + charData.m_speedStat + charData.m_meleeStat + charData.m_gunSkillStat;
		return GameData.GetPlayerData().GetLevel() - totalStat;
	}

	public void UpdateTouch( Vector2 screenPosition )
	{
		// the HUD passes on moves and releases only: the first one begins the touch
		if ( !m_touching )
		{
			m_touching = true;
			m_armourButton.BeginTouch( screenPosition );
			m_speedButton.BeginTouch( screenPosition );
			m_meleeButton.BeginTouch( screenPosition );
			m_gunSkillButton.BeginTouch( screenPosition );
			m_continueButton.BeginTouch( screenPosition );
			return;
		}

		m_armourButton.UpdateTouch( screenPosition );
		m_speedButton.UpdateTouch( screenPosition );
		m_meleeButton.UpdateTouch( screenPosition );
		m_gunSkillButton.UpdateTouch( screenPosition );
		m_continueButton.UpdateTouch( screenPosition );
	}

	public void EndTouch( Vector2 screenPosition )
	{
		if ( !m_touching )
		{
			UpdateTouch( screenPosition );
		}
		m_touching = false;

		bool armour = m_armourButton.EndTouch( screenPosition );
		bool speed = m_speedButton.EndTouch( screenPosition );
		bool melee = m_meleeButton.EndTouch( screenPosition );
		bool gunSkill = m_gunSkillButton.EndTouch( screenPosition );
		bool close = m_continueButton.EndTouch( screenPosition );

		CharacterData charData = GameData.GetCharacterData();
		bool canUpgrade = GetNumAvailableUpgrades() > 0;

		if ( armour && canUpgrade && charData.GetRemainingArmourUpgrades() > 0 )
		{
			charData.UpgradeArmourStat();
			OnUpgraded();
		}
		else if ( speed && canUpgrade && charData.GetRemainingSpeedUpgrades() > 0 )
		{
			charData.UpgradeSpeedStat();
			OnUpgraded();
		}
		else if ( melee && canUpgrade && charData.GetRemainingMeleeUpgrades() > 0 )
		{
			charData.UpgradeMeleeStat();
			OnUpgraded();
		}
		else if ( gunSkill && canUpgrade && charData.GetRemainingGunSkillUpgrades() > 0 )
		{
			charData.UpgradeGunSkillStat();
			OnUpgraded();
		}
		else if ( close )
		{
			AudioManager.Instance().OnConfirmButton();
			Exit();
		}
	}

	void OnUpgraded()
	{
		AudioManager.Instance().OnConfirmButton();

		// the new stats (and the model of a new character level) take effect on the player at once
		GameData.Instance().LevelUpPlayer();

		if ( GetNumAvailableUpgrades() <= 0 )
		{
			Exit();
		}
	}
}
