using UnityEngine;
using Xunit;

namespace GameTests;

public class J34_MissionHUD : GameTest
{
	private static ObjectiveWidget CreateObjectiveWidget()
	{
		return Create<ObjectiveWidget>("ObjectiveWidget", w =>
		{
			Child(w.gameObject, "PrimaryLabel").AddComponent<UILabel>().text = "placeholder";
			foreach (string icon in new[] { "RescueIcon", "EscortIcon", "RepairIcon", "ZomPodIcon", "ReInforcementIcon", "TutorialIcon" })
			{
				Child(w.gameObject, icon);
			}
		});
	}

	private static MissionTimerWidget CreateTimerWidget()
	{
		return Create<MissionTimerWidget>("MissionTimer", w => Child(w.gameObject, "Label").AddComponent<UILabel>());
	}

	[Fact]
	public void ObjectiveShowsTheModeIconAndTextAndTheTimerCountsDown()
	{
		GameModeTimer timer = Create<GameModeTimer>("Mode");
		timer.SetTime(90.0f);
		timer.StartTimer();
		ObjectiveWidget objective = CreateObjectiveWidget();
		MissionTimerWidget timerWidget = CreateTimerWidget();
		Assert.Equal(string.Empty, objective.GetComponentInChildren<UILabel>().text);

		objective.SetIcon(eMode.REPAIR);
		objective.SetPrimaryText("Repair 3 objects");
		Assert.True(objective.transform.Find("RepairIcon").gameObject.active);
		Assert.False(objective.transform.Find("RescueIcon").gameObject.active);
		Assert.Equal("Repair 3 objects", objective.GetComponentInChildren<UILabel>().text);

		Run(31.0f, 0.5f);
		Assert.Equal("00:59:", timerWidget.GetComponentInChildren<UILabel>().text.Substring(0, 6));
		timer.StopTimer();
		Run(5.0f, 0.5f);
		Assert.StartsWith("00:59:", timerWidget.GetComponentInChildren<UILabel>().text);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void TimerWidgetHidesItselfInAModeWithoutATimer()
	{
		MissionTimerWidget timerWidget = CreateTimerWidget();
		Run(0.5f);
		Assert.False(timerWidget.gameObject.active);
		Assert.DoesNotContain(Engine.Log, line => line.StartsWith("Exception"));
	}
}
