/*
 * Drives the in-game HUD. Start finds the child buttons, labels and icons by name, then waits
 * until a LocalPlayer exists and caches its gun, grenade, score and health components along with
 * whichever mode objects are in the scene. Each frame, Update refreshes the timer, ammo, health,
 * XP bar, the extraction and upgrade icons, and the mission goal counters. Most labels keep their
 * last shown value, so the text mesh is rebuilt only when that value changes. While the HUD is
 * enabled, four touch callbacks are registered with PlayerControls: bid decides whether the HUD
 * claims a touch, begin records the button under the finger, update drags grenade aim, and end
 * performs the action. An open pause menu, map or upgrade panel takes touches ahead of the HUD
 * buttons.
 */
using System.Collections;
using UnityEngine;


internal class Hud : MonoBehaviour
{
	public Material m_weaponOnMaterial;
	public Material m_weaponOffMaterial;
	/// <summary>
	/// Which HUD button a touch began on. BeginScreenTouchCallback sets it and the end of
	/// EndScreenTouchCallback resets it to NONE.
	/// </summary>
	private enum eSelectedItem
	{
		NONE,
		PRIMARY_WEAPON,
		SECONDARY_WEAPON,
		GRENADE,
		EXTRACTION,
		PAUSE,
		MAP,
		CHARACTER_UPGRADE,
		SPECIAL_WEAPON_PANE
	}

	/// <summary>
	/// Receives every touch update and end that no overlay consumed, and can claim a touch through
	/// its own bid.
	/// </summary>
	private HudSpecialWeaponBar m_specialWeapons;
	private Camera m_hudCam;
	private HudButton m_primaryWeaponButton;
	private HudButton m_secondaryWeaponButton;
	private HudButton m_grenadeButton;
	private HudButton m_extractionButton;
	private HudButton m_characterUpgradeButton;
	private HudButton m_pauseButton;
	private HudButton m_mapButton;
	private HudButton m_hudInput1Button;
	private HudButton m_hudInput2Button;
	private HudButton m_specialWeaponPaneButton;

	private SpriteText m_timerText;
	private SpriteText m_primaryAmmoText;
	private SpriteText m_secondaryAmmoText;
	private SpriteText m_levelText;
	private SpriteText m_missionGoalLabel2Text;
	private SpriteText m_missionGoalValue1Text;
	private SpriteText m_missionGoalValue2Text;

	/// <summary>
	/// Shown only while a touch that began on the grenade button is held; it follows the finger in
	/// HUD camera space.
	/// </summary>
	private Transform m_grenadeDragIcon;
	private Transform m_grenadeIcon;
	private Transform m_extractionIcon;
	private Transform m_characterUpgradeIcon;
	/// <summary>
	/// Seconds the upgrade icon has been visible. When it passes 8 a hint is shown and it is set to
	/// -5, so the next hint comes 13 seconds later (from -5 back past 8). A negative value also
	/// means that hint may still be on screen.
	/// </summary>
	private float m_timeShowingAvailableUpgrade;

	/// <summary>
	/// Cached values start at -1 so that the first Update differs from any real count and fills the
	/// label.
	/// </summary>
	private int m_lastPrimaryAmmo = -1;
	private int m_lastPrimarySpareAmmo = -1;
	private int m_lastSecondaryAmmo = -1;
	private int m_lastSecondarySpareAmmo = -1;
	private int m_lastXP = -1;
	private int m_lastPrimaryGoalValue = -1;
	private int m_lastIntelFound = -1;

	private FrontEndSlider m_healthBar;
	private FrontEndSlider m_levelBar;
	/// <summary>
	/// Captured from the bar in Start so that the normal look can be restored after health recovers
	/// from the low state.
	/// </summary>
	private Material m_highHealthMaterial;
	public Material m_lowHealthMaterial;

	private LocalPlayer m_player;
	private PlayerGunManager m_playerGunManager;
	private LocalGrenadeLauncher m_grenadeLauncher;
	private PlayerScore m_playerScore;
	private Health m_playerHealth;
	private GameModeTimer m_timer;
	private GameModeExtractionLogic m_extractionLogic;
	private EscortMode m_escortLogic;
	private SearchAndRepairMode	m_searchRepairLogic;
	private ExterminateMode m_exterminateLogic;
	private ReinforcementMode m_reinforcementLogic;
	private LevelSpec m_levelSpec;
	private AccuracyBar m_accuracyBar;
	private float m_gameStartTime;
	private HudSpecialWeaponPane m_specialWeaponPane;

	/// <summary>
	/// Index into the player's level thresholds. It only moves upward and is advanced in
	/// UpdateLevelBar.
	/// </summary>
	private int m_lastLevel;
	/// <summary>
	/// Starts at 0, so the health bar is first set on the frame when health differs from 0.
	/// </summary>
	private float m_lastHealth;
	/// <summary>
	/// Mirrors the gun manager's armed state. Update compares the two to detect a weapon switch.
	/// </summary>
	private bool m_isPrimaryArmed = true;
	/// <summary>
	/// Blink phase for low-ammo text, shared by primary and secondary. When both are low it
	/// advances twice in one frame.
	/// </summary>
	private float m_reloadAnimTimer;

	private eSelectedItem m_selectedItem;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Instance returns null outside that span.
	/// </summary>
	private static Hud g_instance = null;

	private void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Runs as a coroutine so it can wait for the player. Each child looked up by name below must
	/// exist, because the results are used without null checks.
	/// </summary>
	private IEnumerator Start()
	{
		m_hudCam = gameObject.GetComponentInChildren<Camera>();
		m_specialWeapons = transform.GetComponent<HudSpecialWeaponBar>();

		Transform hudButtons = gameObject.transform.FindChild("HudButtons");
		m_grenadeButton = HudUtils.FindButton(hudButtons, "Grenade");
		m_primaryWeaponButton = HudUtils.FindButton(hudButtons, "PrimaryWeapon");
		m_secondaryWeaponButton = HudUtils.FindButton(hudButtons, "SecondaryWeapon");
		m_extractionButton = HudUtils.FindButton(hudButtons, "Extraction");
		m_characterUpgradeButton = HudUtils.FindButton(hudButtons, "CharacterUpgrade");
		m_pauseButton = HudUtils.FindButton(hudButtons, "Pause");
		m_mapButton = HudUtils.FindButton(hudButtons, "Map");
		m_hudInput1Button = HudUtils.FindButton(hudButtons,"HudInput1");
		m_hudInput2Button = HudUtils.FindButton(hudButtons,"HudInput2");
		m_specialWeaponPaneButton = HudUtils.FindButton(hudButtons, "SpecialWeaponPane");

		Transform hudLabels = gameObject.transform.FindChild("HudText");
		m_timerText = HudUtils.GetLabel(hudLabels, "MissionTimer");
		m_primaryAmmoText = HudUtils.GetLabel(hudLabels, "PrimaryAmmo");
		m_secondaryAmmoText = HudUtils.GetLabel(hudLabels, "SecondaryAmmo");
		m_levelText = HudUtils.GetLabel(hudLabels, "LevelValue");
		m_missionGoalLabel2Text = HudUtils.GetLabel(hudLabels, "MissionGoalLabel2");
		m_missionGoalValue1Text = HudUtils.GetLabel(hudLabels, "MissionGoalValue1");
		m_missionGoalValue2Text = HudUtils.GetLabel(hudLabels, "MissionGoalValue2");

		// Goal values start blank until Update writes the first counts.
		m_missionGoalValue1Text.Text = string.Empty;
		m_missionGoalValue2Text.Text = string.Empty;
		m_missionGoalValue1Text.UpdateMesh();
		m_missionGoalValue2Text.UpdateMesh();

		Transform hudIcons = gameObject.transform.FindChild("HudIcons");
		m_grenadeIcon = hudIcons.transform.FindChild("Grenade");
		m_extractionIcon = hudIcons.transform.FindChild("Extraction");
		// Extraction and upgrade icons start hidden. Update enables them when their conditions
		// hold.
		GameObjectUtils.EnableRecursive(m_extractionIcon, false);
		m_characterUpgradeIcon = hudIcons.transform.FindChild("CharacterUpgrade");
		GameObjectUtils.EnableRecursive(m_characterUpgradeIcon, false);
		Transform bar = hudIcons.FindChild("HealthBar");
		m_healthBar = bar.GetComponent<FrontEndSlider>();
		m_highHealthMaterial = m_healthBar.m_sliderMesh.renderer.material;
		bar = hudIcons.FindChild("LevelBar");
		m_levelBar = bar.GetComponent<FrontEndSlider>();
		m_accuracyBar = transform.GetComponentInChildren<AccuracyBar>();

		Transform hudDragIcons = gameObject.transform.FindChild("HudDragIcons");
		m_grenadeDragIcon = hudDragIcons.transform.FindChild("Grenade");
		GameObjectUtils.EnableRecursive(m_grenadeDragIcon, false);

		// Yields one frame at a time until a LocalPlayer appears. Until then m_playerGunManager
		// stays null and Update skips the whole frame.
		m_player = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		
		while (m_player == null)
		{
			yield return 0;
			m_player = FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		}
		
		m_playerGunManager = m_player.gameObject.GetComponent<PlayerGunManager>();
		m_grenadeLauncher = m_player.GetComponentInChildren<LocalGrenadeLauncher>();
		m_playerScore = m_player.gameObject.GetComponent<PlayerScore>();
		m_playerHealth = m_player.gameObject.GetComponent<Health>();
		// Mode objects absent from the scene stay null. Update null-checks the timer, extraction,
		// repair, escort and exterminate objects. The reinforcement logic is used without a check,
		// but only when the level spec says REINFORCEMENT.
		m_timer = FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;
		m_extractionLogic = FindObjectOfType(typeof(GameModeExtractionLogic)) as GameModeExtractionLogic;
		m_escortLogic = FindObjectOfType(typeof(EscortMode)) as EscortMode;
		m_searchRepairLogic = FindObjectOfType(typeof(SearchAndRepairMode)) as SearchAndRepairMode;
		m_exterminateLogic = FindObjectOfType(typeof(ExterminateMode)) as ExterminateMode;
		m_reinforcementLogic = FindObjectOfType(typeof(ReinforcementMode)) as ReinforcementMode;
		m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;

		// The timer label is hidden, but Update still writes its text each frame.
		m_timerText.enabled = false;

		SpriteText primaryGoalLabel = HudUtils.GetLabel(hudLabels, "MissionGoalLabel1");

		// The primary goal caption depends on the level's mode; any other mode gets an empty
		// caption.
		if (m_levelSpec.m_ModeType == eMode.ESCORT)
		{
			primaryGoalLabel.Text = "SOLDIERS SAVED";
		}
		else if (m_levelSpec.m_ModeType == eMode.REPAIR)
		{
			primaryGoalLabel.Text = "REPAIRED";
		}
		else if (m_levelSpec.m_ModeType == eMode.EXTERMINATE)
		{
			primaryGoalLabel.Text = "ENEMIES TO KILL";
		}
		else if (m_levelSpec.m_ModeType == eMode.RESCUE)
		{
			primaryGoalLabel.Text = "SCIENTISTS FOUND";
		}
		else if (m_levelSpec.m_ModeType == eMode.REINFORCEMENT)
		{
			primaryGoalLabel.Text = "SOLDIERS ALIVE";
		}
		else
		{
			primaryGoalLabel.Text = string.Empty;
		}

		primaryGoalLabel.UpdateMesh();

		m_specialWeaponPane = GetComponentInChildren<HudSpecialWeaponPane>();

		UpdateHudIcons();
		UpdateWeaponIcons();

		// Reference point for the 20-second delay before the extraction icon can appear.
		m_gameStartTime = Time.time;
	}

	/// <summary>
	/// Registers the four touch callbacks while the HUD is enabled.
	/// </summary>
	private void OnEnable()
    {
        PlayerControls.Instance().AddActor(new BidForScreenTouchCallback(BidForScreenTouchCallback),
                                           new BeginScreenTouchCallback(BeginScreenTouchCallback),
                                           new UpdateScreenTouchCallback(UpdateScreenTouchCallback),
                                           new EndScreenTouchCallback(EndScreenTouchCallback));
    }

    private void OnDisable()
    {
        // Fresh delegates still match the registered ones, because C# delegate equality compares
        // the target and the method.
        PlayerControls.Instance().RemoveActor(new BidForScreenTouchCallback(BidForScreenTouchCallback),
                                              new BeginScreenTouchCallback(BeginScreenTouchCallback),
                                              new UpdateScreenTouchCallback(UpdateScreenTouchCallback),
                                              new EndScreenTouchCallback(EndScreenTouchCallback));
    }

	void Update()
	{
		// Set only after Start has found the player, so this skips frames before setup finishes.
		if (m_playerGunManager == null)
		{
			return;
		}

		// A GameModeTimer shows a countdown. Without one, reinforcement mode shows the wave
		// counter instead, such as "Wave 2/5", once the wave number is above 0.
		if (m_timer != null)
		{
			float remainingTime  = m_timer.GetTimeToExtraction();
			m_timerText.Text = m_timer.NiceTime(remainingTime);
			m_timerText.UpdateMesh();
		}
		else if (m_levelSpec.m_ModeType == eMode.REINFORCEMENT)
		{
			int waveNum = m_reinforcementLogic.GetWaveNum();
			if (waveNum > 0)
			{
				m_timerText.Text = "Wave " + m_reinforcementLogic.GetWaveNum() + "/" + m_reinforcementLogic.GetTotalNumOfWaves();
				m_timerText.UpdateMesh();
			}

		}

		// "Reload" appears only while the armed primary reloads. The string compare avoids
		// rebuilding the mesh every frame. Otherwise the text is clip/spare, e.g. "12/60".
		if (m_playerGunManager.IsPrimaryReloading() &&
		    m_playerGunManager.IsPrimaryArmed())
		{
			if (m_primaryAmmoText.Text != "Reload")
			{
				m_primaryAmmoText.Text = "Reload";
				m_primaryAmmoText.UpdateMesh();
			}
		}
		else
		{
			int primaryAmmo = m_playerGunManager.GetPrimaryAmmo();
			int primarySpareAmmo = m_playerGunManager.GetPrimarySpareAmmo();
			if (primaryAmmo != m_lastPrimaryAmmo ||
			    primarySpareAmmo != m_lastPrimarySpareAmmo)
			{
				m_primaryAmmoText.Text = primaryAmmo + "/" + primarySpareAmmo;
				m_primaryAmmoText.UpdateMesh();
				m_lastPrimaryAmmo = primaryAmmo;
				m_lastPrimarySpareAmmo = primarySpareAmmo;
			}
		}

		// The secondary counts as the armed weapon whenever the primary is not armed.
		if (m_playerGunManager.IsSecondaryReloading() &&
		    !m_playerGunManager.IsPrimaryArmed())
		{
			if (m_secondaryAmmoText.Text != "Reload")
			{
				m_secondaryAmmoText.Text = "Reload";
				m_secondaryAmmoText.UpdateMesh();
			}
		}
		else
		{
			int secondaryAmmo = m_playerGunManager.GetSecondaryAmmo();
			int secondarySpareAmmo = m_playerGunManager.GetSecondarySpareAmmo();
			if (secondaryAmmo != m_lastSecondaryAmmo ||
			    secondarySpareAmmo != m_lastSecondarySpareAmmo)
			{
				m_secondaryAmmoText.Text = secondaryAmmo + "/" + secondarySpareAmmo;
				m_secondaryAmmoText.UpdateMesh();
				m_lastSecondaryAmmo = secondaryAmmo;
				m_lastSecondarySpareAmmo = secondarySpareAmmo;
			}
		}

		UpdateLevelBar();

		if (m_extractionLogic != null)
		{
			// The extraction icon is offered when the player is in the area, extraction has not
			// been called, and more than 20 seconds have passed since Start finished.
			bool needExtraction = 
				m_extractionLogic.IsPlayerInArea() && 
				!m_extractionLogic.IsExtractionCalled() && 
				Time.time - m_gameStartTime > 20.0f;

			if (m_extractionIcon.gameObject.active != needExtraction)
			{
				GameObjectUtils.EnableRecursive(m_extractionIcon, needExtraction);
			}
		}
		
		// Upgrade availability is checked only while the extraction icon is hidden.
		if (!m_extractionIcon.gameObject.active)
		{
			CharacterData charData = GameData.GetCharacterData();
			int totalStat = charData.m_armorStat + charData.m_speedStat + charData.m_meleeStat + charData.m_gunSkillStat;
			
			// One upgrade point exists per level above the stat total; for example, stats summing
			// to 3 at level 4 mean one unspent point.
			bool upgradeAvailable = totalStat < GameData.GetPlayerData().GetLevel();
			// On a change, the icon is toggled and the timer reset. If the icon hides while the
			// timer is negative, the hint shown earlier is removed.
			if (m_characterUpgradeIcon.gameObject.active != upgradeAvailable)
			{
				if (!upgradeAvailable && m_timeShowingAvailableUpgrade < 0)
				{
					HintBar.Instance().KillMessage();
				}
				
				GameObjectUtils.EnableRecursive(m_characterUpgradeIcon, upgradeAvailable);
				m_timeShowingAvailableUpgrade = 0;
			}

			if (upgradeAvailable)
			{
				m_timeShowingAvailableUpgrade += Time.deltaTime;
			}
			
			// Shows the hint for 5 seconds. The -5 reset spaces repeats while the icon stays up.
			if (m_timeShowingAvailableUpgrade > 8.0f)
			{
				if(BuildSettings.UseLocalisedStrings())					
				{
					HintBar.Instance().ShowHelp(Localization.instance.Get("TEXT_Upgrade_Available"), 5.0f);
				}
				else
				{
					HintBar.Instance().ShowHelp("You have an upgrade available. Press the flashing icon to spend it", 5.0f);
				}
				m_timeShowingAvailableUpgrade = -5;
			}
		}
		else if (m_characterUpgradeIcon.gameObject.active)
		{
			// While the extraction icon shows, the upgrade icon is kept hidden.
			GameObjectUtils.EnableRecursive(m_characterUpgradeIcon, false);
		}

		// Health goes straight to the slider. Below 0.3 the bar swaps to the low material;
		// otherwise the captured material is restored and tinted white.
		float health = m_playerHealth.GetHealth();

		if (m_lastHealth != health) 
		{
			m_healthBar.SetValue(health);
			m_lastHealth = health;

			if (health < 0.3f)
			{
				m_healthBar.m_sliderMesh.renderer.material = m_lowHealthMaterial;
			}
			else
			{
				m_healthBar.m_sliderMesh.renderer.material = m_highHealthMaterial;
				m_healthBar.m_sliderMesh.renderer.material.SetColor("_Color", Color.white);
			}
		}

		// Flips the cached flag to match the gun manager and refreshes the weapon icons once per
		// switch.
		if (m_isPrimaryArmed != m_playerGunManager.IsPrimaryArmed())
		{
			m_isPrimaryArmed = !m_isPrimaryArmed;
			UpdateWeaponIcons();
		}

		// Each mode writes its primary goal as "done/target", e.g. "3/5" repaired.
		if (m_levelSpec.m_ModeType == eMode.REPAIR)
		{
			if (m_searchRepairLogic)
			{
				int numObjectsRepaired = m_searchRepairLogic.GetObjectsRepaired();
				if (numObjectsRepaired != m_lastPrimaryGoalValue)
				{
					m_missionGoalValue1Text.Text = numObjectsRepaired.ToString() + "/" + m_levelSpec.m_numObjectsToRepair;
					m_missionGoalValue1Text.UpdateMesh();
					m_lastPrimaryGoalValue = numObjectsRepaired;
				}
			}
		}
		else if (m_levelSpec.m_ModeType == eMode.ESCORT)
		{
			if (m_escortLogic)
			{
				int numCiviliansSaved = m_escortLogic.GetNumCiviliansSaved();
				if (numCiviliansSaved != m_lastPrimaryGoalValue)
				{
					m_missionGoalValue1Text.Text = numCiviliansSaved.ToString() + "/" + m_escortLogic.GetMaxCivilians();
					m_missionGoalValue1Text.UpdateMesh();
					m_lastPrimaryGoalValue = numCiviliansSaved;
				}
			}
		}
		else if (m_levelSpec.m_ModeType == eMode.EXTERMINATE)
		{
			if (m_exterminateLogic)
			{
			}
		}
		else if (m_levelSpec.m_ModeType == eMode.RESCUE)
		{
			// Rescue shows "saved/alive". Both counts are packed into one cache value (saved +
			// alive × 1000), so 2 saved with 7 alive gives 7002, and a change in either count
			// triggers a redraw while saved stays below 1000.
			if (CivilianController.Instance() != null)
			{
				int numSavedCivs = CivilianController.Instance().GetNumFollowingCivilians();
				int numAlive = CivilianController.Instance().GetNumCiviliansAlive();
				int numTotal = numSavedCivs + (numAlive * 1000); // really hacky... but, want to display info for both numAlive and numSaveds and if I don't drive off of one value, hard to
				// tell when to only update one of these numbers as they are independent 
				if (numTotal != m_lastPrimaryGoalValue)
				{
					m_missionGoalValue1Text.Text = numSavedCivs.ToString() + "/" + CivilianController.Instance().GetNumCiviliansAlive();
					m_missionGoalValue1Text.UpdateMesh();
					m_lastPrimaryGoalValue = numTotal;
				}
			}
		}
		else if (m_levelSpec.m_ModeType == eMode.REINFORCEMENT)
		{
			// # soldiers alive:

			int totalSoldiers = m_reinforcementLogic.GetTotalNumSoldiers();
			// Reinforcement shows soldiers alive out of the total, redrawn only when the alive
			// count changes.
			int soldiersAlive = m_reinforcementLogic.GetNumSoldiersAlive();
			if (soldiersAlive != m_lastPrimaryGoalValue)
			{
				m_missionGoalValue1Text.Text = soldiersAlive.ToString() + "/" + totalSoldiers.ToString();;
				m_missionGoalValue1Text.UpdateMesh();
				m_lastPrimaryGoalValue = soldiersAlive;
			}
		}

		// Intel shows found/spawned. If no intel spawned, the second goal's label and value are
		// hidden instead.
		int intelFound = m_playerScore.GetIntel();
		
		if (intelFound != m_lastIntelFound)
		{
			if (WorldGrid.Instance().m_numIntelSpawned > 0)
			{
				m_missionGoalValue2Text.Text = intelFound + "/" + WorldGrid.Instance().m_numIntelSpawned;
				m_missionGoalValue2Text.UpdateMesh();
			}
			else
			{
				m_missionGoalLabel2Text.renderer.enabled = false;
				m_missionGoalValue2Text.renderer.enabled = false;
					
			}
			m_lastIntelFound = intelFound;
		}
		
		// Runs every frame because the low-ammo blink depends on elapsed time, not only on
		// changes.
		UpdateAmmoTextColor();
	}

	/// <summary>
	/// Advances m_lastLevel while xp reaches the next threshold, then sets the bar to the fraction
	/// of the way through the current level. With thresholds {0,100,250} and xp 180, the level
	/// moves 0→1, and the bar is (180−100)/(250−100) ≈ 0.53. At the last level, or when a level has
	/// zero width, the bar is 0. Level 0 always counts from 0.
	/// </summary>
	private void UpdateLevelBar()
	{
		int xp = m_playerScore.GetXP();
		
		if (xp != m_lastXP)
		{
			float percentageToNextLevel = 0;
			
			while (m_lastLevel < GameData.GetPlayerData().m_levelThresholds.Length - 1 &&
			       xp >= GameData.GetPlayerData().m_levelThresholds[m_lastLevel + 1])
			{
				m_lastLevel++;
			}
			
			if (m_lastLevel < GameData.GetPlayerData().m_levelThresholds.Length - 1)
			{
				int levelStart = m_lastLevel > 0 ? GameData.GetPlayerData().m_levelThresholds[m_lastLevel] : 0;
				int levelEnd = GameData.GetPlayerData().m_levelThresholds[m_lastLevel + 1];
				
				if ((levelEnd - levelStart) > 0)
				{
					percentageToNextLevel = (float)(xp - levelStart) / (float)(levelEnd - levelStart);
				}
			}
			
			m_levelBar.SetValue(percentageToNextLevel);
			m_lastXP = xp;
		}
	}

	/// <summary>
	/// Returning 1 claims the touch and -1 declines it. While the pause menu, map or upgrade panel
	/// is open, every touch is claimed so it reaches them.
	/// </summary>
	private float BidForScreenTouchCallback(Vector2 screenPosition)
	{
		if (PauseMenu.Instance().IsPaused() || InGameMapHud.Instance().IsShowing() || CharacterUpgradePanel.Instance().IsShowing())
		{
			return 1.0f;
		}

		if (GetItemAt(screenPosition) != eSelectedItem.NONE || m_specialWeapons.BidForScreenTouch(screenPosition) > 0.0f)
		{
			return 1.0f;
		}

		return -1.0f;
	}

	/// <summary>
	/// Overlays receive the touch first. An open upgrade panel swallows the begin without a call.
	/// Otherwise the button under the finger is recorded for update and end.
	/// </summary>
	private void BeginScreenTouchCallback(Vector2 screenPosition)
	{
		if (PauseMenu.Instance().IsPaused())
		{
			PauseMenu.Instance().BeginTouch(screenPosition);
			return;
		}

		if (InGameMapHud.Instance().IsShowing())
		{
			InGameMapHud.Instance().BeginTouch(screenPosition);
			return;
		}

		if (CharacterUpgradePanel.Instance().IsShowing())
		{
			return;
		}

		m_selectedItem = GetItemAt(screenPosition);

		if (m_selectedItem == eSelectedItem.GRENADE)
		{
			GameObjectUtils.EnableRecursive(m_grenadeDragIcon, true);
		}
	}

	/// <summary>
	/// Buttons are tested in a fixed order, so the first hit wins where buttons overlap. Extraction
	/// and upgrade respond only while their icons are visible.
	/// </summary>
	private eSelectedItem GetItemAt(Vector2 screenPosition)
	{
		if (m_grenadeButton.IsInside(screenPosition))
		{
			return eSelectedItem.GRENADE;
		}
		else if (m_primaryWeaponButton.IsInside(screenPosition))
		{
			return eSelectedItem.PRIMARY_WEAPON;
		}
		else if (m_secondaryWeaponButton.IsInside(screenPosition))
		{
			return eSelectedItem.SECONDARY_WEAPON;
		}
		else if (m_extractionIcon.gameObject.active && m_extractionButton.IsInside(screenPosition))
		{
			return eSelectedItem.EXTRACTION;
		}
		else if (m_characterUpgradeIcon.gameObject.active && m_characterUpgradeButton.IsInside(screenPosition))
		{
			return eSelectedItem.CHARACTER_UPGRADE;
		}
		else if (m_pauseButton.IsInside(screenPosition))
		{
			return eSelectedItem.PAUSE;
		}
		else if (m_mapButton.IsInside(screenPosition))
		{
			return eSelectedItem.MAP;
		}
		else if (m_specialWeaponPaneButton.IsInside(screenPosition))
		{
			return eSelectedItem.SPECIAL_WEAPON_PANE;
		}
		return eSelectedItem.NONE;
	}

	/// <summary>
	/// Routes drags to any open overlay. Otherwise the special weapon bar gets every drag, and a
	/// grenade drag aims the grenade.
	/// </summary>
	private void UpdateScreenTouchCallback(Vector2 screenPosition)
	{
		if (PauseMenu.Instance().IsPaused())
		{
			PauseMenu.Instance().UpdateTouch(screenPosition);
			return;
		}

		if (InGameMapHud.Instance().IsShowing())
		{
			InGameMapHud.Instance().UpdateTouch(screenPosition);
			return;
		}

		if (CharacterUpgradePanel.Instance().IsShowing())
		{
			CharacterUpgradePanel.Instance().UpdateTouch(screenPosition);
			return;
		}

		m_specialWeapons.UpdateScreenTouch(screenPosition);

		if (m_selectedItem == eSelectedItem.GRENADE)
		{
			// Dragging back over the grenade button clears the trajectory, which lets the player
			// release there without throwing.
			if (m_grenadeButton.IsInside(screenPosition))
			{
				m_grenadeLauncher.ClearTrajectory();
			}
			else
			{
				// The drag icon follows the finger at z 0 in HUD camera space. The trajectory aims
				// at the finger's point on the world XZ plane.
				Vector3 dragIconPos = m_hudCam.ScreenToWorldPoint(screenPosition);
				dragIconPos.z = 0;
				m_grenadeDragIcon.position = dragIconPos;
				Vector3 screenPos = InputUtils.GetScreenPositionOnXZPlane(screenPosition);
				m_grenadeLauncher.UpdateTrajectory(screenPos);
			}
		}
	}

	/// <summary>
	/// Pause, map, panel, special weapon pane and weapon buttons act only when released over the
	/// same button they began on. A grenade is thrown only when released off its button. Extraction
	/// and upgrade act wherever the touch ends.
	/// </summary>
	private void EndScreenTouchCallback(Vector2 screenPosition)
	{
		if (PauseMenu.Instance().IsPaused())
		{
			PauseMenu.Instance().EndTouch(screenPosition);
			return;
		}

		if (InGameMapHud.Instance().IsShowing())
		{
			InGameMapHud.Instance().EndTouch(screenPosition);
			return;
		}

		if (CharacterUpgradePanel.Instance().IsShowing())
		{
			CharacterUpgradePanel.Instance().EndTouch(screenPosition);
			return;
		}

		m_specialWeapons.EndScreenTouch(screenPosition);

		if (m_selectedItem == eSelectedItem.GRENADE && !m_grenadeButton.IsInside(screenPosition))
		{
			Vector3 hitPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition);
			m_grenadeLauncher.ShootGrenade(hitPosition);
		}
		else if (m_selectedItem == eSelectedItem.PRIMARY_WEAPON &&
		         m_primaryWeaponButton.IsInside(screenPosition))
		{
			// Tapping the armed primary reloads it unless it is already reloading. Tapping it
			// while unarmed switches to it, provided clip plus spare ammo is above 0.
			if (m_playerGunManager.IsPrimaryArmed() && !m_playerGunManager.IsPrimaryReloading())
			{
				m_playerGunManager.PrimaryReload();
			}
			else if (m_playerGunManager.GetPrimaryAmmo() + m_playerGunManager.GetPrimarySpareAmmo() > 0)
			{
				m_playerGunManager.ArmPrimary();
				UpdateWeaponIcons();
				AudioManager.Instance().OnConfirmButton();
			}
		}
		else if (m_selectedItem == eSelectedItem.SECONDARY_WEAPON &&
		         m_secondaryWeaponButton.IsInside(screenPosition))
		{
			// Same rule for the secondary, which counts as armed whenever the primary is not.
			if (!m_playerGunManager.IsPrimaryArmed() && !m_playerGunManager.IsSecondaryReloading())
			{
				m_playerGunManager.SecondaryReload();
			}
			else if (m_playerGunManager.GetSecondaryAmmo() + m_playerGunManager.GetSecondarySpareAmmo() > 0)
			{
				m_playerGunManager.ArmSecondary();
				UpdateWeaponIcons();
				AudioManager.Instance().OnConfirmButton();
			}
		}
		else if (m_selectedItem == eSelectedItem.EXTRACTION)
		{
			m_extractionLogic.CallForExtraction(true, true);
			AudioManager.Instance().OnConfirmButton();
		}
		else if (m_selectedItem == eSelectedItem.CHARACTER_UPGRADE)
		{
			if (CharacterUpgradePanel.Instance())
			{
				CharacterUpgradePanel.Instance().Enter();
			}
		}
		else if (m_selectedItem == eSelectedItem.PAUSE && m_pauseButton.IsInside(screenPosition))
		{
			PauseMenu.Instance().Pause();
			AudioManager.Instance().OnConfirmButton();
		}
		else if (m_selectedItem == eSelectedItem.MAP && m_mapButton.IsInside(screenPosition))
		{
			InGameMapHud.Instance().Enter();
			AudioManager.Instance().OnConfirmButton();
		}
		else if (m_selectedItem == eSelectedItem.SPECIAL_WEAPON_PANE && m_specialWeaponPaneButton.IsInside(screenPosition))
		{
			m_specialWeaponPane.OpenPane(true);
			AudioManager.Instance().OnConfirmButton();
		}

		// Reached only when no overlay took the touch. It clears the selection, hides the drag
		// icon, and refreshes the grenade count after a possible throw.
		m_selectedItem = eSelectedItem.NONE;
		GameObjectUtils.EnableRecursive(m_grenadeDragIcon, false);
		UpdateHudIcons();
	}

	/// <summary>
	/// Shows the grenade icon and an "Nx" count only while the launcher has ammo. The count label
	/// is looked up by name on each call and skipped if it is absent.
	/// </summary>
	public void UpdateHudIcons()
	{
		GameObjectUtils.EnableRecursive(m_grenadeIcon, m_grenadeLauncher.GetAmmo() > 0);

		Transform hudText = gameObject.transform.FindChild("HudText");
		Transform grenadeAmmo = hudText.transform.FindChild("GrenadeAmmo");
		if (grenadeAmmo != null)
		{
			GameObjectUtils.EnableRecursive(grenadeAmmo, m_grenadeLauncher.GetAmmo() > 0);
			SpriteText grenadeAmmoText = grenadeAmmo.GetComponent<SpriteText>();
			if (grenadeAmmoText != null)
			{
				grenadeAmmoText.Text = m_grenadeLauncher.GetAmmo() + "x";
				grenadeAmmoText.UpdateMesh();
			}
		}
	}

	private void UpdateWeaponIcons()
	{
	}

	/// <summary>
	/// Primary ammo from 1 to 9, or secondary from 1 to 3, turns that label red and blinks it. The
	/// label is visible during the first half of each one-second cycle. Otherwise the label is
	/// visible and white on phones or green elsewhere; an empty clip falls in this normal case.
	/// </summary>
	void UpdateAmmoTextColor() 
	{
        if(m_playerGunManager.GetPrimaryAmmo() < 10 && m_playerGunManager.GetPrimaryAmmo() > 0)
        {
            m_reloadAnimTimer += Time.deltaTime;
            if(m_reloadAnimTimer > 1.0f)
            {
                m_reloadAnimTimer -= 1.0f;
            }
            m_primaryAmmoText.renderer.enabled = m_reloadAnimTimer < 0.5f;

            m_primaryAmmoText.color.r = 1.0f;
            m_primaryAmmoText.color.g = 0.0f;				
            m_primaryAmmoText.color.b = 0.0f;
            m_primaryAmmoText.SetColor( m_primaryAmmoText.color );        
        }
        else
        {
            m_primaryAmmoText.renderer.enabled = true;

			if(Device.IsPhone())
			{
				m_primaryAmmoText.color.r = 1.0f;				
				m_primaryAmmoText.color.b = 1.0f;
			}
			else
			{
				m_primaryAmmoText.color.r = 0.0f;				
				m_primaryAmmoText.color.b = 0.0f;
			}

            m_primaryAmmoText.color.g = 1.0f;
            m_primaryAmmoText.SetColor(m_primaryAmmoText.color);
        }
        
        if(m_playerGunManager.GetSecondaryAmmo() < 4 && m_playerGunManager.GetSecondaryAmmo() > 0)
        {
            m_reloadAnimTimer += Time.deltaTime;
            if(m_reloadAnimTimer > 1.0f)
            {
                m_reloadAnimTimer -= 1.0f;
            }
            m_secondaryAmmoText.renderer.enabled = m_reloadAnimTimer < 0.5f;

            m_secondaryAmmoText.color.r = 1.0f;
            m_secondaryAmmoText.color.g = 0.0f;				
            m_secondaryAmmoText.color.b = 0.0f;
            m_secondaryAmmoText.SetColor( m_secondaryAmmoText.color );		
        }
        else
        {
            m_secondaryAmmoText.renderer.enabled = true;

			if(Device.IsPhone())
			{
				m_secondaryAmmoText.color.r = 1.0f;				
				m_secondaryAmmoText.color.b = 1.0f;
			}
			else
			{
				m_secondaryAmmoText.color.r = 0.0f;				
				m_secondaryAmmoText.color.b = 0.0f;
			}

            m_secondaryAmmoText.color.g = 1.0f;
            m_secondaryAmmoText.SetColor(m_secondaryAmmoText.color);
        }
    }

	public static Hud Instance()
	{
		return g_instance;
	}

	public Camera GetHUDCamera()
	{
		return m_hudCam;
	}

	public Vector3 GetExtractionIconPosition()
	{
		return GetIconPosition(m_extractionIcon);
	}

	public Vector3 GetGrenadeIconPosition()
	{
		return GetIconPosition(m_grenadeIcon);
	}
	
	/// <summary>
	/// Converts the icon's HUD camera screen point into fractions of the screen size and forces z
	/// to 1. On a 1024×768 screen, an icon at pixel (512,192) gives (0.5, 0.25, 1).
	/// </summary>
	private Vector3 GetIconPosition(Transform icon)
	{
		Vector3 result = m_hudCam.WorldToScreenPoint(icon.position);
		result.x /= Screen.width;
		result.y /= Screen.height;
		result.z = 1;
		
		return result;
	}

	void OnDestroy() {
		g_instance = null;
	}
}
