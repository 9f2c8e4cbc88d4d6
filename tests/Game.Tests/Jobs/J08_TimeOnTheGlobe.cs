using System;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J08_TimeOnTheGlobe : GameTest
{
	// The MissionScreen's acceleration bar (its own collider and slider) and its uber button, routed by its UIButtonMessages.
	private static GameObject CreateAcceleratorWidget()
	{
		GameObject widget = new GameObject("TimeAcceleratorWidget");
		widget.AddComponent<BoxCollider>();
		Child(widget, "Bar").AddComponent<UISlider>();
		GameObject uber = Child(widget, "UberButton");
		uber.AddComponent<BoxCollider>();
		foreach (UIButtonMessage.Trigger trigger in new[] { UIButtonMessage.Trigger.OnPress, UIButtonMessage.Trigger.OnRelease })
		{
			UIButtonMessage message = uber.AddComponent<UIButtonMessage>();
			message.target = widget;
			message.trigger = trigger;
			message.functionName = trigger == UIButtonMessage.Trigger.OnPress ? "OnUberPressed" : "OnUberReleased";
		}
		// The widget component goes on last, after the bar's slider and the uber button's messages
		// are in place.
		widget.AddComponent<TimeAcceleratorWidget>();
		return widget;
	}

	[Fact]
	public void TimeSyncsWithTheServerAndTheBarAcceleratesTime()
	{
		using var server = new R2Server(0, null, null);
		// A two hour server offset is 7200 seconds, which the check below expects within five
		// seconds either way.
		server.ClockOffset = TimeSpan.FromHours(2);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		GlobeScene.Sync();
		Assert.True(R2TimeSync.Instance().HasSynced());
		Assert.InRange(R2TimeSync.Instance().GetLocalTimeDelta(), 7195.0f, 7205.0f);
		data.LoadNewStage(1);
		GameObject widget = CreateAcceleratorWidget();
		GameObject uber = widget.transform.Find("UberButton").gameObject;

		TimeData time = TimeData.Instance();
		float before = time.GetTimeRemaining();
		// Without acceleration, one second of run takes about one second off the clock.
		Run(1.0f);
		Assert.InRange(before - time.GetTimeRemaining(), 0.9f, 1.1f);

		// the player holds the bar
		widget.SendMessage("OnPress", true);
		Assert.True(time.IsAccelerating());
		before = time.GetTimeRemaining();
		Run(1.0f);
		// 30 frames, each a time lapse of at most 20 seconds; the 24 hour bar drains by as much, and shows it
		Assert.InRange(before - time.GetTimeRemaining(), 590.0f, 610.0f);
		// 600 seconds out of a 24 hour bar (86400 seconds) is 0.0069, which leaves about 0.9931.
		Assert.InRange(time.GetAvailableTimeAcceleration(), 0.9929f, 0.9933f);
		Assert.InRange(widget.GetComponentInChildren<UISlider>().sliderValue, 0.9929f, 0.9933f);
		// and holds the uber button too
		uber.SendMessage("OnPress", true);
		Run(0.5f);
		// The uber button pushes the scale above the bar's own rate of 60 times
		// m_minutesPerSecondSpeedUp.
		Assert.True(time.GetTimeScale() > 60.0f * time.m_minutesPerSecondSpeedUp);
		uber.SendMessage("OnPress", false);
		// Letting go of the uber button brings the scale back to exactly the bar's rate while the
		// bar is still held.
		Assert.Equal(60.0f * time.m_minutesPerSecondSpeedUp, time.GetTimeScale());
		widget.SendMessage("OnPress", false);
		Assert.False(time.IsAccelerating());
	}

	[Fact]
	public void HoursWithAFullBarDoNotRefillWhatIsUsedAfterwards()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		ExtractionData data = GlobeScene.Build(server.BaseUrl);
		GlobeScene.Sync();
		data.LoadNewStage(1);
		TimeData time = TimeData.Instance();
		GameObject widget = CreateAcceleratorWidget();

		// back from a pause ten hours later by the server's clock, the bar still full
		server.ClockOffset = TimeSpan.FromHours(10);
		R2TimeSync.Instance().ForceResyncFromResume();
		Run(0.1f);
		GlobeScene.Sync();
		// Eleven seconds of run lets the refill check come round while the bar is already full.
		Run(11.0f);
		Assert.Equal(1.0f, time.GetAvailableTimeAcceleration());
		// a second on the bar uses ten minutes of it; the refill check after it gives back only seconds, not the ten hours
		widget.SendMessage("OnPress", true);
		Run(1.0f);
		widget.SendMessage("OnPress", false);
		Run(11.0f);
		// 1 - 600/86400 is 0.99306; the upper end leaves room for the few seconds the refill gives
		// back.
		Assert.InRange(time.GetAvailableTimeAcceleration(), 0.9929f, 0.9935f);
	}

	[Fact]
	public void AnEmptyBarStopsAccelerationAndRefillsLater()
	{
		using var server = new R2Server(0, null, null);
		server.Start();
		// A 0.1 hour bar holds 360 seconds, so one second of held acceleration empties it.
		ExtractionData data = GlobeScene.Build(server.BaseUrl, c => { if (c is TimeData t) t.m_hoursPerBar = 0.1f; });
		DialogManager dialogs = FrontEndScene.CreateDialogManager();
		GlobeScene.Sync();
		data.LoadNewStage(1);
		TimeData time = TimeData.Instance();
		GameObject widget = CreateAcceleratorWidget();

		widget.SendMessage("OnPress", true);
		Run(1.0f);
		Assert.False(time.IsAccelerating());
		Assert.False(time.IsTimeAccelerationAvailable());
		// The first segment comes back just under an hour later.
		Assert.InRange(time.GetTimeToReplenish(), 3500.0f, 3600.0f);
		// a press on the empty bar offers to fill it
		widget.SendMessage("OnPress", false);
		// Releasing the empty bar opens no dialog; only the next press does.
		Assert.False(dialogs.IsShowing());
		widget.SendMessage("OnPress", true);
		Assert.True(dialogs.transform.Find("FillSpeedUp").gameObject.active);
		Assert.False(time.IsAccelerating());
		widget.SendMessage("OnPress", false);

		// back from a pause an hour later by the server's clock: the first segment is there again
		server.ClockOffset = TimeSpan.FromMinutes(61);
		R2TimeSync.Instance().ForceResyncFromResume();
		Run(0.1f);
		GlobeScene.Sync();
		Run(0.1f);
		// One refilled segment is a quarter of the bar.
		Assert.Equal(0.25f, time.GetAvailableTimeAcceleration());
		// the next refill adds only the minute since the segment came back
		Run(11.0f);
		Assert.InRange(time.GetAvailableTimeAcceleration(), 0.2505f, 0.252f);
		time.FillAccelerationBar();
		Assert.Equal(1.0f, time.GetAvailableTimeAcceleration());
	}

	[Fact]
	public void WithoutATimeSyncTheGlobeClockStandsStill()
	{
		// No R2Server is started for this test, so no sync ever succeeds.
		ExtractionData data = GlobeScene.Build("http://127.0.0.1:9");
		Run(0.5f);
		data.LoadNewStage(1);
		float before = TimeData.Instance().GetTimeRemaining();
		Run(1.0f);
		Assert.False(R2TimeSync.Instance().HasSynced());
		// Without a sync, a loaded stage's remaining time does not move.
		Assert.Equal(before, TimeData.Instance().GetTimeRemaining());
	}
}
