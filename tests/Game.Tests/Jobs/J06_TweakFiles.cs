using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J06_TweakFiles : GameTest
{
	// The tweak scene: server settings, time sync, the version controller and a tweaked object holding WarPointParams.
	private static WarPointParams CreateTweakScene(string serverUrl)
	{
		Create<R2Settings>("R2Settings", s => { s.MAIN_STAGING_URL = serverUrl; s.MAIN_PRODUCTION_URL = serverUrl; });
		Create<R2TimeSync>("R2TimeSync");
		Create<OnlineTweakFileVersionController>("TweakVersions");
		OnlineTweakedGameObject tweaked = Create<OnlineTweakedGameObject>("Params", t => { t.m_fileName = "Params.bin"; t.enabled = false; });
		WarPointParams param = Child(tweaked.gameObject, "WarPointParams").AddComponent<WarPointParams>();
		tweaked.enabled = true;
		return param;
	}

	[Fact]
	public void TweakFileIsDownloadedLoadedAndItsVersionKept()
	{
		// The tweak file as the editor writes it: the object's OnSaveTweaks values, serialised by its own save callback.
		string tweakFolder = Path.Combine(m_dataPath, "server");
		// Served by the local server as its tweak folder.
		Directory.CreateDirectory(tweakFolder);
		WarPointParams author = CreateTweakScene("http://127.0.0.1:1");
		author.m_warPointsPerPickup = 750;
		author.m_warpointsPerProtectionMission = 6000;
		OnlineTweakedGameObject authorObject = author.transform.parent.GetComponent<OnlineTweakedGameObject>();
		// The file name carries the current tweak set, so the server has the name the downloader
		// asks for.
		Assert.True(DataSerialisationTool.Save(Path.Combine(tweakFolder, "Params" + R2TweakFileDownloader.GetTweakSet() + ".bin"),
			(DataSerialisationTool.SerialiseDataCallback)Delegate.CreateDelegate(typeof(DataSerialisationTool.SerialiseDataCallback), authorObject, "SaveCallback")));
		Engine.Reset();

		using var server = new R2Server(0, tweakFolder, null);
		server.Start();
		WarPointParams param = CreateTweakScene(server.BaseUrl);
		// The built-in value, before any download.
		Assert.Equal(500, param.m_warPointsPerPickup);
		// a profile save (AsyncGameSaver takes each PersistantGameObject's stream) must not block the tweak files
		Create<PersistantGameObject>("PlayerData").GetSaveStream();
		// The version number stays 0 until the file has been downloaded and loaded.
		RunUntil(() => OnlineTweakFileVersionController.Instance().GetVersionNumber("Params.bin") != 0);

		Assert.Equal(750, param.m_warPointsPerPickup);
		Assert.Equal(6000, param.m_warpointsPerProtectionMission);
		Assert.True(File.Exists(Path.Combine(m_dataPath, "Params.bin")));
		int version = OnlineTweakFileVersionController.Instance().GetVersionNumber("Params.bin");
		// Quitting and one more step let the version be stored before the reset.
		Application.Quit();
		Engine.Step(0.1f);

		// Next run: the local file is loaded first and the kept version is sent, so the server has nothing newer.
		Engine.Reset();
		param = CreateTweakScene(server.BaseUrl);
		// The version is already known before any step, taken from the file kept locally.
		Assert.Equal(version, OnlineTweakFileVersionController.Instance().GetVersionNumber("Params.bin"));
		Engine.Step(0.1f);
		Assert.Equal(750, param.m_warPointsPerPickup);
		RunUntil(() => !param.transform.parent.GetComponent<R2TweakFileDownloader>().IsBusy());
		// The request sends the stored version as its "version" query value.
		Assert.Contains(server.Calls, c => c.Query.GetValueOrDefault("version") == version.ToString());
	}

	[Fact]
	public void MissingOrDamagedTweakFileKeepsTheBuiltInValues()
	{
		using var server = new R2Server(0, Path.Combine(m_dataPath, "empty"), null);
		server.Start();
		// A damaged local copy with nothing on the server: the built-in values must remain and the
		// version stays 0.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Params.bin"), "damaged");
		WarPointParams param = CreateTweakScene(server.BaseUrl);
		Engine.Step(0.1f);
		RunUntil(() => !param.transform.parent.GetComponent<R2TweakFileDownloader>().IsBusy());

		Assert.Equal(500, param.m_warPointsPerPickup);
		Assert.Contains("Warning: Failed to load Params.bin", Engine.Log);
		Assert.Equal(0, OnlineTweakFileVersionController.Instance().GetVersionNumber("Params.bin"));
	}
}
