using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J22_StartMission : GameTest
{
	// The mission data object of ExtractionData15: the spec controller with one spec per mode, the setup with its level spec.
	private static CurrentMissionSetup CreateMissionData(EnemySpec zombie, EnemySpec bull)
	{
		MissionSpecController controller = Create<MissionSpecController>("MissionSpecs");
		// One spec per mode, so GetSpecForMode finds each mode the tests start.
		foreach (eMode mode in new[] { eMode.REPAIR, eMode.EXTERMINATE, eMode.BOSS })
		{
			MissionSpec spec = Create<MissionSpec>(mode.ToString(), s =>
			{
				s.m_mode = mode;
				// The zombie covers levels 0 to 10 and the bull 15 to 24, so the progression level
				// decides which enemies a mission gets. The spawn list covers 0 to 24, so it
				// always holds the zombie.
				s.m_enemies = new[] { Progression(zombie, 0, 10), Progression(bull, 15, 24) };
				s.m_spawnEnemies = new[] { Progression(zombie, 0, 24) };
			}, controller.transform);
		}
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		Create<InGameProgressionData>("Progression");
		// With difficulty 0.5 the coverage is expected to scale by 1.5, midway between these
		// bounds of 1 and 2.
		Create<DifficultySettings>("Difficulty", d => { d.m_enemyCoverage.m_minY = 1.0f; d.m_enemyCoverage.m_maxY = 2.0f; });
		GameObject go = new GameObject("CurrentMission");
		go.AddComponent<LevelSpec>();
		return go.AddComponent<CurrentMissionSetup>();
	}

	private static EnemyProgressionSpec Progression(EnemySpec enemy, float minLevel, float maxLevel)
	{
		return Create<EnemyProgressionSpec>(enemy.name, p =>
		{
			p.m_enemySpec = enemy;
			p.m_maxCoverage = new FloatCurveProgression(0.1f, 0.5f, minLevel, maxLevel);
		});
	}

	[Fact]
	public void InitBuildsTheLevelSpecForTheChosenModeAndLocale()
	{
		EnemySpec zombie = Create<EnemySpec>("Zombie");
		EnemySpec bull = Create<EnemySpec>("Bull");
		CurrentMissionSetup setup = CreateMissionData(zombie, bull);
		Run(0.1f);

		MissionSpecController specs = MissionSpecController.Instance();
		Assert.Equal(eMode.REPAIR, specs.GetSpecForMode(eMode.REPAIR).m_mode);
		InGameProgressionData.Instance().DebugSetProgression(0, 0.5f, false);
		setup.SetEnemyProgression(0.0f, 24.0f);
		// 0.25 of the 0 to 24 enemy progression range gives level 6. The 0.5 difficulty comes from
		// the debug progression set above.
		setup.Init(3, 1, eLocale.SWAMP, eMode.REPAIR, eTimeOfDay.NIGHT, specs.GetSpecForMode(eMode.REPAIR), 0.25f, null, null);

		LevelSpec level = setup.GetLevelSpec();
		Assert.Equal("SwampLevelRepair", level.m_localeName);
		Assert.Equal(eMode.REPAIR, level.m_ModeType);
		Assert.Equal(6.0f, level.m_progressionLevel);
		Assert.Equal(0.5f, level.m_difficultyScale);
		Assert.Equal(400, level.m_gridRows);
		// only the zombie's progression range holds level 6; the spawn list keeps it too
		Assert.Single(level.m_enemies);
		Assert.Same(zombie, level.m_enemies[0].m_enemySpec);
		Assert.Single(level.m_spawnEnemies);
		Assert.True(level.m_numPodsToSpawn >= 3);
		// Coverage never drops below 0.05, whatever the mode's curve returns.
		float coverage = Mathf.Max(0.05f, specs.GetSpecForMode(eMode.REPAIR).m_enemyCoverage.Evaluate(6.0f));
		Assert.Equal(coverage * 1.5f, level.m_enemyCoverage, 4);

		// a night exterminate mission in the city goes to the night scene, hardcore pays less per kill
		InGameProgressionData.Instance().DebugSetProgression(0, 1.0f, true);
		// A value of 1.0 gives level 24, which lies inside the bull's 15 to 24 range and outside
		// the zombie's 0 to 10.
		setup.Init(3, 1, eLocale.CITY, eMode.EXTERMINATE, eTimeOfDay.NIGHT, specs.GetSpecForMode(eMode.EXTERMINATE), 1.0f, null, null);
		Assert.Equal("City", level.m_localeName);
		Assert.Equal(eMode.EXTERMINATE, level.m_ModeType);
		Assert.Single(level.m_enemies);
		Assert.Same(bull, level.m_enemies[0].m_enemySpec);
		// Hardcore divides the 200 per kill by 1.5 and floors it, giving 133.
		Assert.Equal(Mathf.FloorToInt(200 / 1.5f), level.m_moneyForNeutralization);
		// A failure inside the game code is logged rather than thrown, so the log is checked too.
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
	// A prefab registered under its Resources path: a root holding T, built inactive so it doesn't wake.
	private static GameObject Asset(string path, System.Action<GameObject> setup = null)
	{
		// The name is the last path segment, so "SpecialWeapons/Drone" spawns as "Drone(Clone)".
		// The lookups by name below rely on this.
		GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		root.active = false;
		if (setup != null)
		{
			setup(root);
		}
		Engine.RegisterPrefab(path, root);
		// The prefab is registered before it is switched back on.
		root.active = true;
		return root;
	}

	// What LevelBootup15 and SoldierCreator load: the soldier (LocalPlayer prefab with its GunBone), a model, the MP5
	// (equipment, stats and gun), the grenade launcher, the squad controller and the plain prefabs (camera, drone, HUD).
	private static void CreateSoldierAssets()
	{
		Asset("Gameplay/LocalPlayer", p =>
		{
			p.layer = LayerMask.NameToLayer("Player");
			p.AddComponent<Rigidbody>().isKinematic = true;
			p.AddComponent<CapsuleCollider>();
			p.AddComponent<PlayerState>();
			p.AddComponent<Health>();
			p.AddComponent<CanBeAttackedByEnemy>();
			p.AddComponent<CanBeDamagedByExplosion>();
			p.AddComponent<Player>();
			p.AddComponent<LocalPlayer>();
			p.AddComponent<LocalPlayerMovement>();
			p.AddComponent<LocalPlayerMelee>();
			p.AddComponent<PlayerAnimator>().m_animationSets = new[] { new PlayerAnimator.AnimationSet(), new PlayerAnimator.AnimationSet() };
			p.AddComponent<PlayerGunManager>();
		});
		// The gun hangs from Hand/GunBone, whose animation carries the two clips named here.
		GameObject model = Asset("Test/Model", m => Clips(Child(Child(m, "Hand"), "GunBone").AddComponent<Animation>(), "Standing firing 1", "Idle 1 (gun down)"));
		Asset("Gameplay/SoldierCreator", c => c.AddComponent<SoldierCreator>().m_character1Prefabs = new[] { model });
		Asset("Extraction15/Management/LocalPlayerController", c =>
		{
			c.AddComponent<PlayerControls>();
			c.AddComponent<SelectedTargetRotaryList>();
			c.AddComponent<LocalSoldierController>();
		});
		// The database stays inactive until the MP5 and its five stat children are in place.
		GameObject db = new GameObject("EquipmentDatabase");
		db.active = false;
		db.AddComponent<EquipmentDatabase>();
		GameObject mp5 = Child(db, "MP5");
		mp5.AddComponent<Equipment>().m_niceName = "MP5";
		foreach (string stat in new[] { "Accuracy", "Ammo", "Damage", "Firerate", "Range" })
		{
			Child(mp5, stat).AddComponent<EquipmentStat>();
		}
		mp5.AddComponent<GunStats>();
		db.active = true;
		GameObject bullet = Asset("Test/Bullet", b => { b.AddComponent<LineRenderer>(); b.AddComponent<Bullet>(); });
		Asset("Weapons/MP5", g =>
		{
			g.AddComponent<AutomaticGunSpec>();
			g.AddComponent<AudioSource>();
			g.AddComponent<LocalAutomaticGun>();
			Child(g, "Muzzle").AddComponent<Animation>().gameObject.AddComponent<Muzzle>();
			Child(g, "Bullets").AddComponent<BulletManager>().m_bulletPrefab = bullet;
		});
		GameObject explosion = Asset("Test/Explosion");
		GameObject grenade = Asset("Test/Grenade", g =>
		{
			g.AddComponent<SphereCollider>().radius = 0.1f;
			g.AddComponent<Rigidbody>().isKinematic = true;
			g.AddComponent<BounceOnYPlane>();
			g.AddComponent<Grenade>().m_explosion = explosion;
		});
		Asset("Weapons/GrenadeLauncher", l => { l.AddComponent<GrenadeManager>().m_grenadePrefab = grenade; l.AddComponent<LocalGrenadeLauncher>(); });
		// These prefabs carry no components; the bootup only needs them to exist under these
		// paths.
		foreach (string path in new[] { "Gameplay/AudioManager", "Gameplay/CameraManager_iphone", "Gameplay/PlayerCamera", "Gameplay/PickupController", "SpecialWeapons/Drone", "Extraction15/UI/HUD15" })
		{
			Asset(path);
		}
	}

	// A block the locale scene holds under its LevelCreator: 3 x 3 grid spaces; each exit is the middle space of row 0 (opens
	// south) or row 2 (north).
	private static List<WorldGridBlock> Block(LevelCreator creator, string name, params int[] exitRows)
	{
		WorldGridBlockSpec spec = Child(creator.gameObject, name).AddComponent<WorldGridBlockSpec>();
		// i % 3 gives the column and i / 3 the row; for example, i = 5 is column 2, row 1.
		for (int i = 0; i < 9; ++i)
		{
			spec.m_gridSpaceBlocks.Add(new Coords(i % 3, i / 3));
		}
		foreach (int row in exitRows)
		{
			spec.m_exitCoords.Add(new ExitCoords { m_Coords = new Coords(1, row) });
		}
		spec.gameObject.AddComponent<WorldGridBlock>().m_spec = spec;
		// A one-block list, the form the creator's block fields take.
		return new List<WorldGridBlock> { spec.GetComponent<WorldGridBlock>() };
	}

	// A rescue mission of two soldiers booting up: the bootup waits for the locale scene it asked for.
	private static LevelBootup15 StartRescueBootup()
	{
		// Removes the soldier that CreateMissionScene built, together with its parent, so the
		// squad counted later is the bootup's own.
		Object.Destroy(CreateMissionScene(eMode.RESCUE).transform.parent.gameObject);
		Create<AnalyticsTracker>("Analytics", null, Create<ProfileManager>("ProfileManager", p => p.enabled = false).transform);
		CreateSoldierAssets();
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();
		// No enemy specs at all. The civilian curve gives exactly one civilian at every level,
		// which matches the single hideout checked later.
		setup.Init(3, 1, eLocale.CITY, eMode.RESCUE, eTimeOfDay.DAY, Create<MissionSpec>("Rescue", s => { s.m_mode = eMode.RESCUE; s.m_enemies = s.m_spawnEnemies = new EnemyProgressionSpec[0]; s.m_numCivilians = new IntCurveProgression(1, 1, 0, 6); }), 0.5f, null, null);
		for (int i = 0; i < 2; ++i)
		{
			setup.AddSoldier(Create<SoldierData>("Soldier" + i, d =>
			{
				for (int s = 0; s < 5; ++s)
				{
					// One SoldierStat child for each of the five stat types, 0 to 4.
					Child(d.gameObject, ((eSoldierStat)s).ToString()).AddComponent<SoldierStat>().m_type = (eSoldierStat)s;
				}
			}));
		}
		Create<AssetBundleManager>("AssetBundleManager");
		LevelBootup15 bootup = Create<LevelBootup15>("LevelBootup");
		// Gives the bootup time to request the locale scene before the test looks.
		Run(0.2f);
		return bootup;
	}

	// The locale scene's level creator with its blocks (a spawn room opening north, a room with the given exits that can hide
	// scientists) and scientist.
	private static void CreateRescueLocale(params int[] roomExitRows)
	{
		Asset("Gameplay/GapNavigationHelper");
		// 400 by 400 cells of 2 make an 800 m square, whose middle is (400, 0, 400), where the
		// spawn block ends up.
		Create<PathGridComponent>("PathGrid", p => { p.m_numberOfRows = p.m_numberOfColumns = 400; p.m_cellSize = 2; });
		Civilian scientist = Asset("Test/Scientist", c => { c.AddComponent<Civilian>(); AddCharacterParts(c); }).GetComponent<Civilian>();
		Create<LevelCreator>("LevelCreator", c =>
		{
			c.m_spawnBlocks = Block(c, "SpawnBlock", 2);
			// Set while the block sits at the origin. Once the block is moved to (400, 0, 400),
			// this point is (403, 0, 403), where the second soldier stands.
			Child(c.m_spawnBlocks[0].gameObject, "SpawnPoint").AddComponent<PlayerSpawnPoint>().transform.position = new Vector3(3, 0, 3);
			Child(c.m_spawnBlocks[0].gameObject, "ExtractionArea").AddComponent<ExtractionArea>();
			GameObject wall = Child(c.m_spawnBlocks[0].gameObject, "Wall");
			wall.layer = LayerMask.NameToLayer("World");
			wall.AddComponent<BoxCollider>().size = new Vector3(6, 2, 0.5f);
			// The wall lies 5 m north of the block's corner. After placement it covers (403, 405)
			// and leaves (403, 401) open.
			wall.transform.position = new Vector3(3, 0, 5);
			c.m_blocks = Block(c, "Room", roomExitRows);
			// Only the room can hide the scientist, never the spawn block.
			c.m_blocks[0].m_spec.m_canBeUsedAsCivilianHideout = true;
			// Both fields share one empty list.
			c.m_rescueBlocks = c.m_sceneryGapBlocks = new List<WorldGridBlock>();
			c.m_groundPlanes = new List<GameObject>();
			c.m_civilians = new List<Civilian> { scientist };
			c.m_doorFillerBlocks = c.m_doors = new List<DoorPlacementSpec>();
		});
	}

	[Fact]
	public void LevelBootupPlacesTheSquadAndStartsTheChosenMode()
	{
		LevelBootup15 bootup = StartRescueBootup();
		// the locale scene is asked for; the level is waited for until its creator and a ready grid are there
		Assert.Contains(CurrentMissionSetup.Instance().GetLevelSpec().m_localeName, Engine.LevelsRequested);
		Assert.False(bootup.IsReady());
		Assert.Null(bootup.GetComponent<SearchAndRescueMode>());
		// Exits on rows 0 and 2 give each room a south and a north door, so the rooms can chain
		// into a corridor.
		CreateRescueLocale(0, 2);
		Run(0.5f);

		// the bootup ran the generation: the spawn room in the grid's middle, a line of rooms, the scientist in the last
		WorldGrid grid = WorldGrid.Instance();
		Assert.True(grid.IsReady());
		Assert.Equal(new Vector3(400, 0, 400), grid.m_playerSpawnBlocks[0].transform.position);
		// One join fewer than blocks: each block after the first is joined on once.
		Assert.Equal(grid.m_blocks.Count - 1, grid.m_blockJoins.Count);
		Assert.Single(grid.m_civilianHideouts);
		Assert.Same(grid.m_civilianHideouts[0], grid.m_blocks[grid.GetRoomIndex(((Component)Object.FindObjectOfType(typeof(Civilian))).transform.position)]);
		// the way from the spawn room to the scientist's room runs across every room in between, 6 m each
		Assert.Equal((grid.m_blocks.Count - 2) * 6.0f, grid.GetDistanceFromSpawnBlock(grid.m_civilianHideouts[0]));
		Assert.True(bootup.IsReady());
		Assert.NotNull(bootup.GetComponent<SearchAndRescueMode>());
		// The creator is gone once generation has finished.
		Assert.Null(Object.FindObjectOfType(typeof(LevelCreator)));
		// the spawn room's wall is solid in the soldiers' and civilians' path grid, the floor beside it is open
		SimpleAI.Navigation.PathGrid path = ((PathGridComponent)Object.FindObjectOfType(typeof(PathGridComponent))).PathGrid;
		Assert.True(grid.IsSimplePathComplete());
		Assert.True(path.IsBlocked(path.GetCellIndex(new Vector3(403, 0, 405))));
		Assert.False(path.IsBlocked(path.GetCellIndex(new Vector3(403, 0, 401))));
		// the squad stays hidden in the landing chopper until it lands
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(1.0f);
		LocalSoldierController squad = LocalSoldierController.Instance();
		LocalPlayer[] soldiers = squad.GetComponentsInChildren<LocalPlayer>();
		Assert.Equal(2, soldiers.Length);
		Assert.Equal(new Vector3(403, 0, 403), soldiers[1].transform.position);
		Assert.Equal("MP5", soldiers[0].GetComponent<PlayerGunManager>().GetPrimaryName());
		Assert.Equal(DifficultySettings.Instance().m_numGrenadesPerSoldier, soldiers[0].GetComponentInChildren<LocalGrenadeLauncher>().GetAmmo());
		Assert.Equal(new Vector3(433, 15, 433), GameObject.Find("Drone(Clone)").transform.position);
		Assert.NotNull(GameObject.Find("PlayerCamera(Clone)"));
		Assert.NotNull(GameObject.Find("HUD15(Clone)"));
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	// rooms with a single door can't make a corridor; the scientist's room then opens straight off the spawn room
	[Fact]
	public void RescueLevelWithOneDoorRoomsHidesTheScientistNextToTheSpawnRoom()
	{
		LevelBootup15 bootup = StartRescueBootup();
		// Rooms with only a south exit.
		CreateRescueLocale(0);
		Run(0.5f);

		WorldGrid grid = WorldGrid.Instance();
		Assert.True(grid.IsReady());
		Assert.Single(grid.m_civilianHideouts);
		Assert.True(grid.m_playerSpawnBlocks[0].IsConnectedTo(grid.m_civilianHideouts[0]));
		Assert.True(bootup.IsReady());
		Assert.NotNull(bootup.GetComponent<SearchAndRescueMode>());
	}
}
