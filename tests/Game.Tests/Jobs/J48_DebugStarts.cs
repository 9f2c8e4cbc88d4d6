using UnityEngine;
using Xunit;

namespace GameTests;

public class J48_DebugStarts : GameTest
{
	[Fact]
	public void EditorBootsStandAsideOnTheDeviceAndTheDebugLevelAsksForTheGameData()
	{
		// On the device (Android) the editor-only starts remove themselves and load nothing.
		DebugBootFrontEnd bootFrontEnd = Create<DebugBootFrontEnd>("DebugBootFrontEnd");
		DebugBootMission bootMission = Create<DebugBootMission>("DebugBootMission");
		Run(0.1f);
		Assert.True(bootFrontEnd == null);
		Assert.True(bootMission == null);
		Assert.Empty(Engine.LevelsRequested);

		// The debug level asks for the game's data scene when it isn't there, and waits for it.
		Create<DebugLoadLevel>("DebugLoadLevel", d => { d.m_autoStartLevel = true; d.m_quitLevelOnceLoaded = true; });
		Run(0.5f);
		Assert.Equal(new[] { "ExtractionData15" }, Engine.LevelsRequested.ToArray());
		Assert.Null(Object.FindObjectOfType(typeof(QuitLevelWhenReady)));
	}

	[Fact]
	public void QuitLevelWhenReadyReturnsToTheDebugLevelOnceTheMissionIsUp()
	{
		GameObject quit = new GameObject("Quit");
		quit.AddComponent<QuitLevelWhenReady>();
		Object.DontDestroyOnLoad(quit);
		Application.LoadLevel("LoadLevel");
		Run(1.0f);

		// Not before the mission's world grid is ready, then after twenty seconds.
		WorldGrid grid = Create<WorldGrid>("WorldGrid");
		Run(25.0f);
		Assert.Equal(new[] { "LoadLevel" }, Engine.LevelsRequested.ToArray());
		grid.SetReady();
		Run(19.0f);
		Assert.Equal(new[] { "LoadLevel" }, Engine.LevelsRequested.ToArray());
		Run(1.5f);
		Assert.Equal(new[] { "LoadLevel", "DebugLoadLevel" }, Engine.LevelsRequested.ToArray());
	}

	[Fact]
	public void MarketingLevelCreatesTheGameDataOnce()
	{
		GameObject prefab = new GameObject("GameDataPrefab");
		prefab.active = false;
		prefab.AddComponent<GameData>();
		Engine.RegisterPrefab("GameData", prefab);
		prefab.active = true;
		Assert.True(GameData.Instance() == null);

		Create<LoadMarketingLevel>("LoadMarketingLevel");
		Assert.NotNull(GameData.Instance());
		Assert.Equal("GameData", GameData.Instance().name);
		Assert.False(GameData.IsMarketingBuild());

		Create<LoadMarketingLevel>("LoadMarketingLevel2");
		Assert.Single(Object.FindObjectsOfType(typeof(GameData)));
	}
}
