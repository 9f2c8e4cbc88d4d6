using UnityEngine;
using Xunit;

namespace GameTests;

public class J16_MetaGameTutorial : GameTest
{
	// The front end's globe screens (dialogs, narrative, battle log) come from scenes only the real engine loads,
	// so the tutorial is followed from its start to where it waits for the dialog manager, and through its mission signal.
	[Fact]
	public void TutorialStartsOnceAndEasesItsMission()
	{
		SigslotController.ResisterSignal("OnMissionFinished", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnMissionStarted", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		SigslotController.ResisterSignal("OnDoomsday", SigslotController.SignatureType.SIGNATURE_GLOBELOCATIONDATA);
		// The profile manager names the player for the tutorial's analytics; its settings load (online settings) is not part of this job.
		Create<ProfileManager>("ProfileManager", p => p.enabled = false);
		Create<AnalyticsTracker>("AnalyticsTracker");
		TimeData time = Create<TimeData>("TimeData");
		CurrentMissionSetup setup = Create<CurrentMissionSetup>("CurrentMissionSetup", s => s.gameObject.AddComponent<LevelSpec>());
		TutorialState tutorial = Create<TutorialState>("TutorialState");
		Create<R2TimeSync>("R2TimeSync", s => s.enabled = false);
		Run(0.1f);

		// Part of the acceleration bar used up; starting the tutorial fills it.
		time.StartTimeAcceleration();
		time.SendMessage("OnApplyTimeLapse", 3600.0f);
		time.StopTimeAcceleration();
		Assert.True(time.GetAvailableTimeAcceleration() < 1.0f);
		tutorial.SendMessage("OnStartMetaGameTutorial");
		Assert.Equal(1.0f, time.GetAvailableTimeAcceleration());

		// Started once: a second start does not fill the bar again; the tutorial waits for the dialogs.
		time.StartTimeAcceleration();
		time.SendMessage("OnApplyTimeLapse", 3600.0f);
		float used = time.GetAvailableTimeAcceleration();
		Assert.True(used < 1.0f);
		Run(2.0f);
		tutorial.SendMessage("OnStartMetaGameTutorial");
		Assert.Equal(used, time.GetAvailableTimeAcceleration());
		Assert.True(DialogManager.Instance() == null);

		// The mission started from the tutorial is made easy.
		SigslotController.SendSignal("OnMissionStarted");
		LevelSpec spec = setup.GetLevelSpec();
		Assert.Equal(0.1f, setup.GetInfectionLevel());
		Assert.Equal(0.05f, spec.m_enemyCoverage);
		Assert.Equal(50, spec.m_maxNumRespawns);
		Assert.Equal(120.0f, spec.m_timeBetweenRespawns);
	}
}
