/*
 * Plays a rescue mission's extraction through the test engine. LandedRescue builds a landed rescue
 * scene with a far-off scientist and returns its GameModeExtractionLogic. Place moves the soldier
 * and keeps him there, and Pickup finds the pickup chopper. The first test wires a HUD button to
 * the extraction widget and follows it through the call, the landing, the boarding and the
 * results. The theory checks that time running out takes only a soldier standing in the area.
 */
using UnityEngine;
using Xunit;
using static GameTests.MissionScene;

namespace GameTests;

public class J33_Extraction : GameTest
{
	// A rescue mission landed, its scientist far off, and the soldier able to run (the parts the soldier prefab holds for it).
	private static GameModeExtractionLogic LandedRescue(out LocalPlayer soldier)
	{
		soldier = CreateMissionScene(eMode.RESCUE);
		// Unity defers Awake on an inactive object, so the parts added below wake only when it is
		// switched back on and all of them are attached.
		soldier.gameObject.active = false;
		soldier.gameObject.AddComponent<WaypointMarker>().m_model = new GameObject("Cone", typeof(MeshRenderer));
		soldier.gameObject.AddComponent<SimplePathRequester>();
		soldier.gameObject.AddComponent<LocalPlayerMovement>();
		// The rigidbody is made dynamic so movement can move it, with gravity off so he stays at
		// the height Place gives him.
		soldier.rigidbody.isKinematic = false;
		soldier.rigidbody.useGravity = false;
		soldier.gameObject.active = true;
		Create<ViewObjectCamera>("ViewObjectCamera");
		SearchAndRescueMode mode = Create<SearchAndRescueMode>("Mode");
		// The scientist is left at z 80, far from the area, so nobody is saved and the results
		// expect zero.
		Create<Civilian>("Scientist", c => AddCharacterParts(c.gameObject)).transform.position = new Vector3(0, 0, 80);
		Create<CivilianController>("Civilians");
		Run(0.5f);
		((Component)Object.FindObjectOfType(typeof(OspreyDropOff))).SendMessage("OnLanded");
		Run(0.5f);
		return mode.GetComponent<GameModeExtractionLogic>();
	}

	// The soldier put somewhere and standing there.
	private static void Place(LocalPlayer soldier, float x, float z)
	{
		soldier.transform.position = new Vector3(x, 0, z);
		// Matching the move target to the new spot keeps movement from walking him back toward an
		// older target.
		soldier.GetComponent<PlayerState>().m_targetMovePosition = soldier.transform.position;
	}

	private static OspreyPickup Pickup()
	{
		return (OspreyPickup)Object.FindObjectOfType(typeof(OspreyPickup));
	}

	[Fact]
	public void ExtractionButtonShowsInTheAreaAfterTwentySecondsAndItsChopperTakesTheSquad()
	{
		GameModeExtractionLogic extraction = LandedRescue(out LocalPlayer soldier);
		GameObject hud = new GameObject("ExtractionHud");
		// The HUD is built inactive so the widget wakes with its button and the button's routing
		// already in place.
		hud.active = false;
		UIButtonMessage button = Child(hud, "ExtractionButton").AddComponent<UIButtonMessage>();
		// UIButtonMessage sends its click to the HUD object as OnExtractionClicked, which is the
		// path the widget answers.
		button.target = hud;
		button.functionName = "OnExtractionClicked";
		hud.AddComponent<ExtractionWidget>();
		hud.active = true;

		// in the area but too early, then out of the area: no button
		Place(soldier, 4, 24);
		// (4, 24) is inside the area and (0, 40) outside, as the IsPlayerInArea checks show.
		Run(5.0f);
		Assert.True(extraction.IsPlayerInArea());
		Assert.False(button.gameObject.active);
		Place(soldier, 0, 40);
		Run(17.0f);
		Assert.False(extraction.IsPlayerInArea());
		Assert.False(button.gameObject.active);
		Place(soldier, 4, 24);
		Run(0.5f);
		// About 23 seconds have passed, most of them outside the area, and the button shows after
		// only half a second back inside. The delay is therefore not time spent in the area.
		Assert.True(button.gameObject.active);

		// the button calls the chopper in at once; it goes away, and the squad is walked into the landed chopper
		button.SendMessage("OnClick");
		Run(0.1f);
		Assert.True(extraction.IsExtractionCalled());
		Assert.False(button.gameObject.active);
		Assert.True(Pickup().gameObject.active);
		// The pickup's Outro_Landing animation is already at 5 seconds or more after a tenth of a
		// second, so the call skips ahead in the arrival.
		Assert.True(GameObjectUtils.FindAnimationStateInChildren(Pickup().transform.parent.gameObject, "Outro_Landing").time >= 5.0f);
		// The landing is signalled by hand, as with the drop-off.
		Pickup().SendMessage("OnLanded");
		Run(4.0f);
		Assert.False(soldier.gameObject.active);
		Assert.True(extraction.IsPlayerExtracted());
		Assert.True(extraction.HasHelicopterTakenOff());
		Run(10.0f);
		Assert.True(CurrentMissionResults.Instance().m_teamExtracted);
		// No rescue was made, so the rescue results count 0 saved even though the team got out.
		Assert.Equal(0, ((RescueResults)CurrentMissionResults.Instance().m_modeResults).m_numSaved);
		Assert.Contains("ResultsScreen15", Engine.LevelsRequested);
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WhenTimeIsUpTheChopperTakesWhoIsInTheAreaAndLeavesTheRestBehind(bool inArea)
	{
		GameModeExtractionLogic extraction = LandedRescue(out LocalPlayer soldier);
		// inArea chooses between the spot inside the area and the one outside it used by the first
		// test.
		Place(soldier, inArea ? 4 : 0, inArea ? 24 : 40);
		extraction.CallForExtraction(false, false);
		Run(0.1f);
		Pickup().SendMessage("OnLanded");
		Run(2.0f);
		// Two seconds after the landing the squad has not boarded on this path. Boarding waits for
		// the time-up call.
		Assert.False(extraction.IsPlayerExtracted());
		extraction.OnTimeUp();
		Run(4.0f);
		Assert.True(extraction.HasHelicopterTakenOff());
		Assert.Equal(inArea, extraction.IsPlayerExtracted());
		Assert.Equal(inArea, !soldier.gameObject.active);
		if (!inArea)
		{
			// too late to walk in: the chopper has left
			Place(soldier, 0, 20);
			Run(2.0f);
			Assert.True(soldier.gameObject.active);
			Assert.False(extraction.IsPlayerExtracted());
		}
		Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
	}
}
