using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J27_RepairMode : GameTest
{
	// The repair scene: the mission scene, the cameras and music director the mode talks to, the Engineer prefab,
	// and one weapons installation whose model (a World-layer box) the engineer sees it by.
	private static RepairableObject CreateRepairScene(Vector3 installationPosition)
	{
		// the soldier holds his data as LevelBootup15 hands it on (the engineer checks his leader is alive)
		CreateMissionScene(eMode.REPAIR).SetData(Create<SoldierData>("SoldierData"));
		WorldGrid.Instance().SetReady(); // as the level builder leaves it (nothing in src/ runs the generation)
		// The map camera carries a Camera component but is left disabled so it renders nothing.
		Create<InGameMapCamera>("MapCamera", c => { c.gameObject.AddComponent<Camera>(); c.enabled = false; });
		Create<ViewObjectCamera>("ViewObjectCamera");
		Create<InGameMusicDirector>("InGameMusicDirector");
		GameObject engineer = new GameObject("Engineer");
		// The engineer is built inactive so that no component wakes on a half-built character, and
		// is reactivated once registered.
		engineer.active = false;
		AddCharacterParts(engineer);
		engineer.AddComponent<Civilian>();
		Engine.RegisterPrefab("Characters/Engineer", engineer);
		engineer.active = true;
		RepairableObject installation = Create<RepairableObject>("Installation");
		installation.transform.position = installationPosition;
		GameObject model = Child(installation.gameObject, "Model");
		// The model sits at the installation's origin as a 2×2×2 World-layer box; the engineer
		// spots the installation through this box.
		model.transform.localPosition = Vector3.zero;
		model.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		model.layer = LayerMask.NameToLayer("World");
		// the enemy spawn room beside it, fed from the level's pool
		EnemySpawnPool pool = Create<EnemySpawnPool>("EnemySpawnPool");
		for (int i = 0; i < 2; i++)
		{
			GameObject enemy = Child(pool.gameObject, "Enemy" + i);
			// Pooled enemies have gravity off so that they stay level while steering.
			enemy.AddComponent<Rigidbody>().useGravity = false;
			enemy.AddComponent<Health>();
			enemy.AddComponent<CharacterSteering>();
			pool.AddEnemy(enemy);
		}
		EnemySpawner spawner = Create<EnemySpawner>("EnemySpawner");
		// The spawner stands 20 units east of the installation; the spawn direction (-1, 0, 0)
		// points back toward it.
		spawner.transform.position = installationPosition + new Vector3(20, 0, 0);
		installation.AddSpawner(spawner, new Vector3(-1, 0, 0));
		return installation;
	}

	private static SearchAndRepairMode Land()
	{
		SearchAndRepairMode mode = Create<SearchAndRepairMode>("Mode");
		// The mode needs half a second before the drop-off lands, and another half second after,
		// before a test can go on.
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
		return mode;
	}

	[Fact]
	public void EngineerLedToTheInstallationRepairsItAndTheSquadExtracts()
	{
		RepairableObject installation = CreateRepairScene(new Vector3(0, 0, 40));
		SearchAndRepairMode mode = Land();
		// The label reads "repaired/total": 0/1 before the work and 1/1 after it.
		Assert.Equal("0/1", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Civilian engineer = ((Civilian)Object.FindObjectOfType(typeof(Civilian)));
		Assert.True(engineer.IsFollowing());

		// the squad leads the engineer on; he sees the installation, walks up to it, and after the countdown repairs it (60 s)
		LocalPlayer.Instance().transform.position = new Vector3(3, 0, 34);
		// 17 s covers the walk and the countdown but not the 60 s repair, so the installation is
		// still broken here.
		Run(17.0f);
		Assert.False(engineer.IsFollowing());
		Assert.False(installation.IsRepaired());
		// while he works, enemies come at the installation from the spawn room beside it
		CharacterSteering enemy = GameObject.Find("Enemy0").GetComponent<CharacterSteering>();
		Assert.True(enemy.gameObject.active);
		Assert.Equal(installation.transform.position, enemy.GetTargetPosition());
		Run(60.0f, 0.1f);
		Assert.True(installation.IsRepaired());
		Assert.Equal(1, mode.GetObjectsRepaired());
		Assert.Equal("1/1", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Assert.True(engineer.IsFollowing());

		// back at the landing zone the squad calls the chopper in and leaves
		LocalPlayer.Instance().transform.position = new Vector3(0, 0, 18);
		Run(1.0f);
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		extraction.CallForExtraction(true, true);
		Run(0.1f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		Run(12.0f);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		RepairResults repair = (RepairResults)results.m_modeResults;
		Assert.Equal(1, repair.m_numRepaired);
		Assert.Equal(1, repair.m_numInstallations);
		Assert.True(results.m_teamExtracted);
		Assert.Equal(eModeResult.GOLD, repair.GetResult(false));
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void EngineerKilledBeforeAnyRepairEndsTheMissionAsAFailure()
	{
		RepairableObject installation = CreateRepairScene(new Vector3(0, 0, 40));
		Land();
		Civilian engineer = (Civilian)Object.FindObjectOfType(typeof(Civilian));
		engineer.GetComponent<Health>().Damage(null, 2.0f, false);
		Run(0.1f);
		Assert.Equal("TEXT_Hud_Msg_Engineer_Dead", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);
		// Straight after the death no level has been requested yet; the results take a few seconds
		// to come up.
		Assert.Empty(Engine.LevelsRequested);

		// no one is left to fix it: the results come up without an extraction
		Run(4.0f);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		RepairResults repair = (RepairResults)results.m_modeResults;
		Assert.Equal(0, repair.m_numRepaired);
		Assert.False(results.m_teamExtracted);
		Assert.Equal(eModeResult.FAILED, repair.GetResult(false));
		Assert.False(installation.IsRepaired());
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
