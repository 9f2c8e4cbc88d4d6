/*
 * Tests that GlobalSettings written to Settings.sav come back after an Engine.Reset, with values
 * clamped on the way. A second test checks that the language chosen on the title screen is kept
 * after quitting. CreateSettings pins the file name so the file can be found under m_dataPath.
 * CreateTitleScene builds the ProfileManager root and a TitleScreen15 with its pop-ups, flags and
 * labels wired as fields. PressBack feeds one Escape press through the engine.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J05_Settings : GameTest
{
	private static GlobalSettings CreateSettings()
	{
		// The private static file name is fixed so the test can check for Settings.sav under
		// m_dataPath.
		typeof(GlobalSettings).GetField("m_filename", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Settings.sav");
		return Create<GlobalSettings>("GlobalSettings");
	}

	[Fact]
	public void SettingsSavedComeBackInAFreshRunClamped()
	{
		GlobalSettings settings = CreateSettings();
		// Creating GlobalSettings on its own is enough to write the file, before any explicit
		// Save.
		Assert.True(File.Exists(Path.Combine(m_dataPath, "Settings.sav")));
		settings.m_musicVolume = 0.25f;
		// 1.5 is out of range; after the reload it reads 1.0, so the volume is clamped to 1 on
		// load or save.
		settings.m_sfxVolume = 1.5f;
		settings.m_profileNames[1] = "Hunter";
		settings.Save();

		Engine.Reset();
		settings = CreateSettings();
		Assert.Equal(0.25f, settings.m_musicVolume);
		Assert.Equal(1.0f, settings.m_sfxVolume);
		// Profile slots that were never named read back as "Empty".
		Assert.Equal(new[] { "Empty", "Hunter", "Empty" }, settings.m_profileNames);
	}

	// The data scene's root (ExtractionData with the ProfileManager) and the title screen with its pop-ups, flags and labels.
	internal static TitleScreen15 CreateTitleScene()
	{
		Create<R2Settings>("R2Settings");
		Create<LocationController>("LocationController");
		Create<AnalyticsTracker>("AnalyticsTracker");
		GameObject root = new GameObject("ExtractionData");
		root.active = false;
		root.AddComponent<ExtractionData>();
		root.AddComponent<ProfileManager>();
		root.active = true;
		// The labels sit on children because the text is read back with
		// GetComponentInChildren<UILabel>.
		return Create<TitleScreen15>("TitleScreen", t =>
		{
			t.m_prolilePopup = Child(t.gameObject, "ProfilePopup");
			t.m_tapToStart = Child(t.gameObject, "TapToStart");
			Child(t.m_tapToStart, "Label").AddComponent<UILabel>();
			t.m_languageSelectPopup = Child(t.gameObject, "LanguagePopup");
			t.m_languageChangeButton = Child(t.gameObject, "LanguageButton");
			t.m_internetDialog = Child(t.gameObject, "InternetDialog");
			Child(t.m_internetDialog, "Label").AddComponent<UILabel>();
			t.m_englishFlag = Child(t.gameObject, "English");
			t.m_chineseFlag = Child(t.gameObject, "Chinese");
			t.m_japaneseFlag = Child(t.gameObject, "Japanese");
			t.m_koreanFlag = Child(t.gameObject, "Korean");
		});
	}

	private static void PressBack()
	{
		// The key is held for one 1/30 s frame and released for another, so the game sees exactly
		// one back press.
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step(1.0f / 30.0f);
		Input.SetKey(KeyCode.Escape, false);
		Engine.Step(1.0f / 30.0f);
	}

	[Fact]
	public void LanguageChosenOnTheTitleScreenIsKeptAfterQuitting()
	{
		// A Chinese text file under Texts, added as a resource root, gives Localization the
		// TEXT_TitleTap entry; the finally block removes the root again so later tests do not see
		// it.
		string texts = Path.Combine(m_dataPath, "Texts");
		Directory.CreateDirectory(texts);
		File.WriteAllText(Path.Combine(texts, "Chinese.txt"), "TEXT_TitleTap = \u70b9\u51fb\u5f00\u59cb");
		Engine.ResourceRoots.Add(texts);
		try
		{
			TitleScreen15 title = CreateTitleScene();
			Run(0.1f);

			// The language button opens the choice; back in the pop-up keeps the language in use instead of quitting.
			title.SendMessage("ChangeLanguage");
			Assert.True(title.m_languageSelectPopup.active);
			// No language is stored before the first choice; backing out of the pop-up then stores
			// "English".
			Assert.Equal("", ProfileManager.Instance().GetLanguage());
			PressBack();
			Assert.False(Engine.QuitRequested);
			Assert.False(title.m_languageSelectPopup.active);
			Assert.Equal("English", ProfileManager.Instance().GetLanguage());
			Assert.True(title.m_englishFlag.active);

			// Chinese chosen: the texts and the flag follow it.
			title.SendMessage("ChangeLanguage");
			title.SendMessage("SelectChinese");
			Assert.Equal("Chinese", Localization.instance.currentLanguage);
			Assert.Equal("\u70b9\u51fb\u5f00\u59cb", title.m_tapToStart.GetComponentInChildren<UILabel>().text);
			Assert.True(title.m_chineseFlag.active);
			Assert.False(title.m_englishFlag.active);
			Assert.True(title.m_languageChangeButton.active);
			Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));

			// Back now quits; the next run starts in Chinese.
			PressBack();
			Assert.True(Engine.QuitRequested);
			// After the reset only stored data remains, so Chinese here must have been saved
			// during the quit.
			Engine.Reset();
			CreateTitleScene();
			Run(0.1f);
			Assert.Equal("Chinese", ProfileManager.Instance().GetLanguage());
			Assert.Equal("Chinese", Localization.instance.currentLanguage);
			Assert.DoesNotContain(Engine.Log, line => line.Contains("Exception"));
		}
		finally
		{
			Engine.ResourceRoots.Remove(texts);
		}
	}
}
