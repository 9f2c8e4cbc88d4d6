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
		CreateMissionScene(eMode.REPAIR);
		Create<InGameMapCamera>("MapCamera", c => { c.gameObject.AddComponent<Camera>(); c.enabled = false; });
		Create<ViewObjectCamera>("ViewObjectCamera");
		Create<InGameMusicDirector>("InGameMusicDirector");
		GameObject engineer = new GameObject("Engineer");
		engineer.active = false;
		AddCharacterParts(engineer);
		engineer.AddComponent<Civilian>();
		Engine.RegisterPrefab("Characters/Engineer", engineer);
		engineer.active = true;
		RepairableObject installation = Create<RepairableObject>("Installation");
		installation.transform.position = installationPosition;
		GameObject model = Child(installation.gameObject, "Model");
		model.transform.localPosition = Vector3.zero;
		model.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		model.layer = LayerMask.NameToLayer("World");
		return installation;
	}

	private static void Land()
	{
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
	}

	[Fact]
	public void EngineerLedToTheInstallationRepairsItAndTheSquadExtracts()
	{
		RepairableObject installation = CreateRepairScene(new Vector3(0, 0, 28));
		Engine.LogToConsole = true;
		SearchAndRepairMode mode = Create<SearchAndRepairMode>("Mode");
		Land();
		Assert.Equal("0/1", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Civilian engineer = ((Civilian)Object.FindObjectOfType(typeof(Civilian)));
		Assert.True(engineer.IsFollowing());

		// the engineer sees the installation, walks up to it, and after the countdown repairs it (60 s)
		Run(12.0f);
		Assert.False(installation.IsRepaired());
		Run(62.0f);
		Assert.True(installation.IsRepaired());
		Assert.Equal(1, mode.GetObjectsRepaired());
		Assert.Equal("1/1", GameObject.Find("PrimaryLabel").GetComponent<UILabel>().text);
		Assert.True(engineer.IsFollowing());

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
}
