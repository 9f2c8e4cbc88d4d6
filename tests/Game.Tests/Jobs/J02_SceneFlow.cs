using UnityEngine;
using Xunit;

namespace GameTests;

public class J02_SceneFlow : GameTest
{
	// The boot scene's FlowController with its loading screen under it (kept across loads), a profile manager and settings.
	static FlowController CreateFlow()
	{
		Create<R2Settings>("R2Settings").SetPlayerToken("player-token");
		Create<ProfileManager>("ProfileManager");
		Create<PettyData>("PettyData");
		FlowController flow = Create<FlowController>("FlowController");

		GameObject widget = new GameObject("LoadingScreenWidget");
		Animation animation = widget.AddComponent<Animation>();
		foreach (string clip in new[] { "MasterFadeIn", "MasterFadeOut" })
		{
			// Both fades last half a second, so the Run times in these tests leave room for each
			// of them.
			animation.AddClip(new AnimationClip { length = 0.5f }, clip);
		}
		Child(widget, "MainTipText").AddComponent<UILabel>().gameObject.AddComponent<UILabelTicker>();
		Engine.RegisterPrefab("LoadingScreenWidget", widget);
		Create<LoadingScreen15>("LoadingScreen15", s => { s.m_widgetPrefab = widget; s.m_tipLocalizedTextIDs = new string[0]; }, flow.transform);
		return flow;
	}

	[Fact]
	public void MissionResultsAndFrontEndAreLoadedBehindTheLoadingScreen()
	{
		FlowController flow = CreateFlow();
		UICamera.ignoreInput = false;

		Assert.True(flow.LoadMission());
		// A second LoadMission while the first is pending is refused and returns false.
		Assert.False(flow.LoadMission());
		flow.LoadFrontEnd();
		// Input stays ignored from the moment the loading screen comes up.
		Assert.True(UICamera.ignoreInput);
		Assert.NotNull(LoadingScreen15.Instance().transform.Find("LoadingScreenWidget"));
		// No level is asked for until the fade in has played.
		Assert.Empty(Engine.LevelsRequested);

		// After the fade in (and the save wait) the mission level is asked for; it waits for the world grid.
		Run(7.0f);
		Assert.Equal(new[] { "LoadLevel" }, Engine.LevelsRequested.ToArray());
		Assert.Contains("Waiting to save", Engine.Log);

		flow.LoadResultsScreen();
		Run(1.0f);
		Assert.Equal(new[] { "LoadLevel", "EmptyScene", "ResultsScreen15" }, Engine.LevelsRequested.ToArray());
		Assert.NotNull(LoadingScreen15.Instance());

		// From the results the front end: the loading screen fades in again, then the empty scene and the globe.
		flow.LoadFrontEnd();
		// The repeated call must not add a second EmptyScene and Globe pair to the requested
		// levels.
		flow.LoadFrontEnd();
		Run(7.0f);
		Assert.Equal(new[] { "LoadLevel", "EmptyScene", "ResultsScreen15", "EmptyScene", "Globe" }, Engine.LevelsRequested.ToArray());
		Assert.False(flow.LoadMission());
	}
}
