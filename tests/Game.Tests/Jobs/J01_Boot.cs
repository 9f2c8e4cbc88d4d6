/*
 * Boots the boot scene for one second, checking that the spinner shows first, then that a
 * FlowController exists and that both levels were asked for in this order.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J01_Boot : GameTest
{
	[Fact]
	public void BootSceneBootsTheGameAndAsksForTheTitleScreen()
	{
		BootFrontend boot = Program.CreateBootScene();
		Assert.True(boot.m_LoadingScreenSpinner.active);
		Assert.False(boot.m_prinetiaLogo.active);

		Run(1.0f);

		Assert.NotNull(FlowController.Instance());
		Assert.Equal(new[] { "ExtractionData15", "TitleScreen15" }, Engine.LevelsRequested.ToArray());
		Assert.Contains("Load TitleScreen15", Engine.Log);
	}
}
