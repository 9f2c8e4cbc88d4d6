using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J43_DeviceServices : GameTest
{
	/// <summary>
	/// These statics are captured when the test is constructed because the tests overwrite them;
	/// Dispose puts them back.
	/// </summary>
	private readonly string m_os = SystemInfo.operatingSystem;
	private readonly string m_model = SystemInfo.deviceModel;
	private readonly int m_width = Screen.width;
	private readonly int m_height = Screen.height;

	public override void Dispose()
	{
		SystemInfo.operatingSystem = m_os;
		SystemInfo.deviceModel = m_model;
		Screen.width = m_width;
		Screen.height = m_height;
		// Back to the values the weak-device checks assume at the start of a test.
		QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		TouchScreenKeyboard.autorotateToPortrait = true;
		TouchScreenKeyboard.autorotateToPortraitUpsideDown = true;
		base.Dispose();
	}

	[Fact]
	public void SyncingDialogShowsUntilTheServerTimeIsSyncedAndAsksForANetConnectionMeanwhile()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		// A token the server does not accept makes every sync fail until it is corrected below.
		R2Settings settings = Create<R2Settings>("R2Settings", s => { s.MAIN_PRODUCTION_URL = server.BaseUrl; s.PRODUCTION_DEV_TOKEN = "wrong"; });
		R2TimeSync sync = Create<R2TimeSync>("R2TimeSync");
		GameObject dialog = new GameObject("SyncingDialog");
		dialog.active = false;
		GameObject root = Child(dialog, "DialogRoot");
		UILabel label = Child(root, "Label").AddComponent<UILabel>();
		dialog.AddComponent<SyncingDialog>();
		// The dialog is activated only once its root and label exist; it starts with the root
		// hidden.
		dialog.active = true;
		Assert.False(root.active);

		// The server refuses the sync: after a breath the dialog shows, then asks for a net connection.
		dialog.SendMessage("TestingServerTime");
		Engine.Step(1.0f / 30.0f);
		RunUntil(() => !sync.IsBusy());
		Assert.False(sync.HasSynced());
		// 61 frames at 30 per second is just over 2 seconds, enough for the delay before the
		// dialog shows.
		for (int i = 0; i < 61; ++i)
		{
			Engine.Step(1.0f / 30.0f);
		}
		Assert.True(root.active);
		Assert.Equal("TEXT_Syncing", label.text);
		// A further 300 frames (10 seconds) without a sync switches the text to asking for a
		// connection.
		for (int i = 0; i < 300; ++i)
		{
			Engine.Step(1.0f / 30.0f);
		}
		Assert.Equal("TEXT_Net_Turn_On", label.text);

		// Synced: the dialog closes, and a later resume shows nothing.
		settings.PRODUCTION_DEV_TOKEN = "dev";
		sync.SyncTimeWithServer();
		RunUntil(() => !root.active);
		Assert.True(sync.HasSynced());
		dialog.SendMessage("OnApplicationPause", false);
		// 70 frames (about 2.3 seconds) is longer than the delay seen above, so a dialog that
		// would show has had time to.
		for (int i = 0; i < 70; ++i)
		{
			Engine.Step(1.0f / 30.0f);
		}
		Assert.False(root.active);

		// A resume under the pause menu syncs again and leaves the game paused.
		Time.timeScale = 0.0f;
		sync.SendMessage("OnApplicationPause", false);
		RunUntil(sync.HasSynced);
		Run(0.1f);
		Assert.Equal(0.0f, Time.timeScale);
	}

	[Fact]
	public void DeviceAnswersForAnAndroidWithoutJavaDataAndDeviceTweaksLowersQualityOnWeakDevices()
	{
		// The version is read from the "Android OS x / ..." form; a string not in that form comes
		// back whole.
		SystemInfo.operatingSystem = "Android OS 4.1.1 / API-16 (JRO03C/eng.root.20121114.144650)";
		Assert.Equal("4.1.1", Device.GetAndroidSDKVersion());
		// With no Java side both lookups give empty strings.
		Assert.Equal("", Device.GetMacAddressNice());
		Assert.Equal("", Device.GetDeviceID());
		Assert.False(Device.IsAndroidTablet());
		Assert.True(Device.IsPad());
		SystemInfo.operatingSystem = "Android 4.0";
		Assert.Equal("Android 4.0", Device.GetAndroidSDKVersion());

		// A fast phone keeps its quality; an Xperia Play or a small screen turns anisotropic filtering off.
		SystemInfo.deviceModel = "samsung GT-I9300";
		Screen.width = 1280;
		Screen.height = 720;
		Create<DeviceTweaks>("DeviceTweaks");
		Assert.True(Device.IsPhone());
		Assert.Equal(AnisotropicFiltering.Enable, QualitySettings.anisotropicFiltering);
		// Creating DeviceTweaks also caps the frame rate at 30 and turns portrait autorotation
		// off.
		Assert.Equal(30, Application.targetFrameRate);
		Assert.False(TouchScreenKeyboard.autorotateToPortrait);
		SystemInfo.deviceModel = "Sony Ericsson R800i";
		DeviceTweaks.SetupQualityByDevice();
		Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
		// Reset so the next check shows that the small screen alone turns filtering off.
		QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
		SystemInfo.deviceModel = "samsung GT-I9300";
		Screen.width = 800;
		Screen.height = 480;
		DeviceTweaks.SetupQualityByDevice();
		Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
	}

	[DllImport("libc")]
	private static extern int dup(int fd);
	[DllImport("libc")]
	private static extern int dup2(int fd, int to);

	// The lines the javabridge stand-in prints on the process's standard output while the action runs.
	private static string DeviceCalls(Action action)
	{
		string path = Path.GetTempFileName();
		int saved = dup(1);
		using (FileStream file = File.OpenWrite(path))
		{
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
			action();
			dup2(saved, 1);
		}
		string calls = File.ReadAllText(path);
		File.Delete(path);
		return calls;
	}

	// The title screen, once the time is synced and no expansion is pending, asks for the rating dialog and the location; the BI ads start on that location.
	[Fact]
	public void TitleScreenStartsAppiraterAndTheLocationAndTheBIAdsStartOnIt()
	{
		using R2Server server = new R2Server(0, null, "dev");
		server.Start();
		J05_Settings.CreateTitleScene();
		R2Settings.Instance().MAIN_PRODUCTION_URL = server.BaseUrl;
		R2Settings.Instance().PRODUCTION_DEV_TOKEN = "dev";
		Create<R2TimeSync>("R2TimeSync");
		Create<FlowController>("FlowController");
		GameObject camera = new GameObject("GlobeCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<GlobeCamera>();
		Create<GlobeController>("GlobeController", c => { c.gameObject.AddComponent<SphereCollider>(); camera.transform.parent = c.transform; });
		Create<DownloadObb>("DownloadObb");
		Create<AssetBundleManager>("AssetBundleManager", a => a.m_bundlesBuilt = true);
		Create<R2BIAds>("R2BIAds");
		UICamera.ignoreInput = false;	// an earlier loading screen may have left it on

		// No location service exists here, so FAILED is the final status, and by then both calls
		// below have been printed.
		string calls = DeviceCalls(() => RunUntil(() => LocationController.Instance().GetStatus() == LocationController.eStatus.FAILED));
		Assert.Equal(LocationController.eStatus.FAILED, LocationController.Instance().GetStatus());
		// Both lines must appear together in this order: Appirater, then BI startup.
		Assert.Contains("javabridge: initAppirater()\njavabridge: biStartup(", calls);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void NotificationsGoToTheDeviceOnlyWhenEnabledAndTheExpansionNeedsNoDownloadHere()
	{
		ProfileManager profiles = Create<ProfileManager>("ProfileManager");
		Create<NotificationManager>("Notifications");
		Create<R2Settings>("R2Settings");
		DownloadObb obb = Create<DownloadObb>("DownloadObb");
		Create<AssetBundleManager>("AssetBundleManager", a => a.m_bundlesBuilt = true);
		Run(0.1f);

		profiles.SetNotificationsEnabled(false);
		NotificationManager.Instance().SetBarSegmentRefillTime(600.5);	// posted with the whole seconds left: 600
		// With notifications off, pausing prints nothing at all.
		Assert.Equal("", DeviceCalls(() => NotificationManager.Instance().SendMessage("OnApplicationPause", true)));
		profiles.SetNotificationsEnabled(true);
		string calls = DeviceCalls(() => NotificationManager.Instance().SendMessage("OnApplicationPause", true));
		// The old notification (19) is cancelled before the refill one (1) is posted.
		Assert.Contains("javabridge: cancelNotification(19)\njavabridge: postNotification(1, \"TEXT_Time_Bar_Refilled\", \"Global Outbreak\", \"TEXT_Segment_Refilled\", 600)\n", calls);
		Assert.DoesNotContain(Engine.Log, l => l.Contains("Exception"));

		// The Play downloader is not running on Android here, so there is no expansion file to fetch.
		Assert.False(obb.ExpansionNeedsDownloading());
		Assert.Null(obb.GetMainObbPath());
		bool? done = null;
		obb.DownloadExpansion(ok => done = ok);
		Run(0.1f);
		// With nothing to fetch, the download reports success at once.
		Assert.True(done);
	}
}
