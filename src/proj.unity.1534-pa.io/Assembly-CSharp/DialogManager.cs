/*
 * Shows the game's popup dialogs, normally one at a time. Start finds each dialog among this
 * object's children, hides it, closes help and publishes the manager through the static instance.
 * Most Show methods then call CloseAll, move the shared child under the chosen dialog, activate
 * that dialog and hand their arguments to its Init. IsShowing tells callers whether any popup is
 * up, and Update switches the overlay pause button on or off every frame from the game state.
 */
using UnityEngine;
using System.Collections.Generic;

class DialogManager : MonoBehaviour 
{
	private YesNoDialog m_yesNo;
	private FillSpeedUpBarDialog m_fillSpeedUp;
	private FillHelicopterFuelDialog m_refuelDialog;
	private ContinueDialog m_continue;
	private OptionsDialog m_optionsDialog;
	private	ProtectionMissionDetailsDialog		m_protectionMissionDetailsDialog;
	private	ProtectMissionSuccessDialog			m_missionSuccessDialog;
	private	SideMissionDetailsDialog			m_sideMissionBriefDialog;
	private CharacterDialog m_characterDialog;
	private CharacterDialog m_characterSmallDialog;
	private HelpManager m_helpManager;
	private PauseDialog	m_pauseDialog;
	private	HelicopterAssignDialog	m_helicopterAssign;
	private	GroundReportDialog	m_groundReportDialog;
	private ConfirmQuitDialog	m_confirmQuitDialog;
	/// <summary>
	/// Child named Shared that the Show methods reparent under the dialog they open, so it is
	/// switched on and off together with that dialog.
	/// </summary>
	private Transform m_shared;

	/// <summary>
	/// Assigned in Start, so Instance returns null until this component's Start has run; another
	/// script's Awake, or a Start that runs first, sees null.
	/// </summary>
	static DialogManager g_instance = null;

	static public DialogManager Instance()
	{
		return g_instance;
	}

	void Start () 
	{
		g_instance = this;
		// Each dialog is found by component type and hidden at once, so the scene begins with no
		// popup showing.
		m_yesNo = gameObject.GetComponentInChildren<YesNoDialog>();	
		m_yesNo.gameObject.SetActiveRecursively(false);

		m_fillSpeedUp = gameObject.GetComponentInChildren<FillSpeedUpBarDialog>();	
		m_fillSpeedUp.gameObject.SetActiveRecursively(false);

		m_refuelDialog = gameObject.GetComponentInChildren<FillHelicopterFuelDialog>();	
		m_refuelDialog.gameObject.SetActiveRecursively(false);

		m_continue = gameObject.GetComponentInChildren<ContinueDialog>();	
		m_continue.gameObject.SetActiveRecursively(false);

		m_optionsDialog = gameObject.GetComponentInChildren<OptionsDialog>();	
		m_optionsDialog.gameObject.SetActiveRecursively(false);

		m_missionSuccessDialog = gameObject.GetComponentInChildren<ProtectMissionSuccessDialog>(); 
		m_missionSuccessDialog.gameObject.SetActiveRecursively(false);

		m_protectionMissionDetailsDialog = gameObject.GetComponentInChildren<ProtectionMissionDetailsDialog>();	
		m_protectionMissionDetailsDialog.gameObject.SetActiveRecursively(false);

		m_sideMissionBriefDialog = gameObject.GetComponentInChildren<SideMissionDetailsDialog>();	
		m_sideMissionBriefDialog.gameObject.SetActiveRecursively(false);

		// Both character dialogs have the same component type, so they are told apart by child
		// name instead.
		m_characterDialog = GameObjectUtils.GetChildComponent<CharacterDialog>(transform, "Character");	
		m_characterDialog.gameObject.SetActiveRecursively(false);

		m_characterSmallDialog = GameObjectUtils.GetChildComponent<CharacterDialog>(transform, "CharacterSmall");	
		m_characterSmallDialog.gameObject.SetActiveRecursively(false);

		m_pauseDialog = gameObject.GetComponentInChildren<PauseDialog>();	
		m_pauseDialog.gameObject.SetActiveRecursively(false);

		m_helicopterAssign = gameObject.GetComponentInChildren<HelicopterAssignDialog>();	
		m_helicopterAssign.gameObject.SetActiveRecursively(false);

		m_groundReportDialog = gameObject.GetComponentInChildren<GroundReportDialog>();	
		m_groundReportDialog.gameObject.SetActiveRecursively(false);

		m_confirmQuitDialog = gameObject.GetComponentInChildren<ConfirmQuitDialog>();
		m_confirmQuitDialog.gameObject.SetActiveRecursively(false);

		// The shared child starts hidden; it only shows once a Show method parents it under a
		// dialog and activates that dialog.
		m_shared = GameObjectUtils.FindChildTransform(transform, "Shared");
		m_shared.gameObject.SetActiveRecursively(false);

		// Help is reached through its own singleton rather than as a child, and is closed rather
		// than deactivated.
		m_helpManager = HelpManager.Instance();
		m_helpManager.Close();
	}

	/// <summary>
	/// Hides every dialog, closes help and hides the shared child. Every reference is null-checked,
	/// so this is harmless before Start has filled the fields or if a child was not found.
	/// </summary>
	public void CloseAll()
	{
		if (m_yesNo != null)
		{
			m_yesNo.gameObject.SetActiveRecursively(false);	
		}
		if (m_fillSpeedUp != null)
		{
			m_fillSpeedUp.gameObject.SetActiveRecursively(false);	
		}
		if (m_refuelDialog != null)
		{
			m_refuelDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_continue != null)
		{
			m_continue.gameObject.SetActiveRecursively(false);	
		}
		if (m_optionsDialog != null)
		{
			m_optionsDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_missionSuccessDialog != null)
		{
			m_missionSuccessDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_protectionMissionDetailsDialog != null)
		{
			m_protectionMissionDetailsDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_sideMissionBriefDialog != null)
		{
			m_sideMissionBriefDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_characterDialog != null)
		{
			m_characterDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_characterSmallDialog != null)
		{
			m_characterSmallDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_helpManager != null)
		{
			m_helpManager.Close();
		}
		if (m_pauseDialog != null)
		{
			m_pauseDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_helicopterAssign != null)
		{
			m_helicopterAssign.gameObject.SetActiveRecursively(false);	
		}
		if (m_groundReportDialog != null)
		{
			m_groundReportDialog.gameObject.SetActiveRecursively(false);	
		}
		if (m_confirmQuitDialog != null)
		{
			m_confirmQuitDialog.gameObject.SetActiveRecursively(false);	
		}

		if (m_shared != null)
		{
			m_shared.gameObject.SetActiveRecursively(false);	
		}
	}

	/// <summary>
	/// Yes/no, continue, options and the mission dialogs are not checked one by one: opening any of
	/// them reparents and activates the shared child, so its active flag stands for them. The
	/// character dialogs never take the shared child, so they and help are checked directly, as are
	/// several dialogs the shared child also covers.
	/// </summary>
	public bool IsShowing()
	{
		return (m_shared != null && m_shared.gameObject.active) ||
			   (m_characterDialog != null && m_characterDialog.gameObject.active) ||
			   (m_characterSmallDialog != null && m_characterSmallDialog.gameObject.active) ||
			   (m_helpManager != null && m_helpManager.IsOpen()) ||
			   (m_pauseDialog != null && m_pauseDialog.gameObject.active) ||
			   (m_helicopterAssign != null && m_helicopterAssign.gameObject.active) ||
			   (m_groundReportDialog != null && m_groundReportDialog.gameObject.active) ||
			   (m_fillSpeedUp != null && m_fillSpeedUp.gameObject.active) ||
			   (m_refuelDialog != null && m_refuelDialog.gameObject.active) ||
			   (m_confirmQuitDialog != null && m_confirmQuitDialog.gameObject.active);
	}

	/// <summary>
	/// Shape shared by most Show methods: CloseAll first, then reparent the shared child before
	/// activating so the recursive activation switches it on too, then Init once the dialog is
	/// active.
	/// </summary>
	public void ShowPause()
	{
		CloseAll();
		m_shared.parent = m_pauseDialog.transform;
		m_pauseDialog.gameObject.SetActiveRecursively(true);
	}

	public void ShowFillSpeedUp()
	{
		CloseAll();
		m_shared.parent = m_fillSpeedUp.transform;
		m_fillSpeedUp.gameObject.SetActiveRecursively(true);
		// FillSpeedUpBarDialog.Init has no body; its cost label is written in its own Awake.
		m_fillSpeedUp.Init();
	}

	public void ShowRefuelDialog(FillHelicopterFuelDialog.HelicopterRefueledCallback callback, GlobeLocationData locationData)
	{
		CloseAll();
		m_shared.parent = m_refuelDialog.transform;
		m_refuelDialog.gameObject.SetActiveRecursively(true);
		m_refuelDialog.Init(callback, locationData);
	}

	/// <summary>
	/// Passes -1 as the infection level; the overload below lets the caller supply a real one.
	/// </summary>
	public void ShowYesNo(string message, string yesLabelString, string noLabelString, YesNoCallback callback)
	{
		CloseAll();
		m_shared.parent = m_yesNo.transform;
		m_yesNo.gameObject.SetActiveRecursively(true);
		m_yesNo.Init(message, yesLabelString, noLabelString, -1.0f, callback);
	}

	public void ShowYesNo(string message, string yesLabelString, string noLabelString, float infectionLevel, YesNoCallback callback)
	{
		CloseAll();
		m_shared.parent = m_yesNo.transform;
		m_yesNo.gameObject.SetActiveRecursively(true);
		m_yesNo.Init(message, yesLabelString, noLabelString, infectionLevel, callback);
	}

	public void ShowHelicopterAssign(string message, GlobeLocationData location, YesNoCallback callback)
	{
		CloseAll();
		m_shared.parent = m_helicopterAssign.transform;
		m_helicopterAssign.gameObject.SetActiveRecursively(true);
		m_helicopterAssign.Init(message, location, callback);
	}

	public void ShowGroundReport(GlobeLocationData location)
	{
		CloseAll();
		m_shared.parent = m_groundReportDialog.transform;
		m_groundReportDialog.gameObject.SetActiveRecursively(true);
		m_groundReportDialog.Init(location);
	}

	public void ShowContinue(string message, string buttonString, ContinueCallback callback)
	{
		CloseAll();
		m_shared.parent = m_continue.transform;
		m_continue.gameObject.SetActiveRecursively(true);
		m_continue.Init(message, buttonString, callback);
	}

	/// <summary>
	/// Unlike the three-argument overload this skips CloseAll, so a dialog already open stays open
	/// beside it. The button label is the fixed text Continue and the callback defaults to null.
	/// </summary>
	public void ShowContinue(string message, ContinueCallback callback = null)
	{
		m_shared.parent = m_continue.transform;
		m_continue.gameObject.SetActiveRecursively(true);
		m_continue.Init(message, "Continue", callback);
	}

	/// <summary>
	/// Character dialogs never take the shared child. If the character dialog was not found this
	/// just closes everything; Init gets an empty goto text and no callback.
	/// </summary>
	public void ShowCharacter(string message, bool tickerText = true, float autoContinueAfterTime = 0f)
	{
		CloseAll();
		if (m_characterDialog != null)
		{
			m_characterDialog.gameObject.SetActiveRecursively(true);
			m_characterDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
		}
	}

	public void ShowCharacterSmall(string message, bool tickerText = true, float autoContinueAfterTime = 0f)
	{
		CloseAll();
		m_characterSmallDialog.gameObject.SetActiveRecursively(true);
		m_characterSmallDialog.Init(message, tickerText, autoContinueAfterTime, string.Empty, null);
	}

	/// <summary>
	/// Same large character dialog, but with a goto label and a callback handed to Init.
	/// </summary>
	public void ShowCharacterGoto(string message, string gotoText, ContinueCallback callback, bool tickerText = true, float autoContinueAfterTime = 0f)
	{
		CloseAll();
		m_characterDialog.gameObject.SetActiveRecursively(true);
		m_characterDialog.Init(message, tickerText, autoContinueAfterTime, gotoText, callback);
	}

	public void ShowConfirmQuitDialog()
	{
		CloseAll();
		m_shared.parent = m_confirmQuitDialog.transform;
		m_confirmQuitDialog.gameObject.SetActiveRecursively(true);
		m_confirmQuitDialog.Init();
	}

	/// <summary>
	/// Closes every dialog, not only the character ones.
	/// </summary>
	public void CloseCharacter()
	{
		CloseAll();
	}

	public void ShowOptions(string message, List<string> options, OptionsCallback callback)
	{
		CloseAll();
		m_shared.parent = m_optionsDialog.transform;
		m_optionsDialog.gameObject.SetActiveRecursively(true);
		m_optionsDialog.Init(message, options, callback);

	}

	public void ShowProtectionMissionDetails( GlobeLocationData locationData )
	{
		CloseAll();
		m_shared.parent = m_protectionMissionDetailsDialog.transform;
		m_protectionMissionDetailsDialog.gameObject.SetActiveRecursively(true);
		m_protectionMissionDetailsDialog.Init(locationData);
	}
	
	public void ShowProtectionMissionSuccess( GlobeLocationData locationData, ContinueCallback callback )
	{
		CloseAll();
		m_shared.parent = m_missionSuccessDialog.transform; 
		m_missionSuccessDialog.gameObject.SetActiveRecursively(true);
		m_missionSuccessDialog.Init(locationData, callback);
	}
	
	public void ShowSideMissionBrief(GlobeLocationData missionLocation, SideMissionDetailsDialog.AcceptMissionCallback callback = null)
	{
		CloseAll();
		m_shared.parent = m_sideMissionBriefDialog.transform;
		m_sideMissionBriefDialog.gameObject.SetActiveRecursively(true);
		m_sideMissionBriefDialog.Init(missionLocation, callback);
	}
	
	/// <summary>
	/// Each opening of help is logged as an analytics event.
	/// </summary>
	public void ShowHelpDialog()
	{
		CloseAll();
		m_helpManager.Open();
		AnalyticsTracker.Instance().LogEvent("HELP DIALOG PRESSED", null);
	}

	/// <summary>
	/// Every frame the overlay pause button is enabled only during a stage that is not a tutorial,
	/// has time remaining and is not on the LocationSearchScreen; with no time left the button is
	/// disabled even mid-stage.
	/// </summary>
	void Update()
	{
		bool bIsStageInProgress = GameStateDataController.Instance().IsStageInProgress() &&
								  !GameStateDataController.Instance().IsTutorial() &&
								  TimeData.Instance().GetTimeRemaining() > 0.0f &&
								  !FrontEndStateController.Instance().IsAtScreen("LocationSearchScreen");

		OverlayPauseButton.Instance().SetButtonEnabled(bIsStageInProgress);
	}
}
