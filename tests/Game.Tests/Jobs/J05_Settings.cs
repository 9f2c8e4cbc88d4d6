using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J05_Settings : GameTest
{
	private static GlobalSettings CreateSettings()
	{
		typeof(GlobalSettings).GetField("m_filename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Settings.sav");
		return Create<GlobalSettings>("GlobalSettings");
	}

	[Fact]
	public void SettingsSavedComeBackInAFreshRunClamped()
	{
		GlobalSettings settings = CreateSettings();
		Assert.True(File.Exists(Path.Combine(m_dataPath, "Settings.sav")));
		settings.m_musicVolume = 0.25f;
		settings.m_sfxVolume = 1.5f;
		settings.m_profileNames[1] = "Hunter";
		settings.Save();

		Engine.Reset();
		settings = CreateSettings();
		Assert.Equal(0.25f, settings.m_musicVolume);
		Assert.Equal(1.0f, settings.m_sfxVolume);
		Assert.Equal(new[] { "Empty", "Hunter", "Empty" }, settings.m_profileNames);
	}
}
