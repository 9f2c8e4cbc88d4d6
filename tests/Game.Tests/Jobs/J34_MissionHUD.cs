/*
 * Builds HUD pieces in the test engine and drives them the way a player would. Small builders make
 * the objective and timer widgets, add named children that carry a given component, and make
 * sliders with their meshes. CreateHud assembles the full older HUD together with the game data,
 * drone, grenade launcher and panels it reads. Touch sends a single finger press, move and release
 * through PlayerControls at a button's screen position. The tests cover the objective and timer,
 * touches on the HUD, health packs, the grenade refill offer and Escape on the map.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J34_MissionHUD : GameTest
{
	private static ObjectiveWidget CreateObjectiveWidget()
	{
		return Create<ObjectiveWidget>("ObjectiveWidget", w =>
		{
			// The label starts with placeholder text so the later empty-text check shows the
			// widget clearing it.
			Child(w.gameObject, "PrimaryLabel").AddComponent<UILabel>().text = "placeholder";
			// The six mode icons are bare children, which the widget finds by name.
			foreach (string icon in new[] { "RescueIcon", "EscortIcon", "RepairIcon", "ZomPodIcon", "ReInforcementIcon", "TutorialIcon" })
			{
				Child(w.gameObject, icon);
			}
		});
	}

	private static MissionTimerWidget CreateTimerWidget()
	{
		// The timer widget's single Label child holds the countdown text.
		return Create<MissionTimerWidget>("MissionTimer", w => Child(w.gameObject, "Label").AddComponent<UILabel>());
	}

	[Fact]
	public void ObjectiveShowsTheModeIconAndTextAndTheTimerCountsDown()
	{
		GameModeTimer timer = Create<GameModeTimer>("Mode");
		timer.SetTime(90.0f);
		timer.StartTimer();
		ObjectiveWidget objective = CreateObjectiveWidget();
		MissionTimerWidget timerWidget = CreateTimerWidget();
		Assert.Equal(string.Empty, objective.GetComponentInChildren<UILabel>().text);

		// REPAIR turns on RepairIcon and leaves RescueIcon off.
		objective.SetIcon(eMode.REPAIR);
		objective.SetPrimaryText("Repair 3 objects");
		Assert.True(objective.transform.Find("RepairIcon").gameObject.active);
		Assert.False(objective.transform.Find("RescueIcon").gameObject.active);
		Assert.Equal("Repair 3 objects", objective.GetComponentInChildren<UILabel>().text);

		// 90 − 31 leaves 59 seconds, so the label begins "00:59:". Only these six characters are
		// compared, which leaves the rest of the text free.
		Run(31.0f, 0.5f);
		Assert.Equal("00:59:", timerWidget.GetComponentInChildren<UILabel>().text.Substring(0, 6));
		timer.StopTimer();
		// After StopTimer, five more seconds still leave "00:59:", so a stopped timer holds its
		// value.
		Run(5.0f, 0.5f);
		Assert.StartsWith("00:59:", timerWidget.GetComponentInChildren<UILabel>().text);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void TimerWidgetHidesItselfInAModeWithoutATimer()
	{
		// No GameModeTimer exists in this scene, and within half a second the widget has switched
		// itself off.
		MissionTimerWidget timerWidget = CreateTimerWidget();
		Run(0.5f);
		Assert.False(timerWidget.gameObject.active);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	/// <summary>
	/// Makes one child per name, each carrying T, so that lookups by name find the part they
	/// expect.
	/// </summary>
	private static void Children<T>(GameObject parent, params string[] names) where T : Component
	{
		foreach (string name in names)
		{
			Child(parent, name).AddComponent<T>();
		}
	}

	/// <summary>
	/// Each name gives two children: "&lt;name&gt;Mesh", with a renderer, a material with a null
	/// shader and a four-vertex, four-UV mesh, and "&lt;name&gt;" itself, whose FrontEndSlider
	/// points at that mesh. For example, "Music" makes "MusicMesh" and "Music".
	/// </summary>
	private static void Sliders(GameObject parent, params string[] names)
	{
		foreach (string name in names)
		{
			GameObject mesh = Child(parent, name + "Mesh");
			mesh.AddComponent<MeshRenderer>().material = new Material((Shader)null);
			mesh.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[4], uv = new Vector2[4] };
			Child(parent, name).AddComponent<FrontEndSlider>().m_sliderMesh = mesh;
		}
	}

	// The older HUD as its prefab holds it (an orthographic camera; buttons, labels, icons and drag icons found by name, the
	// special-weapon bar), the old game data it reads, the pause menu, the map HUD over the map, the upgrade panel, the
	// special-weapon prompts, a drone with sentries in slot 1 and a defectant drone in slot 4, and a soldier with guns, score and grenades
	// (kept hidden aboard the landing chopper when the HUD comes up if squadAboard).
	internal static Camera CreateHud(out LocalPlayer soldier, bool squadAboard = false)
	{
		soldier = CreateMissionScene(eMode.EXTERMINATE);
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<AnalyticsTracker>("Analytics");
		// GameData is filled while inactive so its children exist when it wakes. The inventory
		// gets the MP5 as primary and the G18 as secondary.
		GameObject data = new GameObject("GameData");
		data.active = false;
		data.AddComponent<GameData>();
		Children<PlayerData>(data, "PlayerData");
		Children<CharacterData>(data, "CharacterData");
		Inventory inventory = Child(data, "Inventory").AddComponent<Inventory>();
		inventory.m_primary = Child(data, "MP5").AddComponent<UnlockableEquipment>();
		inventory.m_secondary = Child(data, "G18").AddComponent<UnlockableEquipment>();
		data.active = true;
		AddGuns(soldier.gameObject);
		soldier.gameObject.AddComponent<PlayerScore>();
		GameObject grenade = new GameObject("Grenade");
		// The grenade prefab stays inactive and is registered as "Test/Grenade". The launcher's
		// manager takes it as the template for thrown grenades.
		grenade.active = false;
		grenade.AddComponent<Rigidbody>().isKinematic = true;
		grenade.AddComponent<BounceOnYPlane>();
		grenade.AddComponent<Grenade>().m_explosion = new GameObject("Explosion");
		Engine.RegisterPrefab("Test/Grenade", grenade);
		// The last argument parents the launcher to the soldier, which is where the test finds it
		// with GetComponentInChildren.
		Create<LocalGrenadeLauncher>("GrenadeLauncher", l => l.gameObject.AddComponent<GrenadeManager>().m_grenadePrefab = grenade, soldier.transform);
		GameObject sentry = new GameObject("Sentry");
		sentry.AddComponent<DroneSpecialWeapon>();
		Engine.RegisterPrefab("Test/Sentry", sentry);
		GameObject defectant = new GameObject("Defectant");
		defectant.AddComponent<DroneSpecialWeapon>().m_weaponType = DroneSpecialWeapon.eWeaponType.DEFECTANT_DRONE;
		Engine.RegisterPrefab("Test/Defectant", defectant);
		// Weapons and ammo line up by position: the sentry first with 2, two empty slots, then the
		// defectant with 1. One sentry drop should therefore leave 1.
		Create<Drone>("Drone", d => { d.m_specialWeapons = new[] { sentry, null, null, defectant }; d.m_specialWeaponAmmo = new[] { 2, 0, 0, 1 }; });
		// A one-cell world grid with that cell mapped to block 0.
		WorldGrid.Instance().Create(1, 1);
		WorldGrid.Instance().m_gridToBlockIndex[0, 0] = 0;

		Create<InGameMap>("InGameMap", m => m.gameObject.AddComponent<InGameMapIcons>());
		// With squadAboard the soldier is hidden before the HUD is created, which matches a squad
		// still in the chopper.
		soldier.gameObject.active = !squadAboard;
		Hud hud = Create<Hud>("Hud", h =>
		{
			GameObject go = h.gameObject;
			// Touch uses this orthographic camera to turn button positions into screen points.
			Child(go, "Camera").AddComponent<Camera>().orthographic = true;
			go.AddComponent<HudSpecialWeaponBar>();
			string[] buttons = { "Grenade", "PrimaryWeapon", "SecondaryWeapon", "Extraction", "CharacterUpgrade", "Pause", "Map", "HudInput1", "HudInput2", "SpecialWeaponPane", "SentryGun", "DefectantDrone" };
			GameObject buttonsNode = Child(go, "HudButtons");
			for (int i = 0; i < buttons.Length; i++)
			{
				GameObject button = Child(buttonsNode, buttons[i]);
				// The twelve buttons sit in a row at x = i − 5, from −5 for Grenade to 6 for
				// DefectantDrone, so each has its own screen spot.
				button.transform.position = new Vector3(i - 5, -3, 1);
				button.AddComponent<HudButton>();
			}
			GameObject labels = Child(go, "HudText");
			Children<MeshRenderer>(labels, "MissionTimer", "PrimaryAmmo", "SecondaryAmmo", "LevelValue", "MissionGoalLabel1", "MissionGoalLabel2", "MissionGoalValue1", "MissionGoalValue2", "Special1Ammo", "Special2Ammo", "Special3Ammo", "Special4Ammo");
			// The true argument includes inactive children, so every label gets a SpriteText.
			foreach (MeshRenderer label in labels.GetComponentsInChildren<MeshRenderer>(true))
			{
				label.gameObject.AddComponent<SpriteText>();
			}
			GameObject icons = Child(go, "HudIcons");
			Children<Transform>(icons, "Grenade", "Extraction", "CharacterUpgrade", "SentryGun", "Droid", "MissileDrone", "DefectantDrone");
			Sliders(icons, "HealthBar", "LevelBar");
			Children<Transform>(Child(go, "HudDragIcons"), "Grenade", "SentryGun", "Droid", "MissileDrone", "DefectantDrone");
		});
		Create<PauseMenu>("PauseMenu", p =>
		{
			Children<HudButton>(Child(p.gameObject, "Buttons"), "Back", "Quit", "Restart");
			Sliders(Child(p.gameObject, "Sliders"), "Music", "Sfx");
		});
		Create<InGameMapHud>("InGameMapHud", m => Children<HudButton>(m.gameObject, "ContinueButton"));
		Create<CharacterUpgradePanel>("CharacterUpgradePanel");
		Create<SpecialWeaponTutorial>("SpecialWeaponTutorial", t => Children<Transform>(t.gameObject, "LevelStartPrompt", "FirstUseSentryPrompt", "FirstUseDroidPrompt", "FirstUseMissileDrone", "FirstUseDefectantDrone"));
		// A tenth of a second lets the HUD start before its camera is returned.
		Run(0.1f);
		return hud.GetHUDCamera();
	}

	// A finger pressed on a HUD button and dragged off it, or released on it, through the player controls.
	internal static void Touch(Camera hudCamera, string button, bool dragOff)
	{
		Vector2 on = hudCamera.WorldToScreenPoint(GameObject.Find(button).transform.position);
		// dragOff moves the finger to the fixed screen point (512, 600). Otherwise it is released
		// where it was pressed.
		Vector2 end = dragOff ? new Vector2(512, 600) : on;
		PlayerControls.Instance().BeginTouch(0, on);
		// One 1/30-second step after each phase lets the controls see begin, move and end in
		// separate frames.
		Engine.Step(1.0f / 30.0f);
		PlayerControls.Instance().UpdateTouch(0, end);
		Engine.Step(1.0f / 30.0f);
		PlayerControls.Instance().EndTouch(0, end);
		Engine.Step(1.0f / 30.0f);
	}

	[Fact]
	public void HudTouchesDropSpecialWeaponsThrowGrenadesAndOpenThePauseMenuAndTheMap()
	{
		LocalPlayer soldier;
		Camera hudCamera = CreateHud(out soldier);
		LocalGrenadeLauncher launcher = soldier.GetComponentInChildren<LocalGrenadeLauncher>();
		int grenades = launcher.GetAmmo();

		// a drag from the special-weapon bar has the drone drop a sentry: one less in its slot
		Touch(hudCamera, "HudButtons/SentryGun", true);
		Assert.Equal(1, Drone.Instance().GetSpecialWeaponAmmo(1));

		// a drag from the grenade button throws a grenade
		Touch(hudCamera, "HudButtons/Grenade", true);
		Assert.Equal(grenades - 1, launcher.GetAmmo());
		// The thrown grenade is still out a frame later, so not all grenades have exploded.
		Assert.False(launcher.HaveAllGrenadesExploded());

		// the map button opens the map, the pause button the pause menu
		Touch(hudCamera, "HudButtons/Map", false);
		Assert.True(InGameMapHud.Instance().IsShowing());
		Assert.True(InGameMap.Instance().IsShowing());
		InGameMapHud.Instance().Exit();
		Touch(hudCamera, "HudButtons/Pause", false);
		Assert.True(PauseMenu.Instance().IsPaused());
		// Pausing also sets Time.timeScale to 0.
		Assert.Equal(0.0f, Time.timeScale);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// The HUD comes up while the squad is still aboard the chopper: it waits quietly, then shows the soldier's ammo once he steps out
	[Fact]
	public void HudWaitsForTheSquadToLandThenShowsItsAmmo()
	{
		LocalPlayer soldier;
		CreateHud(out soldier, true);
		Run(0.5f);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));

		// Reactivating the soldier stands in for stepping out of the chopper, and a tenth of a
		// second lets the HUD notice.
		soldier.gameObject.active = true;
		Run(0.1f);
		PlayerGunManager guns = soldier.GetComponent<PlayerGunManager>();
		// The ammo label reads primary ammo, a slash, then spare ammo.
		Assert.Equal(guns.GetPrimaryAmmo() + "/" + guns.GetPrimarySpareAmmo(), GameObject.Find("Hud/HudText/PrimaryAmmo").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void HealthPackTapHealsOnlyWhileThereArePacks()
	{
		LocalPlayer soldier = CreateMissionScene(eMode.EXTERMINATE);
		Create<InAppPurchaseParams>("InAppPurchaseParams");
		HealthPackWidget widget = Create<HealthPackWidget>("HealthPack", w =>
		{
			Children<UILabel>(w.gameObject, "NumLabel");
			Children<Transform>(w.gameObject, "FirstAid_Available", "FirstAid_Inactive");
			Children<UILabel>(Child(w.gameObject, "GoldButton"), "Cost");
		});
		PlayerData15 data = PlayerData15.Instance();
		// The packs are drained first so the first tap finds none and leaves health at 0.4.
		while (data.GetNumHealthPacks() > 0)
		{
			data.SpendHealthPack();
		}
		Health health = soldier.GetComponent<Health>();
		health.SetHealth(0.4f);

		widget.SendMessage("OnClick");
		Assert.Equal(0.4f, health.GetHealth());
		data.AddHealthPacks(1);
		widget.SendMessage("OnClick");
		// With one pack, a tap restores full health (1.0) and uses the pack up.
		Assert.Equal(1.0f, health.GetHealth());
		Assert.Equal(0, data.GetNumHealthPacks());
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// A squad that lands with no grenades at all is offered the gold refill straight away
	[Fact]
	public void GrenadeRefillIsOfferedToASquadThatLandsWithoutGrenades()
	{
		// The callback puts a launcher with 0 ammo under the soldier while the scene is built, so
		// the squad lands without grenades.
		CreateMissionScene(eMode.EXTERMINATE, s => Create<LocalGrenadeLauncher>("GrenadeLauncher", l => l.SetAmmo(0), s.transform));
		Create<CalbemexParams>("CalbemexParams");
		GrenadeWidget widget = Create<GrenadeWidget>("Grenades", w =>
		{
			Children<UILabel>(w.gameObject, "AmmoLabel");
			Children<UILabel>(Child(w.gameObject, "GoldButton"), "Cost");
		});
		Run(0.1f);
		Assert.True(widget.transform.Find("GoldButton").gameObject.active, "the gold refill button stays hidden");
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void EscapeClosesTheOpenMapAndTheGameRunsOn()
	{
		CreateMissionScene(eMode.EXTERMINATE);
		CreateTutorialHud();
		Create<InGameGoldIAPDialog>("GoldDialog", d => Children<UILabel>(d.gameObject, "MessageLabel"));
		Create<InGameMap>("InGameMap", m => m.gameObject.AddComponent<InGameMapIcons>());
		HUDPanelController.Instance().SendMessage("OnMapOpenClicked");
		Run(0.1f);
		// Opening the map stops time.
		Assert.Equal(0.0f, Time.timeScale);

		// Escape is held for one frame, then released.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step(1.0f / 30.0f);
		Input.SetKey(KeyCode.Escape, false);
		Run(0.1f);
		Assert.False(InGameMap.Instance().IsShowing());
		Assert.Equal(1.0f, Time.timeScale);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
