/*
 * Runs the end-of-mission results display. ShowResults fills the title, objective label and rating
 * text, enables this screen's own camera and sets the phase to 1. Update then advances m_phase
 * from 1 to 5, makes one section visible per phase and counts its numbers up from zero using a 0–1
 * factor taken from m_timer, and stops once the phase passes 5. Awake hides every section and
 * records the player's XP, so the XP shown later is the gain since this object woke. Touch input,
 * and mouse input in the editor, drive the Restart and Exit buttons from phase 1 onward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Handle the spoils of success or failure
class ResultsScreen : MonoBehaviour
{
	/// <summary>
	/// UpdateReputation works by index, so bar i is lit only when the reputation shown is greater
	/// than i.
	/// </summary>
	public MeshRenderer[]	m_reputationBars = new MeshRenderer[5];

	/// <summary>
	/// UpdateMissionRating draws from the gold list for a complete success, the silver list for any
	/// other success and the bronze list for a failure.
	/// </summary>
	string[] m_goldRatingMessages = { "OUTSTANDING", "FLAWLESS", "EXCELLENT", "AMAZING", "EXCEPTIONAL" };
	string[]  m_silverRatingMessages = { "ACCEPTABLE", "NOT BAD", "MEDIOCRE", "PASSABLE" };
	string[]  m_bronzeRatingMessages = { "FUBAR", "DISASTROUS", "TERRIBLE", "APPALLING", "INTOLERABLE" };

	// -------------------------------------------
	LevelSpec		m_levelSpec		= null;
	PlayerScore		m_playerScore	= null;		// Player's current results
	MissionResults	m_results		= null;		// Final mission results
	Camera			m_resultsCamera;			// We should have our own camera for results so we dont have issues with rendering order

	/// <summary>
	/// 0 means idle, with no input and no counting. ShowResults sets 1, Update adds one each time
	/// m_timer runs out, and values above 5 reach the default case and stop there.
	/// </summary>
	int				m_phase = 0;				// The phase of the results screen we are updating
	/// <summary>
	/// Seconds left in the current phase. Phase 1 gets 1 second and every later phase gets 2, and
	/// Update turns this value into the count-up factor.
	/// </summary>
	float			m_timer = 0f;				// General timer for anims

	/// <summary>
	/// Phase 4 subtracts this from the current XP to show what was gained after Awake ran.
	/// </summary>
	int				m_oldXP;

	// Touch controls
	HudButton		m_restartButton = null;
	HudButton		m_exitButton = null;

	// -------------------------------------------
	void Awake()
	{
		// The camera stays off until ShowResults, and both buttons are set up with it.
		m_resultsCamera = gameObject.GetComponentInChildren<Camera>();
		m_resultsCamera.enabled = false;

		// Setup buttons
		Transform buttonsParent = gameObject.transform.FindChild("Buttons");

		m_restartButton = HudUtils.FindButton(buttonsParent, "Restart");
		m_restartButton.Setup(m_resultsCamera);

		m_exitButton	= HudUtils.FindButton(buttonsParent, "Exit");
		m_exitButton.Setup(m_resultsCamera);

		// Hiding PrimarySection also clears every reputation bar through SetSectionVisible.
		SetSectionVisible("PrimarySection", false);
		SetSectionVisible("SecondarySection", false);
		SetSectionVisible("TotalSection", false);
		SetSectionVisible("RatingSection", false);

		m_oldXP = GameData.GetPlayerData().GetXP();
	}

	// -------------------------------------------
	IEnumerator Start()
	{
		// Find player score
		m_levelSpec			= FindObjectOfType(typeof( LevelSpec )) as LevelSpec;

		// The LocalPlayer may not exist yet, so this polls once per frame. m_playerScore is first
		// read in phase 3, which comes at least 3 seconds after ShowResults.
		LocalPlayer player = GameObject.FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		while (player == null)
		{	// Wait until we can find the player
			yield return 0;
			player = GameObject.FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer;
		}

		m_playerScore		= player.gameObject.GetComponent<PlayerScore>();
	}
	 
	//--------------------------------------------
	SpriteText GetTextElement(string nodeName, string labelName)
	{
		Transform regionHud = gameObject.transform.FindChild(nodeName);
		return HudUtils.GetLabel(regionHud, labelName);
	}

	// -------------------------------------------
	// Setup screen for new reuslts
	// -------------------------------------------
	public void ShowResults(MissionResults results)
	{
		// Kept for the phased reveal in Update and for GameData when Exit is pressed.
		m_results = results;

		bool isSuccess = results.IsSuccess();

		SpriteText titleText		= GetTextElement("Text", "Title");
		titleText.Text				= isSuccess ? "MISSION SUCCESSFUL" : "MISSION FAILED";
		titleText.UpdateMesh();
		titleText.enabled = true;

		SpriteText exitText			= GetTextElement("Text", "Exit");
		exitText.Text				= isSuccess ? "CONTINUE" : "QUIT";
		exitText.UpdateMesh();

		SpriteText objectiveName	= GetTextElement("PrimarySection", "LabelPrimaryGoal");
		// Any mode not listed here falls through to the scientist label.
		if (m_levelSpec.m_ModeType == eMode.ESCORT)					objectiveName.Text = "SOLDIERS ESCORTED";
		else if (m_levelSpec.m_ModeType == eMode.REPAIR)			objectiveName.Text = "INSTALLATIONS REPAIRED";
		else if (m_levelSpec.m_ModeType == eMode.EXTERMINATE)		objectiveName.Text = "ENEMIES EXTERMINATED";
		else if (m_levelSpec.m_ModeType == eMode.REINFORCEMENT)		objectiveName.Text = "SOLDIERS SAVED";
		else														objectiveName.Text = "SCIENTISTS EXTRACTED";

		objectiveName.UpdateMesh();

		// The rating text is set now but stays hidden until phase 5 shows RatingSection.
		UpdateMissionRating();

		m_resultsCamera.enabled = true;

		if (isSuccess)	MusicManager.Instance().OnSuccessfullMission();
		else			MusicManager.Instance().OnFailedMission();

		// A timer of 1 makes the wait before the primary section one second long, instead of the 2
		// seconds used by later phases.
		m_phase = 1;
		m_timer = 1f;
	}

	//--------------------------------------------
	public void Update()
	{
		// Buttons respond only after ShowResults has set a phase.
		if (m_phase > 0) HandleTouches();

		// Update visible timers
		float multiplier = GameData.GetPlayerData().GetMoneyMultiplier();

		// In a 2-second phase the factor rises from 0 to 1 over the first second and then holds at
		// 1. For example, m_timer 1.5 gives 0.5, and m_timer 0.8 gives 1.2, which is clamped to 1.
		// In phase 1 it is always 1.
		float lerp = 2f - m_timer;
		lerp = Mathf.Clamp(lerp, 0f, 1f);

		switch (m_phase)
		{
			// -----------------------------------
			// Waiting before the first section
			// -----------------------------------
			case 1:
			{
				break;
			}

			// -----------------------------------
			// Primary mission objective + Reputation
			// -----------------------------------
			case 2:
			{	
				SetSectionVisible("PrimarySection", true);

				if (m_levelSpec.m_ModeType == eMode.REPAIR)
				{
					// The factor is applied twice: once to the count and again to the money. For
					// example, with 4 repaired, 100 per object and a multiplier of 1, a factor of
					// 0.5 shows 2 and Cr.100, and a factor of 1 shows 4 and Cr.400.
					int num = Mathf.FloorToInt(m_results.m_objectsRepaired * lerp);
					int total = m_results.m_totalNumObjectsToRepair;
					SpriteText obj = GetTextElement("PrimarySection", "ValuePrimaryGoal");
					obj.Text = num.ToString() + "/" + total.ToString();
					obj.UpdateMesh();

					float money				= num * m_levelSpec.m_moneyPerRepairedObject * multiplier;
					int moneyToDisplay		= Mathf.FloorToInt(money * lerp);
					SpriteText mon			= GetTextElement("PrimarySection", "ValuePrimaryCash");
					mon.Text				= "Cr." + StringUtils.GetNiceNumber(moneyToDisplay);
					mon.UpdateMesh();
				}
				else if (m_levelSpec.m_ModeType == eMode.EXTERMINATE)
				{
					// The percentage neutralised is one minus the danger fraction. A danger of
					// 0.25 counts up to 75%, and that 75 is also the unit count for the
					// neutralisation money.
					int pc = Mathf.FloorToInt((1f - m_results.m_dangerPercentage) * 100f * lerp);
					SpriteText obj = GetTextElement("PrimarySection", "ValuePrimaryGoal");
					obj.Text = pc + "% Neutralized";
					obj.UpdateMesh();

					float money				= pc * m_levelSpec.m_moneyForNeutralization * multiplier;
					int moneyToDisplay		= Mathf.FloorToInt(money * lerp);
					SpriteText mon			= GetTextElement("PrimarySection", "ValuePrimaryCash");
					mon.Text				= "Cr." + StringUtils.GetNiceNumber(moneyToDisplay);
					mon.UpdateMesh();
				}
				else
				{
					// Modes other than repair and exterminate score saved civilians against the
					// total.
					int num					= Mathf.FloorToInt(m_results.m_civiliansSaved * lerp);
					int total				= m_results.m_totalNumCivilians;
					SpriteText obj			= GetTextElement("PrimarySection", "ValuePrimaryGoal");
					obj.Text				= num.ToString() + "/" + total.ToString();
					obj.UpdateMesh();

					float money				= num * m_levelSpec.m_moneyPerCivilian * multiplier;
					int moneyToDisplay		= Mathf.FloorToInt(money * lerp);
					SpriteText mon			= GetTextElement("PrimarySection", "ValuePrimaryCash");
					mon.Text = "Cr." + StringUtils.GetNiceNumber(moneyToDisplay);
					mon.UpdateMesh();
				}

				int completionMoney = 0;
				if (m_results.IsCompleteSuccess())
				{
					// The cast truncates, so 1000 at a multiplier of 1.25 gives 1250, while a
					// fractional product loses its fraction.
					completionMoney = (int) (m_levelSpec.m_moneyForCompleteSuccess * multiplier);
				}
				int moneyToDisplay2 = Mathf.FloorToInt(completionMoney * lerp);
				SpriteText mon2 = GetTextElement("PrimarySection", "ValueCompletion");
				mon2.Text = "Cr."+StringUtils.GetNiceNumber(moneyToDisplay2);
				mon2.UpdateMesh();
				
				// Reputation
				int currentReputation = GameData.GetPlayerData().GetReputationLevel();
				int numStars = currentReputation;
				// A star is added only for a complete success on a mission that was not restarted,
				// and the total is capped at 5.
				if (m_results.IsCompleteSuccess() && !GameData.GetPlayerData().WasMissionRestarted())
				{
					numStars = Mathf.Min(currentReputation + 1, 5);
				}
				// Flooring holds back the extra star until the factor reaches 1. For example, with
				// 2 stars now and 3 earned, a factor of 0.99 gives floor(2.99) = 2, and a factor
				// of 1 gives 3.
				int starsToDisplay = Mathf.FloorToInt(Mathf.Lerp(currentReputation, numStars, lerp));
				UpdateReputation(starsToDisplay);

				int moneyToDisplay3 = Mathf.FloorToInt(m_results.m_reputationBonus * lerp * multiplier);
				SpriteText mon3 = GetTextElement("PrimarySection", "ValueRepBonus");
				mon3.Text = "Cr."+StringUtils.GetNiceNumber(moneyToDisplay3);
				mon3.UpdateMesh();

				break;
			}

			// -----------------------------------
			// Secondary mission objective
			// -----------------------------------
			case 3:
			{	
				SetSectionVisible("SecondarySection", true);

				int intelToDisplay = Mathf.FloorToInt(m_playerScore.GetIntel() * lerp);
				int intelPossible = 0;
				SpriteText labl = GetTextElement("SecondarySection", "ValueSecondaryGoal");
				labl.Text = intelToDisplay.ToString() + "/" + intelPossible.ToString();

				float moneyToAward = intelToDisplay * m_levelSpec.m_moneyPerIntelCollected;
				// The money comes from the already scaled intel count and is then scaled again by
				// the factor and the multiplier.
				int moneyToDisplay = Mathf.FloorToInt(moneyToAward * lerp * multiplier);
				SpriteText mon = GetTextElement("SecondarySection", "ValueSecondaryCash");
				mon.Text = "Cr." + StringUtils.GetNiceNumber(moneyToDisplay);

				labl.UpdateMesh();
				mon.UpdateMesh();
				break;
			}

			// -----------------------------------
			// Totals
			// -----------------------------------
			case 4:
			{
				SetSectionVisible("TotalSection", true);

				int xpToDisplay = GameData.GetPlayerData().GetXP() - m_oldXP;

				// The XP gain shown here is scaled by the money multiplier, while the remaining XP
				// below is not.
				int xpCollected = Mathf.FloorToInt(xpToDisplay * lerp * multiplier);

				SpriteText xpThis = GetTextElement("TotalSection", "ValueThisXP");
				xpThis.Text = xpCollected.ToString();
				xpThis.UpdateMesh();

				xpCollected = Mathf.FloorToInt(GameData.GetPlayerData().GetRemainingXPForLevelUp() * lerp);

				xpThis = GetTextElement("TotalSection", "ValueXPToNextLevel");
				xpThis.Text = xpCollected.ToString();
				xpThis.UpdateMesh();

				int oldMoney = 0;
				// The total counts up from zero to the mission's earnings and ignores any money
				// the player had before.
				int totalMoney = oldMoney + m_results.m_moneyEarnt;

				int moneyCollected = Mathf.FloorToInt(Mathf.Lerp(oldMoney, totalMoney, lerp));

				SpriteText total = GetTextElement("TotalSection", "ValueTotalMoney");
				total.Text = "Cr."+StringUtils.GetNiceNumber(moneyCollected);
				total.UpdateMesh();

				break;
			}

			// -----------------------------------
			// Rating
			// -----------------------------------
			case 5:
			{
				SetSectionVisible("RatingSection", true);
				break;
			}

			// Returning here skips the timer step, so the phase stays at 6 and the screen keeps
			// its final state.
			default:
				return;
		}

		m_timer -= Time.deltaTime;
		// When the timer runs out, the next phase starts with 2 seconds. Each phase body has
		// already drawn once by this point.
		if (m_timer <= 0f)
		{
			m_phase++;
			m_timer = 2f;
		}
	}

	// -----------------------------------------
	void HandleTouches()
	{
		// Touches
		if (Input.touchCount > 0)
		{
		    if (Input.touches.Length > 0)
		    {
		        // Only the first touch is read, and it is routed by its phase to begin, update or
		        // end.
		        Touch t = Input.touches[0];

		        if (t.phase == TouchPhase.Began)
		        {
					BeginTouch(t.position);
		        }
				else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary)
		        {
					UpdateTouch(t.position);
		        }
		        else if (t.phase == TouchPhase.Ended )
		        {
					EndTouch(t.position);
		        }
		    }
		}

		// Mouse
		if (Application.isEditor)
		{
			// Holding the button updates the touch and the press frame begins it, so a mouse click
			// follows the same button path as a touch.
			if (Input.GetMouseButton(0))
			{
				if (Input.GetMouseButtonDown(0))
				{
					BeginTouch(Input.mousePosition);
				}
				else
				{
					UpdateTouch(Input.mousePosition);
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				EndTouch(Input.mousePosition);
			}
		}
	}

	// -------------------------------------------
	// Handle which buttons player has pressed down
	// -------------------------------------------
	void BeginTouch(Vector2 screenPosition)
	{
		m_restartButton.BeginTouch(screenPosition);
		m_exitButton.BeginTouch(screenPosition);
	}

	// -------------------------------------------
	// Keep track of touch updates to check buttons
	// -------------------------------------------
	private void UpdateTouch(Vector2 screenPosition)
	{
		m_restartButton.UpdateTouch(screenPosition);
		m_exitButton.UpdateTouch(screenPosition);
	}

	// -------------------------------------------
	// Act  on button presses
	// -------------------------------------------
	private void EndTouch(Vector2 screenPosition)
	{
		// Restart is tested first. Because of the else-if, Exit's EndTouch is not called on a
		// touch that Restart accepted.
		if (m_restartButton.EndTouch(screenPosition))
		{
			AudioManager.Instance().OnConfirmButton();
			MusicManager.Instance().OnRestartMission();

			// Handle restarting on the screen if level is loaded
			if (LoadingScreen.Instance() != null)
			{
				LoadingScreen.Instance().StartReloading();
			}
			else // Else go via main menu
			{
				GameData.GetMissionData().RestartMission();
			}
		}
		else if (m_exitButton.EndTouch(screenPosition))
		{
			AudioManager.Instance().OnConfirmButton();

			// Show earnings/ requirements and load the appropriate screen
			GameData.Instance().MissionFinished(m_results);

			MusicManager.Instance().OnEnteredFrontEnd();
			LoadScene.Instance().LoadLevel("StoryScreens");
		}
	}

	//--------------------------------------------
	void SetSectionVisible(string sectionName, bool state)
	{
		Transform section = transform.FindChild(sectionName);
		// Every MeshRenderer under the section is switched, including those of its labels.
		MeshRenderer[] elements = section.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer element in elements)
		{
			element.enabled	= state;
		}
		
		// Also set visibility for reputation bars
		if (sectionName == "PrimarySection" && !state)
		{
			UpdateReputation(0);
		}
	}
	
	//--------------------------------------------
	void UpdateReputation(int reputation)
	{
		for (int i = 0; i < m_reputationBars.Length; i++)
		{
			m_reputationBars[i].enabled = i < reputation;
		}
	}
	
	//--------------------------------------------
	void UpdateMissionRating()
	{
		SpriteText text = GetTextElement("RatingSection", "MissionRating");
		if (m_results.IsCompleteSuccess())
		{
			// The integer Random.Range excludes its upper bound, so every index of the list can be
			// picked.
			int index 	= Random.Range(0, m_goldRatingMessages.Length);
			text.Text = m_goldRatingMessages[index];
		}
		else if (m_results.IsSuccess())
		{
			int index 	= Random.Range(0, m_silverRatingMessages.Length);
			text.Text	= m_silverRatingMessages[index];
		}
		else
		{
			int index 	= Random.Range(0, m_bronzeRatingMessages.Length);
			text.Text	= m_bronzeRatingMessages[index];
		}
		text.UpdateMesh();
	}
}
