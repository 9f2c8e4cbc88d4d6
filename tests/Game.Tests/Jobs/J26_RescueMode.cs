/*
 * Runs the rescue mode end to end in the mission scene. A scientist is placed 40 m out, the
 * drop-off chopper's landing is sent by hand, the soldier is moved to lead the scientist back, and
 * the pickup chopper's landing is sent by hand as well. The first test expects one scientist
 * saved, a gold result, and exactly EmptyScene then ResultsScreen15 requested. The second test
 * kills the scientist first and expects the squad extracted but the mission not a success. Both
 * tests check that no logged line contains "Exception".
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J26_RescueMode : GameTest
{
	[Fact]
	public void ScientistBroughtToTheChopperGivesAGoldRescue()
	{
		LocalPlayer soldier = CreateMissionScene(eMode.RESCUE);
		SearchAndRescueMode mode = Create<SearchAndRescueMode>("Mode");
		Civilian scientist = Create<Civilian>("Scientist", c => AddCharacterParts(c.gameObject));
		scientist.transform.position = new Vector3(0, 0, 40);
		Create<CivilianController>("Civilians");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(1.0f);
		// the soldier walks up to the scientist, who follows him back to the extraction area
		soldier.transform.position = new Vector3(0, 0, 34);
		// At z = 34 the soldier is 6 m from the scientist, and within 2 s the scientist starts
		// following.
		Run(2.0f);
		Assert.Equal(1, CivilianController.Instance().GetNumFollowingCivilians());
		// The soldier moves back to z = 18, and within 8 s the following scientist is inside the
		// extraction area.
		soldier.transform.position = new Vector3(0, 0, 18);
		Run(8.0f);
		Assert.Equal(1, ((ExtractionArea)Object.FindObjectOfType(typeof(ExtractionArea))).GetNumCiviliansInArea());

		// the extraction button calls the chopper in; it lands (its animation's event) and takes the squad and the scientist
		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		extraction.CallForExtraction(true, true);
		Run(0.1f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		// Three seconds after the pickup lands, the squad is extracted and one civilian is counted
		// as saved.
		Run(3.0f);
		Assert.True(extraction.IsPlayerExtracted());
		Assert.Equal(1, extraction.GetCiviliansSaved());
		Run(10.0f);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		RescueResults rescue = (RescueResults)results.m_modeResults;
		Assert.Equal(1, rescue.m_numSaved);
		Assert.True(results.m_teamExtracted);
		Assert.Equal(eModeResult.GOLD, rescue.GetResult(false));
		// The requested levels are checked in order and in full: EmptyScene first, then
		// ResultsScreen15, and no others.
		Assert.Equal(new[] { "EmptyScene", "ResultsScreen15" }, Engine.LevelsRequested.ToArray());
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void ScientistKilledLeavesTheSquadToExtractAloneAndTheRescueFails()
	{
		CreateMissionScene(eMode.RESCUE);
		SearchAndRescueMode mode = Create<SearchAndRescueMode>("Mode");
		Civilian scientist = Create<Civilian>("Scientist", c => AddCharacterParts(c.gameObject));
		scientist.transform.position = new Vector3(0, 0, 40);
		Create<CivilianController>("Civilians");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);

		// 2.0 damage with no source is more than the scientist's full health. The kill message
		// shows after one short step.
		scientist.GetComponent<Health>().Damage(null, 2.0f, false);
		Run(0.1f);
		Assert.True(scientist.IsDead());
		Assert.Equal("TEXT_Hud_Msg_They_Have_All_Been_Killed", GameObject.Find("PrimaryMessage").GetComponent<SpriteText>().Text);

		GameModeExtractionLogic extraction = mode.GetComponent<GameModeExtractionLogic>();
		extraction.CallForExtraction(true, true);
		Run(0.1f);
		((Component)Object.FindObjectOfType(typeof(OspreyPickup))).SendMessage("OnLanded");
		// Twelve seconds covers both the pickup and the results being filled in.
		Run(12.0f);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		Assert.Equal(0, ((RescueResults)results.m_modeResults).m_numSaved);
		Assert.True(results.m_teamExtracted);
		// The squad got out, yet the mission is not a success, because no one was saved.
		Assert.False(results.IsSuccess());
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
