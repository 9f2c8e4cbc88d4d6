/*
 * Draws the character's progress in the front end by switching MeshRenderers on and off: level
 * background, stat markers, money and a player-level label with a progress bar. CharacterPanel
 * shows this on Show and hides it on Hide. CharacterScreen refreshes it each time it is enabled
 * and also runs the hub screen. It moves to other screens by deactivating itself and activating
 * theirs once camera and case animations allow. It finishes a sign-out in Update after the lid
 * stops moving. It shows one-time tutorial messages, prompts for a difficulty change, and keeps
 * music in a separate state while the Crystal UI is open on phones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterPanel : MonoBehaviour 
{
	public GameObject[] m_levelBackgrounds;
	
	private FrontEndSlider	m_levelBar;

	public GameObject[] m_armourStats = new GameObject[5];
	public GameObject[] m_speedStats = new GameObject[5];
	public GameObject[] m_meleeStats = new GameObject[5];
	public GameObject[] m_gunSkillStats = new GameObject[5];
	
	public
	void
	Show()
	{
		GameObjectUtils.EnableRecursive(transform, true);

		// show current level info
		for (int i=0; i<m_levelBackgrounds.Length; ++i)
		{
			// Hides every background first, so only the one for the current character level ends
			// up visible. That level must be a valid index into m_levelBackgrounds.
			m_levelBackgrounds[i].GetComponent<MeshRenderer>().enabled = false;
		}
		m_levelBackgrounds[GameData.GetCharacterData().m_characterLevel].GetComponent<MeshRenderer>().enabled = true;
		
		// turn off all stats
		for (int i=0; i<m_armourStats.Length; ++i)
		{
			// Unlike CharacterScreen, each stat shows a single marker at index stat minus 1, not a
			// filled bar. A stat of 0 shows nothing, and a stat above the array length would index
			// past its end.
			m_armourStats[i].GetComponent<MeshRenderer>().enabled = false;
		}

		if (GameData.GetCharacterData().m_armorStat > 0)
		{
			m_armourStats[GameData.GetCharacterData().m_armorStat-1].GetComponent<MeshRenderer>().enabled = true;
		}

		for (int i=0; i<m_speedStats.Length; ++i)
		{
			m_speedStats[i].GetComponent<MeshRenderer>().enabled = false;
		}
		
		if (GameData.GetCharacterData().m_speedStat > 0)
		{
			m_speedStats[GameData.GetCharacterData().m_speedStat-1].GetComponent<MeshRenderer>().enabled = true;
		}

		for (int i=0; i<m_meleeStats.Length; ++i)
		{
			m_meleeStats[i].GetComponent<MeshRenderer>().enabled = false;
		}
		
		if (GameData.GetCharacterData().m_meleeStat > 0)
		{
			m_meleeStats[GameData.GetCharacterData().m_meleeStat-1].GetComponent<MeshRenderer>().enabled = true;
		}
		
		for (int i=0; i<m_gunSkillStats.Length; ++i)
		{
			m_gunSkillStats[i].GetComponent<MeshRenderer>().enabled = false;
		}
		
		if (GameData.GetCharacterData().m_gunSkillStat > 0)
		{
			m_gunSkillStats[GameData.GetCharacterData().m_gunSkillStat-1].GetComponent<MeshRenderer>().enabled = true;
		}

		Transform labelMoneyTransform = transform.FindChild("ValueMoney");
		// The money label is optional; if no child named "ValueMoney" exists, it is skipped.
		if (labelMoneyTransform)
		{
			SpriteText labelMoney = labelMoneyTransform.GetComponent<SpriteText>();
			labelMoney.Text = StringUtils.GetNiceNumber(GameData.GetPlayerData().GetMoney());
			labelMoney.UpdateMesh();
		}
		
		// show current level al
		Transform levelBarTransform = transform.FindChild("LevelBar");
		// The "LevelBar" child is assumed to exist, because GetComponent is called on the lookup
		// result without a check.
		m_levelBar = levelBarTransform.GetComponent<FrontEndSlider>();

		Transform levelLabelTransform = transform.FindChild("LabelLevel");
		if (levelLabelTransform)
		{
			int playerLevel = GameData.GetPlayerData().GetLevel();
			float normalisedLevelProgress = 0.0f;
			// Progress is measured between the current level's threshold and the next. With
			// thresholds {0, 100, 300, 600}, level 1 and 180 XP, this gives (180 - 100) / (300 -
			// 100) = 0.4. At the last level the progress stays 0.
			if (playerLevel < GameData.GetPlayerData().m_levelThresholds.Length-1)
			{
                int lastLevelThreshold = playerLevel > 0 ? GameData.GetPlayerData().m_levelThresholds[playerLevel] : 0;
				int nextLevelThreshold = GameData.GetPlayerData().m_levelThresholds[playerLevel + 1];
				int playerXp = GameData.GetPlayerData().GetXP();
                if (nextLevelThreshold > lastLevelThreshold)
				{
                    normalisedLevelProgress = (float)(playerXp - lastLevelThreshold) / (float)(nextLevelThreshold - lastLevelThreshold);
				}
			}
			SpriteText levelLabel = levelLabelTransform.GetComponent<SpriteText>();
			if (GameData.GetPlayerData().IsPlayerElite())
			{
				levelLabel.Text = "Level: Elite";    
			}
			else
			{
            	// Levels are zero-based, so level 0 is shown as LV1.
            	levelLabel.Text = "LV" + (playerLevel + 1);
			}
			levelLabel.UpdateMesh();
            m_levelBar.SetValue( normalisedLevelProgress );
		}
	}
	
	public
	void
	Hide()
	{
		// Turning the backgrounds off explicitly keeps them hidden even if they sit outside this
		// transform.
		GameObjectUtils.EnableRecursive(transform, false);
		for (int i=0; i<m_levelBackgrounds.Length; ++i)
		{
			m_levelBackgrounds[i].GetComponent<MeshRenderer>().enabled = false;
		}
	}
}
//----------------------------------------------------------------
public class CharacterScreen: MonoBehaviour
{
	// meshes
	public
	GameObject[]		m_levelBackgrounds;

	public
	GameObject[]		m_reputationLevels;
	
	public GameObject[]	m_armourStats = new GameObject[5];
	public GameObject[] m_speedStats = new GameObject[5];
	public GameObject[] m_meleeStats = new GameObject[5];
	public GameObject[] m_gunSkillStats = new GameObject[5];

	public GameObject[] m_armourStatsBoxes = new GameObject[5];
	public GameObject[] m_speedStatsBoxes = new GameObject[5];
	public GameObject[] m_meleeStatsBoxes = new GameObject[5];
	public GameObject[] m_gunSkillStatsBoxes = new GameObject[5];

	public FrontEndButton	m_upgradesButton;
	public AnimationClip	m_upgradesButtonAvailableAnim;
	public AnimationClip	m_upgradesButtonUnavailableAnim;
	
	private FrontEndSlider	m_levelBar;

	/// <summary>
	/// While true, button presses are ignored and Update waits for the case lid to finish closing
	/// before switching to profile select.
	/// </summary>
	private bool			m_signingOut;
	/// <summary>
	/// These one-shot tutorial flags live only on this instance. They are never reset in this class
	/// and are not saved.
	/// </summary>
	private bool			m_shownIntroText;
	private bool			m_shownUpgradeText;

	void
	Awake ()
	{
		// Starts inactive, so OnEnable runs only when another screen activates this one.
		gameObject.active = false;
	}

	public
	void
	OnEnable ()
	{
		GameObjectUtils.EnableRecursive(transform, true);
		m_signingOut = false;
		UpdateInfo();

		// The camera and case intro is played only on the first entry into this screen, not on
		// returns from other screens.
		if (FrontEndFlow.Instance().HasJustStarted("CharacterScreen"))
		{
			FrontEndAnimations.Instance().MoveCameraFromLidToCentreScreen(true, true);
			FrontEndAnimations.Instance().OpenCase(true, true);
		}
		
		MusicManager.Instance().OnEnteredFrontEnd();
		
		// The button's idle animation shows whether anything in the research tree can be bought
		// right now.
		m_upgradesButton.SetIdleClip( ResearchTreeContainer.Instance().IsAnythingAvailableToBuy() ? m_upgradesButtonAvailableAnim : m_upgradesButtonUnavailableAnim);
		// The subscription is added on every enable. The handler clears m_crystalActive, which
		// ends the phone coroutine.
		CrystalUnityBasic.Instance.UIDeactivatedEvent += CrystalUIDeactivatedHandler;
	}

	void OnDisable()
	{
		GameObjectUtils.EnableRecursive(transform, false);

		for (var i=0; i<m_levelBackgrounds.Length; ++i)
		{
			// Null entries in the array are skipped here.
			if (m_levelBackgrounds[i])
			{
				m_levelBackgrounds[i].GetComponent<MeshRenderer>().enabled = false;
			}
		}
	}

	public
	void
	OnButtonPressed( string buttonName )
	{
		// Input is dropped during sign-out or any camera move, so a second press cannot start a
		// competing transition.
		if (m_signingOut || FrontEndAnimations.Instance().IsCameraMoving())
		{
			return;
		}
		
		if (buttonName == "SignOut")
		{
			FrontEndAnimations.Instance().OpenCase(false, false);
			FrontEndAudioManager.Instance().OnCancelButtonPress();
			FrontEndAnimations.Instance().MoveCameraFromLidToCentreScreen(false, false);
			m_signingOut = true;
		}
		else if (buttonName == "Research")
		{
			var		researchTreeScreen = FrontEndScreens.Instance().GetScreen<ResearchTreeScreen>();
			// The camera move, sounds and screen swap happen only when the research screen exists.
			if ( researchTreeScreen != null )
			{
				FrontEndAnimations.Instance().MoveCameraFromCentreToLeftScreen(true);
				FrontEndAudioManager.Instance().OnConfirmButtonPress();
				FrontEndAudioManager.Instance().OnCaseHatchet();
				gameObject.active = false;
				researchTreeScreen.gameObject.active = true;
			}
		} else if (buttonName == "MissionSelect") {
			// The camera move and sounds here play before the screen lookup, so they run even if
			// no map screen is found.
			FrontEndAnimations.Instance().MoveCameraFromCentreToRightScreen(true);
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
			FrontEndAudioManager.Instance().OnCaseHatchet();
			
			MapScreen screen = FrontEndScreens.Instance().GetScreen<MapScreen>();
			if ( screen != null )
			{
				gameObject.active = false;
				screen.gameObject.active = true;
			}
		}
        else if (buttonName == "CrystalButton")
        {
			Debug.Log("Crystal up");
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
            CrystalUnityBasic.Instance.ActivateUi( CrystalUnityBasic.ActivateUiType.StandardUi );
			m_crystalActive = true;
			
			// Only phones start the coroutine that keeps music in its Crystal state until the UI
			// is closed.
			if(Device.IsPhone())
			{
				StartCoroutine(UpdateCrystalActivating());
			}
        }
	}
	
	private void CrystalUIDeactivatedHandler()
	{
		m_crystalActive = false;
	}
	
	private bool m_crystalActive = false;
	
	private
	IEnumerator UpdateCrystalActivating()
	{
		m_crystalActive = true;
		// Calls the music hook once per frame until the deactivation handler clears the flag, then
		// returns music to the front-end state.
		while(m_crystalActive)
		{
			MusicManager.Instance().OnCrystalActivating();
			yield return 0;
		}
		MusicManager.Instance().OnEnteredFrontEnd();
	}

	void
	Update()
	{
		if (m_signingOut)
		{
			// Switches screens only after the case-close animation started in OnButtonPressed has
			// finished. The flag is cleared even if no profile screen is found.
			if (!FrontEndAnimations.Instance().IsCaseLidAnimating())
			{
				var profileSelectScreen = FrontEndScreens.Instance().GetScreen<ProfileSelectScreen>();
				if (profileSelectScreen != null)
				{
					gameObject.active = false;
					profileSelectScreen.gameObject.active = true;
				}
				m_signingOut = false;
			}
		}
		// check for tutorial launch
		if (!m_shownIntroText && GameData.GetPlayerData().GetNumMissionsStarted() == 0 && !FrontEndAnimations.Instance().IsCameraMoving())
		{
			// The else-if chain shows at most one message per frame. The intro appears only before
			// any mission has started and while the camera is still.
			FrontEndHelpPopUp.Instance().ShowMessage("Ok soldier. Go ahead and choose the MISSION SELECT option to get yourself started. Come back later and choose UPGRADES to beef your weapons up.", true);
			m_shownIntroText = true;
		}
		else if (!m_shownUpgradeText && GameData.GetPlayerData().GetNumMissionsSucceeded() == 1 && !FrontEndAnimations.Instance().IsCameraMoving() && ResearchTreeContainer.Instance().IsAnythingAvailableToBuy() )
		{
			// Shown once, only when exactly one mission has succeeded and something can be bought.
			FrontEndHelpPopUp.Instance().ShowMessage( "Well done, you're doing a great job! Now would be a good time to press the UPGRADES button and upgrade your weapons.", true );
			m_shownUpgradeText = true;
		}
		else if ( GameData.GetPlayerData().AskForDifficultyChange() )
		{
			// The prompt text depends on the current mode: hardcore players are offered Normal,
			// and everyone else is offered hardcore.
			if ( InGameProgressionData.Instance().IsHardcoreMode() )
			{
				FrontEndConfirmPopup.Instance().Enter( "It looks like you're having trouble soldier. Would you like to switch to Normal difficulty?", OnDifficultyChange );
			}
			else
			{
				FrontEndConfirmPopup.Instance().Enter( "You're kicking butt out there soldier. Would you like to switch to Hardcode mode?", OnDifficultyChange );
			}
		}
	}
	
	void
	OnDifficultyChange(bool confirmed)
	{
	}
	
	void
	UpdateInfo()
	{
		// character level
		var charData = GameData.GetCharacterData();
		// This level indexes both the background meshes and m_characterStats, but only the
		// background index is range-checked below.
		var charLevel = charData.m_characterLevel;

		// funky meshes
		for (int i=0; i<m_levelBackgrounds.Length; ++i)
		{
			// Unlike CharacterPanel, the matching background is shown only when the level has one.
			m_levelBackgrounds[i].GetComponent<MeshRenderer>().enabled = false;
		}
		if (charLevel < m_levelBackgrounds.Length)
		{
			m_levelBackgrounds[charLevel].GetComponent<MeshRenderer>().enabled = true;	
		}
		
		// reputation
		for (int i=0; i<m_reputationLevels.Length; ++i)
		{
			// Lights the first N reputation meshes, where N is the player's reputation level.
			m_reputationLevels[i].GetComponent<MeshRenderer>().enabled = (i < GameData.GetPlayerData().GetReputationLevel());
		}
		
		// stats that are available boxes
		for (int i=0; i<m_armourStatsBoxes.Length; ++i)
		{
			// The boxes show each stat's capacity at this character level. A max armor of 3 lights
			// boxes 0 to 2.
			m_armourStatsBoxes[i].GetComponent<MeshRenderer>().enabled = ( i < charData.m_characterStats[charLevel].m_maxArmorStat);
		}
		for (int i=0; i<m_speedStatsBoxes.Length; ++i)
		{
			m_speedStatsBoxes[i].GetComponent<MeshRenderer>().enabled = ( i < charData.m_characterStats[charLevel].m_maxSpeedStat);
		}
		for (int i=0; i<m_meleeStatsBoxes.Length; ++i)
		{
			m_meleeStatsBoxes[i].GetComponent<MeshRenderer>().enabled = ( i < charData.m_characterStats[charLevel].m_maxMeleeStat);
		}
		for (int i=0; i<m_gunSkillStatsBoxes.Length; ++i)
		{
			m_gunSkillStatsBoxes[i].GetComponent<MeshRenderer>().enabled = ( i < charData.m_characterStats[charLevel].m_maxGunSkillStat);
		}

		// stats bars
		for (int i=0; i<m_armourStats.Length; ++i)
		{
			// The bars fill up to the current stat value. Armor 2 lights pips 0 and 1, drawn over
			// the capacity boxes above.
			m_armourStats[i].GetComponent<MeshRenderer>().enabled = (i < charData.m_armorStat);
		}
		for (int i=0; i<m_speedStats.Length; ++i)
		{
			m_speedStats[i].GetComponent<MeshRenderer>().enabled = (i < charData.m_speedStat);
		}
		for (int i=0; i<m_meleeStats.Length; ++i)
		{
			m_meleeStats[i].GetComponent<MeshRenderer>().enabled = (i < charData.m_meleeStat);
		}
		for (int i=0; i<m_gunSkillStats.Length; ++i)
		{
			m_gunSkillStats[i].GetComponent<MeshRenderer>().enabled = (i < charData.m_gunSkillStat);
		}

		Transform labelMoneyTransform = transform.FindChild("ValueMoney");
		if (labelMoneyTransform)
		{
			SpriteText labelMoney = labelMoneyTransform.GetComponent<SpriteText>();
			labelMoney.Text = StringUtils.GetNiceNumber(GameData.GetPlayerData().GetMoney());
			labelMoney.UpdateMesh();
		}
		
		// show current level al
		Transform levelBarTransform = transform.FindChild("LevelBar");
		// The "LevelBar" child must exist, for the same reason as in CharacterPanel.Show.
		m_levelBar = levelBarTransform.GetComponent<FrontEndSlider>();

		Transform levelLabelTransform = transform.FindChild("LabelLevel");
		if (levelLabelTransform)
		{
			int playerLevel = GameData.GetPlayerData().GetLevel();
			float normalisedLevelProgress = 0.0f;
			// Uses the same progress calculation as CharacterPanel.Show, and stays 0 at the final
			// level or when the thresholds do not increase.
			if (playerLevel < GameData.GetPlayerData().m_levelThresholds.Length-1)
			{
                int lastLevelThreshold = playerLevel > 0 ? GameData.GetPlayerData().m_levelThresholds[playerLevel] : 0;
				int nextLevelThreshold = GameData.GetPlayerData().m_levelThresholds[playerLevel + 1];
				int playerXp = GameData.GetPlayerData().GetXP();
                if (nextLevelThreshold > lastLevelThreshold)
				{
                    normalisedLevelProgress = (float)(playerXp - lastLevelThreshold) / (float)(nextLevelThreshold - lastLevelThreshold);
				}
			}
			SpriteText levelLabel = levelLabelTransform.GetComponent<SpriteText>();
			if (GameData.GetPlayerData().IsPlayerElite())
			{
				levelLabel.Text = "Level: Elite";    
			}
			else
			{
            	levelLabel.Text = "LV" + (playerLevel + 1);
			}
			levelLabel.UpdateMesh();
            m_levelBar.SetValue( normalisedLevelProgress );
		}
	}
}
