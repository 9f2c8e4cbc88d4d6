using System.Linq;
using UnityEngine;
using Xunit;

namespace GameTests;

public class J44_MusicAndSound : GameTest
{
	static AudioSource Playing(MusicManager music, AudioClip clip)
	{
		// Single fails unless exactly one source plays the clip, so it also catches a doubled
		// track.
		return music.GetComponents<AudioSource>().Single(s => s.clip == clip && s.isPlaying);
	}

	[Fact]
	public void MusicCrossFadesBetweenTracksAndFollowsTheVolumeSlider()
	{
		Create<PlayerPreferences>("PlayerPreferences");
		AudioClip calm = new AudioClip { name = "Intensity1", length = 60.0f };
		AudioClip frontEnd = new AudioClip { name = "Intensity2", length = 90.0f };
		MusicManager music = Create<MusicManager>("MusicManager", m => { m.m_intensity1 = calm; m.m_intensity2 = frontEnd; });
		GameObject sliderGO = new GameObject("MusicSlider");
		sliderGO.active = false;
		UISlider slider = sliderGO.AddComponent<UISlider>();
		sliderGO.AddComponent<PauseMusicSlider>();
		sliderGO.active = true;
		Run(0.1f);
		Assert.Equal(1.0f, Playing(music, calm).volume);

		// Entering the front end cross-fades to its track; the first track stops.
		music.OnEnteredFrontEnd();
		Assert.True(music.IsTransitioning());
		// 1.5 seconds covers the whole cross-fade.
		Run(1.5f);
		Assert.False(music.IsTransitioning());
		AudioSource source = Playing(music, frontEnd);
		Assert.Equal(1.0f, source.volume);
		Assert.DoesNotContain(music.GetComponents<AudioSource>(), s => s.clip == calm && s.isPlaying);

		// Entering it again changes nothing.
		music.OnEnteredFrontEnd();
		// The same track as the current one starts no transition.
		Assert.False(music.IsTransitioning());

		// The slider sets the music volume; the music follows it, and goes silent near zero.
		slider.sliderValue = 0.5f;
		Run(0.1f);
		Assert.Equal(0.5f, PlayerPreferences.Instance().m_musicVolume);
		// Compared to 3 decimal places, since the volume is a float that follows the slider.
		Assert.Equal(0.5f, source.volume, 3);
		slider.sliderValue = 0.02f;
		Run(0.1f);
		// At 0.02 the volume snaps to zero instead of following the slider.
		Assert.Equal(0.0f, source.volume);
		slider.sliderValue = 0.8f;
		Run(0.1f);
		Assert.Equal(0.8f, source.volume, 3);
	}

	// A payday plays the level-up jingle once, then the earlier music comes back; a cross-fade to that same track at half volume lands at half of the slider's volume.
	[Fact]
	public void LevelUpJingleEndsAndTheMusicComesBack()
	{
		Create<PlayerPreferences>("PlayerPreferences");
		AudioClip calm = new AudioClip { name = "Intensity1", length = 60.0f };
		MusicManager music = Create<MusicManager>("MusicManager", m => { m.m_intensity1 = calm; m.m_levelUp = new AudioClip { name = "LevelUp", length = 2.0f }; });
		Run(0.1f);

		music.OnPayday();
		// 3 seconds outlasts the 2-second jingle.
		Run(3.0f);
		Assert.False(music.IsTransitioning());
		Assert.Equal(1.0f, Playing(music, calm).volume);

		PlayerPreferences.Instance().m_musicVolume = 0.5f;
		Run(0.1f);
		music.OnResourceManaging();
		Run(1.0f);
		// Half volume of a 0.5 slider setting: 0.5 × 0.5 = 0.25.
		Assert.Equal(0.25f, Playing(music, calm).volume, 0.06f);	// the fade stops within 0.05 of its target
	}
}
