// The front end's dialog layer the tests share: DialogManager with the dialogs its Start finds, the help popup,
// and the singletons they read (made only when the test has not made them already).
using UnityEngine;
using static GameTests.GameTest;

namespace GameTests;

/// <summary>
/// Each builder lets its components wake only once their fields and children exist, either through
/// Create's setup or by holding a root inactive until its parts are added and switching it on last.
/// </summary>
internal static class FrontEndScene
{
	// GlobeHelicopterRenderer with the model it puts on the globe for each helicopter: animation, sound, the collider tapped.
	public static GlobeHelicopterRenderer CreateHelicopterRenderer()
	{
		GameObject model = new GameObject("Helicopter01");
		// Held inactive while its components are added and the prefab is registered, then switched
		// on before the renderer is made.
		model.active = false;
		HelicopterMapObject helicopter = model.AddComponent<HelicopterMapObject>();
		helicopter.m_animatedChild = model.AddComponent<Animation>();
		helicopter.m_attackGameObjects = new GameObject[0];
		helicopter.m_chopperSound = model.AddComponent<GlobeAudioClip>();
		model.AddComponent<SphereCollider>();
		// Registered under this resource path before the renderer is created, so the model is
		// there as a prefab when the renderer wakes.
		Engine.RegisterPrefab("Frontend15/HelicopterModels/Helicopter01", model);
		model.active = true;
		return Create<GlobeHelicopterRenderer>("Helicopters");
	}

	// The outpost's screen with the children its Awake finds and the lines it draws.
	public static FrontEndScreen CreateOutPostControlScreen()
	{
		return Create<FrontEndScreen>("OutPostControlScreen", s =>
		{
			foreach (string child in new[] { "ReturnToBaseButton", "StartMissionButton", "SelectDestinationLabel" })
			{
				Child(s.gameObject, child);
			}
			Child(s.gameObject, "SquadName").AddComponent<UILabel>();
			HelicopterLineRenderer lines = s.gameObject.AddComponent<HelicopterLineRenderer>();
			lines.m_outpostMaterialPrefab = new Material(Shader.Find("Lines"));
			lines.m_destinationMaterialPrefab = new Material(Shader.Find("Lines"));
			// OutPostControlScreen goes on last in setup, after its children and the line
			// renderer, so they exist when the object is switched on.
			s.gameObject.AddComponent<OutPostControlScreen>();
		});
	}

	/// <summary>
	/// The singletons are made first, so they exist before DialogManager wakes; the dialog tree is
	/// then built in its setup, while the manager's object is still inactive.
	/// </summary>
	public static DialogManager CreateDialogManager()
	{
		if (GameStateDataController.Instance() == null)
		{
			Create<GameStateDataController>("GameStateDataController");
		}
		if (CalbemexParams.Instance() == null)
		{
			Create<CalbemexParams>("CalbemexParams");
		}
		if (TimeData.Instance() == null)
		{
			Create<TimeData>("TimeData");
		}
		if (R2TimeSync.Instance() == null)
		{
			// R2TimeSync alone is made with enabled set to false inside its setup, so it is
			// already off when its object is switched on.
			Create<R2TimeSync>("R2TimeSync", s => s.enabled = false);
		}
		if (FETimeManager.Instance() == null)
		{
			Create<FETimeManager>("FETimeManager");
		}
		if (OverlayPauseButton.Instance() == null)
		{
			Create<OverlayPauseButton>("OverlayPauseButton");
		}
		return Create<DialogManager>("DialogManager", d =>
		{
			GameObject root = d.gameObject;
			// Dialog returns the dialog's own object, so extra children can hang straight off it;
			// here an InfectionLevel slider sits beside the YesNo MessageLabel.
			Child(Dialog<YesNoDialog>(root, "YesNo", "MessageLabel"), "InfectionLevel").AddComponent<UISlider>();
			Dialog<FillSpeedUpBarDialog>(root, "FillSpeedUp", "ZomberriesLabel");
			Dialog<FillHelicopterFuelDialog>(root, "Refuel", "ZomberriesLabel");
			Dialog<ContinueDialog>(root, "Continue", "MessageLabel");
			GameObject options = Dialog<OptionsDialog>(root, "Options", "MessageLabel");
			GameObject button = Child(options, "OptionButtonPrefab");
			button.AddComponent<UIButtonMessage>().target = options;
			Child(button, "Label").AddComponent<UILabel>();
			GameObject success = Dialog<ProtectMissionSuccessDialog>(root, "ProtectSuccess", "LocationLabel");
			Child(success, "Unlock_Item");
			foreach (string name in new[] { "PointsLabel", "CreditsLabel", "ResearchLabel", "R2Label" })
			{
				// Each number label carries a UILabel and a UILabelNumberTicker on one child.
				Child(success, name).AddComponent<UILabel>().gameObject.AddComponent<UILabelNumberTicker>();
			}
			Child(Dialog<ProtectionMissionDetailsDialog>(root, "ProtectDetails", "TimeLabel", "LocationLabel", "ResearchLabel", "PointsLabel", "CreditsLabel", "R2Label", "BriefingLabel"), "Unlock_Item");
			GameObject brief = Dialog<SideMissionDetailsDialog>(root, "SideMissionBrief", "TimeLabel", "LocationLabel", "BriefingLabel");
			Child(brief, "CanAcceptState");
			Child(brief, "ViewOnlyState");
			// Rewards sits under the side mission brief, not under the root, with its three reward
			// labels.
			Dialog<MissionRewardsDetailsWidget>(brief, "Rewards", "CreditsLabel", "ResearchLabel", "R2Label");
			foreach (string name in new[] { "Character", "CharacterSmall" })
			{
				GameObject character = Dialog<CharacterDialog>(root, name, "MessageLabel");
				Child(character, "ContinueButton");
				Child(Child(character, "GotoButton"), "Label").AddComponent<UILabel>();
			}
			Child(Dialog<PauseDialog>(root, "Pause"), "QuitCampainButton");
			// The array is filled first, which makes both HelicopterAssign and GroundReport; the
			// loop then gives each the same Report widget with an InfectionLevel slider.
			foreach (GameObject report in new[] { Dialog<HelicopterAssignDialog>(root, "HelicopterAssign", "MessageLabel"), Dialog<GroundReportDialog>(root, "GroundReport") })
			{
				Child(Dialog<GroundReportWidget>(report, "Report", "ReportLabel", "LocationLabel"), "InfectionLevel").AddComponent<UISlider>();
			}
			Dialog<ConfirmQuitDialog>(root, "ConfirmQuit", "MessageLabel");
			Child(root, "Shared");
			// NoButton is passed as a label name, so it gets a UILabel on itself, while
			// YesButton's UILabel sits on a Label child.
			GameObject help = Dialog<HelpManager>(root, "Help", "MessageLabel", "NoButton");
			help.AddComponent<UIPanel>();
			Child(help, "Collision").AddComponent<BoxCollider>();
			Child(help, "Line").AddComponent<LineRenderer>();
			Child(Child(help, "YesButton"), "Label").AddComponent<UILabel>();
		});
	}

	// A child holding T, with a child UILabel under each name given.
	static GameObject Dialog<T>(GameObject parent, string name, params string[] labels) where T : Component
	{
		GameObject go = Child(parent, name);
		foreach (string label in labels)
		{
			Child(go, label).AddComponent<UILabel>();
		}
		// T goes on only after its label children exist, so anything it looks up in them when
		// added is already in place.
		go.AddComponent<T>();
		return go;
	}

	// The IAP dialogs' GameCurrencyController with the dialogs it finds when it wakes.
	public static void CreateGameCurrency()
	{
		GameObject iap = new GameObject("GameCurrency");
		iap.active = false;
		// AddComponent returns the ConfirmIAPDialog, so .gameObject leads back to the ConfirmIAP
		// child, which then gets the MessageLabel.
		Child(Child(iap, "ConfirmIAP").AddComponent<ConfirmIAPDialog>().gameObject, "MessageLabel").AddComponent<UILabel>();
		GameObject dialog = Child(iap, "IAPDialog");
		dialog.AddComponent<IAPDialog>();
		Child(dialog, "Grid").AddComponent<SRUIGrid>();
		Child(dialog, "EarnButton");
		Child(iap, "Shared");
		Child(iap, "GoldSuccess");
		Child(iap, "OfferWall");
		iap.AddComponent<GameCurrencyController>();
		// Switched on only after GameCurrencyController is added, so every dialog it finds already
		// exists when it wakes.
		iap.active = true;
	}

	// The soldier prefab the roster copies: SoldierData and its five stats (four levels, 1000 to 3000 XP an upgrade).
	public static GameObject CreateSoldierPrefab()
	{
		GameObject soldier = new GameObject("Soldier");
		soldier.active = false;
		soldier.AddComponent<SoldierData>();
		for (int i = 0; i < 5; ++i)
		{
			// Each of 0 to 4 is cast to eSoldierStat; the child is named by that value's ToString
			// and its stat is given the same type.
			SoldierStat stat = Child(soldier, ((eSoldierStat)i).ToString()).AddComponent<SoldierStat>();
			stat.m_type = (eSoldierStat)i;
			stat.m_xpToUpgrade.m_maxX = 4;
			stat.m_xpToUpgrade.m_minY = 1000;
			stat.m_xpToUpgrade.m_maxY = 3000;
		}
		// Registered under Test/Soldier while still inactive, then switched on and returned.
		Engine.RegisterPrefab("Test/Soldier", soldier);
		soldier.active = true;
		return soldier;
	}
}
