/*
 * Tests for exterminate mode. A mission scene is built at a chosen infection level with a row of
 * ZomPods, some or all of them are shot, and then the squad is extracted. The tests check the
 * objective label, the HUD messages and the mode results: the end infection, the war points and
 * the medal. In the expected values, the end infection is the starting infection times the share
 * of pods left standing.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J28_ExterminateMode : GameTest
{
	// The exterminate scene: the mission scene at the given infection level, the war point tweaks, and the pods
	// LevelCreator puts under the ZomPodController (each a shootable ZomPod with its Health).
	private static ZomPod[] CreateExterminateScene(float infection, int pods)
	{
		CreateMissionScene(eMode.EXTERMINATE);
		CurrentMissionSetup.Instance().SetInfectionLevel(infection);
		Create<WarPointParams>("WarPointParams");
		ZomPodController controller = Create<ZomPodController>("ZomPodController", c =>
		{
			for (int i = 0; i < pods; i++)
			{
				GameObject pod = Child(c.gameObject, "ZomPod" + i);
				// Pods are spaced 10 apart along x, at z = 40.
				pod.transform.position = new Vector3(10 * i, 0, 40);
				pod.AddComponent<SphereCollider>();
				pod.AddComponent<Health>();
				pod.AddComponent<ZomPod>();
			}
		});
		Create<ExterminateMode>("Mode");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
		return controller.GetComponentsInChildren<ZomPod>();
	}

	private static void Shoot(ZomPod pod)
	{
		// A hit of 2.0 from the local player, which the tests expect to bring a pod down.
		pod.GetComponent<Health>().Damage(LocalPlayer.Instance().gameObject, 2.0f, true);
		Run(0.1f);
	}

	// The squad back at the landing zone calls the chopper, boards it, and the results come up.
	private static CurrentMissionResults Extract()
	{
		// The player is moved to z = 18 before calling for extraction.
		LocalPlayer.Instance().transform.position = new Vector3(0, 0, 18);
		Run(0.5f);
		ExterminateMode mode = (ExterminateMode)Object.FindObjectOfType(typeof(ExterminateMode));
		mode.GetComponent<GameModeExtractionLogic>().CallForExtraction(true, true);
		Run(0.1f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		// Twelve seconds are run so the results are ready to read.
		Run(12.0f);
		return CurrentMissionResults.Instance();
	}

	[Fact]
	public void AllPodsDestroyedPurgesTheInfectionForGold()
	{
		ZomPod[] pods = CreateExterminateScene(0.8f, 3);
		UILabel objective = GameObject.Find("PrimaryLabel").GetComponent<UILabel>();
		// The label shows how many pods remain.
		Assert.Equal("3", objective.text);
		foreach (ZomPod pod in pods)
		{
			Shoot(pod);
		}
		Assert.Equal("0", objective.text);
		// A destroyed pod's object is deactivated.
		Assert.False(pods[0].gameObject.active);
		Assert.Equal("TEXT_Hud_Msg_Return_To_Heli", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);

		CurrentMissionResults results = Extract();
		ExterminationResults exterminate = (ExterminationResults)results.m_modeResults;
		Assert.True(results.m_teamExtracted);
		Assert.Equal(0.8f, exterminate.m_startPercentage);
		Assert.Equal(0.0f, exterminate.m_endPercentage);
		// 8000 matches a reward share of 1.0 times the 0.8 starting infection times 10000.
		Assert.Equal(8000, exterminate.m_warPoints);
		Assert.Equal(eModeResult.GOLD, exterminate.GetResult(false));
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void PodsLeftStandingLeaveTheirShareOfTheInfection()
	{
		ZomPod[] pods = CreateExterminateScene(0.5f, 8);
		// a pod shot again after it is down does not count twice
		Shoot(pods[0]);
		Shoot(pods[0]);
		Shoot(pods[1]);
		// Pods 0 and 1 are down, so 8 - 2 = 6 remain, with the repeat shot on pod 0 not counted.
		Assert.Equal(6, ZomPodController.Instance().GetNumZomPodsRemaining());
		Assert.Equal("6", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Shoot(pods[2]);
		// The third pod down leaves 5.
		Assert.Equal("TEXT_Hud_Msg_5_Pods_Remaining", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);

		ExterminationResults exterminate = (ExterminationResults)Extract().m_modeResults;
		// With 5 of 8 pods standing, 5/8 × 0.5 = 0.3125; 3 of 8 destroyed gives the 0.375 reward
		// share, and 0.375 × 0.5 × 10000 = 1875.
		Assert.Equal(0.3125f, exterminate.m_endPercentage);
		Assert.Equal(0.375f, exterminate.GetRewardPercentage());
		Assert.Equal(1875, exterminate.m_warPoints);
		Assert.Equal(eModeResult.SILVER, exterminate.GetResult(false));
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
