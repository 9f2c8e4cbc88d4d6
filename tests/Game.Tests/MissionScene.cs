// The mission scene the modes' tests share: data objects, HUD, the grid's spawn room with its extraction area,
// one soldier, and the set pieces the modes load from Resources.
using UnityEngine;
using static GameTests.GameTest;

namespace GameTests;

/// <summary>
/// Builds the shared scene parts with GameTest's Create, Child and Engine helpers, imported
/// statically. Each method adds objects to the current scene and returns the part its caller works
/// with.
/// </summary>
static class MissionScene
{
	// A prefab made of a root and a child holding T (the set pieces and characters the modes load from Resources).
	public static T Prefab<T>(string path, System.Action<T> setup = null) where T : Component
	{
		// The root stays inactive while the child component is added and setup runs, and it is
		// activated only after registration. Callers get the component on the "Piece" child, not
		// the root.
		GameObject root = new GameObject(path);
		root.active = false;
		T component = Child(root, "Piece").AddComponent<T>();
		if (setup != null)
		{
			setup(component);
		}
		Engine.RegisterPrefab(path, root);
		root.active = true;
		return component;
	}

	// The mission scene the mode touches: data objects, HUD, the grid's spawn room with its extraction area, one soldier, set pieces
	// (the soldier given what soldierSetup adds before the squad takes him on).
	public static LocalPlayer CreateMissionScene(eMode mode, System.Action<LocalPlayer> soldierSetup = null)
	{
		// Both mission signals are registered with the globe-location signature before any of the
		// objects below are created.
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnMissionCancelled", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		Create<LayerManager>("LayerManager");
		Create<PlayerPreferences>("PlayerPreferences");
		Create<DifficultySettings>("DifficultySettings");
		Create<PlayerScore>("PlayerScore");
		// The LevelSpec sits on the CurrentMissionSetup object and is fetched back through
		// GetLevelSpec; the mode and a single civilian are set on it.
		LevelSpec level = Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>()).GetLevelSpec();
		level.m_ModeType = mode;
		level.m_numCivilians = 1;
		Create<FlowController>("FlowController");
		// CurrentMissionResults is kept across level loads.
		DontDestroy(Create<CurrentMissionResults>("CurrentMissionResults"));
		// SendMessage runs the OnResetProfile handlers of PlayerData15's components once, right
		// after creation.
		Create<PlayerData15>("PlayerData15").SendMessage("OnResetProfile");
		Create<HelicopterDataController>("HelicopterDataController");
		Create<InGameProgressionData>("InGameProgressionData");
		Create<StatsData>("StatsData");
		Create<AudioManager>("AudioManager");
		Create<MusicManager>("MusicManager");
		Create<InGameCamera>("InGameCamera", c => c.gameObject.AddComponent<InterpToNewTargetCamera>());
		Create<PlayerCamera>("PlayerCamera", c => c.enabled = false);
		// The objective HUD stays inactive until its label, its six icon children and the
		// ObjectiveWidget are all in place.
		GameObject hud = new GameObject("Objective");
		hud.active = false;
		Child(hud, "PrimaryLabel").AddComponent<UILabel>();
		foreach (string icon in new[] { "RescueIcon", "EscortIcon", "RepairIcon", "ZomPodIcon", "ReInforcementIcon", "TutorialIcon" })
		{
			Child(hud, icon);
		}
		hud.AddComponent<ObjectiveWidget>();
		hud.active = true;
		GameObject hint = new GameObject("HintBar");
		hint.active = false;
		// The hint bar gets its SmallPopUpAnim clip, 1.0 s long via Clips, before its label and
		// HintBar are added.
		Clips(hint.AddComponent<Animation>(), "SmallPopUpAnim");
		Child(hint, "Label").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		hint.AddComponent<HintBar>();
		hint.active = true;
		GameObject messages = new GameObject("Messages");
		messages.active = false;
		// Three message nodes, each with a MeshRenderer and a SpriteText, followed by the font
		// material registered under its Resources path.
		foreach (string node in new[] { "PrimaryMessage", "SecondaryMessage", "TertiaryMessage" })
		{
			GameObject text = Child(messages, node);
			text.AddComponent<MeshRenderer>();
			text.AddComponent<SpriteText>();
		}
		Engine.RegisterPrefab("Fonts/English/HUDMessage_Font_with_z", new Material((Shader)null));
		messages.AddComponent<MessageManager2d>();
		messages.active = true;

		Engine.RegisterPrefab("Helicopters/Osprey", new GameObject("Osprey"));
		Prefab<OspreyDropOff>("IntroOutro/LandingOsprey", d => d.m_cameras = new[] { new GameObject("DropCamera") });
		// The landing and outro Ospreys are built through Prefab; the outro gets 1.0 s landing and
		// take-off clips.
		Prefab<OspreyPickup>("IntroOutro/OutroOsprey", p => Clips(p.gameObject.AddComponent<Animation>(), "Outro_Landing", "Outro_TakeOff"));

		WorldGrid grid = Create<WorldGrid>("WorldGrid");
		GameObject spawnRoom = Child(grid.gameObject, "SpawnRoom");
		Child(spawnRoom, "SpawnPoint").AddComponent<PlayerSpawnPoint>().transform.position = new Vector3(0, 0, 20);
		GameObject area = Child(spawnRoom, "ExtractionArea");
		// The extraction area sits at (0, 0, 20), like the spawn point and the soldier. Its 10 x 4
		// x 10 trigger box spans x -5..5, y -2..2 and z 15..25, so the soldier starts inside it.
		area.transform.position = new Vector3(0, 0, 20);
		area.AddComponent<BoxCollider>().isTrigger = true;
		((BoxCollider)area.collider).size = new Vector3(10, 4, 10);
		area.AddComponent<ExtractionArea>();
		// The room is inactive while its WorldGridBlock is added and pointed at a
		// WorldGridBlockSpec on the same object.
		spawnRoom.active = false;
		spawnRoom.AddComponent<WorldGridBlock>().m_spec = spawnRoom.AddComponent<WorldGridBlockSpec>();
		spawnRoom.active = true;
		// Registered as the grid's only player spawn block.
		grid.m_playerSpawnBlocks.Add(spawnRoom.GetComponent<WorldGridBlock>());

		GameObject squad = new GameObject("Squad");
		squad.AddComponent<PlayerControls>();
		squad.AddComponent<SelectedTargetRotaryList>();
		LocalSoldierController soldiers = squad.AddComponent<LocalSoldierController>();
		LocalPlayer soldier = Create<LocalPlayer>("Soldier", p =>
		{
			p.gameObject.AddComponent<Health>();
			p.gameObject.AddComponent<PlayerState>();
			p.gameObject.AddComponent<CanBeAttackedByEnemy>();
			p.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			p.gameObject.AddComponent<CapsuleCollider>();
			p.gameObject.layer = LayerMask.NameToLayer("Player");
		}, squad.transform);
		soldier.transform.position = new Vector3(0, 0, 20);
		// soldierSetup runs before AddSoldier, so whatever it adds is already on the soldier when
		// the squad takes him on.
		if (soldierSetup != null)
		{
			soldierSetup(soldier);
		}
		soldiers.AddSoldier(soldier);
		return soldier;
	}

	// The HUD's panels with the tutorial movies' widget (its prefabs named by field) and the boss's help pop-up.
	public static TutorialWidget CreateTutorialHud()
	{
		// Assigned inside the Create callback so the widget can be returned.
		TutorialWidget tutorials = null;
		Create<HUDPanelController>("HUD", h =>
		{
			foreach (string panel in new[] { "GamePanel", "PausePanel", "MapPanel", "TutorialPanel" })
			{
				Child(h.gameObject, panel).AddComponent<UIPanel>();
			}
			Child(h.gameObject, "RevivePanel").AddComponent<RevivePanel>();
			Child(h.gameObject, "QuitDialog").AddComponent<ConfirmQuitDialog>();
			// The TutorialWidget goes on the TutorialPanel child, found by the name given in the
			// loop above.
			tutorials = h.transform.Find("TutorialPanel").gameObject.AddComponent<TutorialWidget>();
			tutorials.m_movementPrefab = new GameObject("MovementTutorial");
			tutorials.m_targetingPrefab = new GameObject("TargetingTutorial");
			tutorials.m_movingTargetingPrefab = new GameObject("MovingTargetingTutorial");
		});
		GameObject popup = new GameObject("HudHelpPopUp");
		popup.active = false;
		popup.AddComponent<Animation>().clip = new AnimationClip { name = "FadeUp", length = 0.5f };
		// The help text is set to animate even while the game is paused.
		Child(popup, "HelpText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>().m_animateWhenPaused = true;
		popup.AddComponent<HudHelpPopUp>();
		popup.active = true;
		return tutorials;
	}

	public static void Clips(Animation animation, params string[] names)
	{
		foreach (string name in names)
		{
			// Each name gets its own 1.0 s clip.
			animation.AddClip(new AnimationClip { length = 1.0f }, name);
		}
	}

	// A pooled zombie as its prefab holds it (body, health, steering, the animated model with its death, the sight cone), for an EnemySpawnPool.
	public static GameObject PooledZombie(int i)
	{
		// The index only makes the zombie names distinct; the caller gets the GameObject, not the
		// ZombieEnemy.
		return Create<ZombieEnemy>("Zombie" + i, z =>
		{
			GameObject go = z.gameObject;
			go.layer = LayerMask.NameToLayer("Enemy");
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<SphereCollider>().radius = 0.5f;
			go.AddComponent<Health>();
			go.AddComponent<CanBeShotByPlayer>();
			go.AddComponent<CanBeAttackedByEnemy>();
			go.AddComponent<CharacterSteering>();
			go.AddComponent<Enemy>();
			Animation model = Child(go, "Model").AddComponent<Animation>();
			Clips(model, "Idle1", "Idle2", "Idle3", "walk", "run", "run_fast", "Attack1", "Attack2", "hit reaction1", "hit reaction2", "hit reaction3", "die");
			// DeathBehaviour sits on the model, with the model's Animation as its animated child
			// and the zombie root as its owner.
			DeathBehaviour death = model.gameObject.AddComponent<DeathBehaviour>();
			death.m_animatedChild = model;
			death.m_owner = go;
			Child(go, "Sight").AddComponent<EnemySight>().m_distance = 20.0f;
		}).gameObject;
	}

	// The soldier's primary (MP5) and secondary (pistol) guns, each ammo set up as given.
	public static void AddGuns(GameObject soldier, System.Action<GunAmmo> setup = null)
	{
		// Both guns get a PlayerGunBase and a GunAmmo, and setup runs once for each ammo, so twice
		// per call.
		foreach (string name in new[] { "Primary", "Secondary" })
		{
			GameObject gun = Child(soldier, name);
			gun.AddComponent<PlayerGunBase>();
			GunAmmo ammo = gun.AddComponent<GunAmmo>();
			if (setup != null)
			{
				setup(ammo);
			}
		}
		// The manager is added after both gun children exist and finds them by their names.
		PlayerGunManager guns = soldier.AddComponent<PlayerGunManager>();
		guns.SetPrimary(soldier.transform.Find("Primary").gameObject, "MP5");
		guns.SetSecondary(soldier.transform.Find("Secondary").gameObject, "Pistol");
	}

	public static void DontDestroy(Component c)
	{
		Object.DontDestroyOnLoad(c.gameObject);
	}

	// The parts the Civilian prefab holds beside the Civilian.
	public static void AddCharacterParts(GameObject go)
	{
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<CharacterSteering>();
		go.AddComponent<CharacterFollowObject>().m_followObjectDistance = 2.0f;
		go.AddComponent<AutoUpdateCharacterSteering>();
		go.AddComponent<Health>();
		go.AddComponent<CanBeAttackedByEnemy>();
		go.AddComponent<CanOpenDoors>();
		// The model's clips are 1.0 s each, for waving, running, idling, crouch-fixing and the two
		// death directions.
		Clips(Child(go, "Model").AddComponent<Animation>(), "Waving", "Run (no gun)", "Idle 1 (no gun)", "Idle 2 (no gun)", "Crouch Fixing", "Die forward", "Die backwards");
	}
}
