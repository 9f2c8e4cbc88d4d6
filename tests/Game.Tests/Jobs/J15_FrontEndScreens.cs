using UnityEngine;
using Xunit;

namespace GameTests;

public class J15_FrontEndScreens : GameTest
{
	[Fact]
	public void ScreensArePushedPoppedAndSwitched()
	{
		Create<GameStateDataController>("GameStateDataController");
		Create<PlayerData15>("PlayerData15");
		FrontEndScreen search = Create<FrontEndScreen>("LocationSearchScreen");
		FrontEndScreen mission = Create<FrontEndScreen>("MissionScreen");
		FrontEndScreen options = Create<FrontEndScreen>("OptionsScreen", s => s.m_isOverlay = true);
		Child(options.gameObject, "Panel");
		FrontEndStateController controller = Create<FrontEndStateController>("FrontEndStateController");

		// No stage in progress: the front end opens at the location search, all other screens off.
		Run(0.1f);
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.True(search.gameObject.active);
		Assert.False(mission.gameObject.active);
		Assert.False(options.transform.Find("Panel").gameObject.active);

		// An overlay is shown over the current screen, and popping it resumes the one below.
		controller.PushScreen("OptionsScreen");
		Assert.True(controller.IsAtScreen("OptionsScreen"));
		Assert.True(options.transform.Find("Panel").gameObject.active);
		Assert.True(search.gameObject.active);
		Assert.Equal(1, controller.GetStackSize());
		controller.PopScreen();
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.False(options.gameObject.active);
		Assert.Equal(0, controller.GetStackSize());

		// A full screen replaces the current one; a switch to the screen already shown is ignored.
		controller.PushScreen("MissionScreen");
		Run(0.1f);
		Assert.True(controller.IsAtScreen("MissionScreen"));
		Assert.False(search.gameObject.active);
		controller.TransitionToNewScreen("MissionScreen");
		Run(0.1f);
		Assert.True(mission.gameObject.active);
		controller.PopScreen();
		Run(0.1f);
		Assert.True(controller.IsAtScreen("LocationSearchScreen"));
		Assert.True(search.gameObject.active);
		Assert.False(mission.gameObject.active);
	}
}
