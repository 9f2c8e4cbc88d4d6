using UnityEngine;
using Xunit;

namespace GameTests;

public class J22_StartMission : GameTest
{
	// The mission data object of ExtractionData15: the spec controller with one spec per mode, the setup with its level spec.
	private static CurrentMissionSetup CreateMissionData(EnemySpec zombie, EnemySpec bull)
	{
		MissionSpecController controller = Create<MissionSpecController>("MissionSpecs");
		foreach (eMode mode in new[] { eMode.REPAIR, eMode.EXTERMINATE, eMode.BOSS })
		{
			MissionSpec spec = Create<MissionSpec>(mode.ToString(), s =>
			{
				s.m_mode = mode;
				s.m_enemies = new[] { Progression(zombie, 0, 10), Progression(bull, 15, 24) };
				s.m_spawnEnemies = new[] { Progression(zombie, 0, 24) };
			}, controller.transform);
		}
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		Create<InGameProgressionData>("Progression");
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
		float coverage = Mathf.Max(0.05f, specs.GetSpecForMode(eMode.REPAIR).m_enemyCoverage.Evaluate(6.0f));
		Assert.Equal(coverage * 1.5f, level.m_enemyCoverage, 4);

		// a night exterminate mission in the city goes to the night scene, hardcore pays less per kill
		InGameProgressionData.Instance().DebugSetProgression(0, 1.0f, true);
		setup.Init(3, 1, eLocale.CITY, eMode.EXTERMINATE, eTimeOfDay.NIGHT, specs.GetSpecForMode(eMode.EXTERMINATE), 1.0f, null, null);
		Assert.Equal("City", level.m_localeName);
		Assert.Equal(eMode.EXTERMINATE, level.m_ModeType);
		Assert.Single(level.m_enemies);
		Assert.Same(bull, level.m_enemies[0].m_enemySpec);
		Assert.Equal(Mathf.FloorToInt(200 / 1.5f), level.m_moneyForNeutralization);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
