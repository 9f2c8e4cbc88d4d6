/*
 * Tests the old game's story scene. CreateGameData builds GameData with a one-frame story under
 * PlayerData, a tagged camera with an Animation, and the registered loading screen prefab.
 * CreateStorySequence then builds the sequence that reads them. Each test drives time with Run and
 * checks the camera animation, the loading screen's text and the levels requested, for a pending
 * story, an already played one and a skipped one.
 */
using UnityEngine;
using Xunit;

namespace GameTests;

public class J47_StoryAndCredits : GameTest
{
	// The old game's data (GameData with its PlayerData and the level 1 story under it), the camera and the loading screen prefab.
	static StoryData CreateGameData(bool storyPlayed)
	{
		// Assigned inside the Create callback so the method can return the story it built;
		// storyPlayed sets whether the story counts as already shown.
		StoryData story = null;
		Create<GameData>("GameData", g =>
		{
			GameObject player = Child(g.gameObject, "PlayerData");
			player.AddComponent<PlayerData>();
			story = Child(player, "Level01_Story").AddComponent<StoryData>();
			story.m_numFrames = 1;
			story.m_captions = new[] { "The outbreak began in the favelas." };
			story.m_images = new[] { "Frame1" };
			story.m_storyPlayed = storyPlayed;
			Child(g.gameObject, "LoadScene").AddComponent<LoadScene>();
		});
		GameObject camera = new GameObject("Main Camera");
		// The tag lets Camera.mainCamera find this camera, and its Animation is what the tests
		// check with isPlaying.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<Animation>();
		GameObject loading = new GameObject("StoryLoadingScreen");
		loading.AddComponent<SpriteText>();
		loading.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		Engine.RegisterPrefab("UI/StoryLoadingScreen", loading);
		return story;
	}

	static StorySequence CreateStorySequence()
	{
		return Create<StorySequence>("StorySequence", s =>
		{
			s.m_captions = new[] { Child(s.gameObject, "Caption1").AddComponent<SpriteText>() };
			s.m_cameraAnims = new[] { new AnimationClip { length = 2.0f } };
			s.m_storyImages = Child(s.gameObject, "Images").transform;
			foreach (string image in new[] { "Background", "Frame1", "Frame2" })
			{
				Child(s.m_storyImages.gameObject, image).AddComponent<MeshRenderer>();
			}
			GameObject skip = Child(s.gameObject, "SkipButton");
			skip.AddComponent<SpriteText>();
			skip.AddComponent<MeshRenderer>();
		});
	}

	static string LoadingText()
	{
		// Reads the text from the instantiated copy of the registered loading screen prefab, which
		// is found by its "(Clone)" name.
		return GameObject.Find("StoryLoadingScreen(Clone)").GetComponent<SpriteText>().Text;
	}

	[Fact]
	public void PendingStoryPlaysThenTheFrontEndIsLoaded()
	{
		StoryData story = CreateGameData(false);
		StorySequence sequence = CreateStorySequence();
		Transform images = sequence.m_storyImages;

		// Checked with no Run, so the story is marked as played as soon as the sequence is
		// created.
		Assert.True(story.m_storyPlayed);
		Assert.Equal("The outbreak began in the favelas.", sequence.m_captions[0].Text);
		Assert.True(images.Find("Frame1").renderer.enabled);
		Assert.False(images.Find("Frame2").renderer.enabled);
		Assert.Equal("Intel incoming...", LoadingText());

		// Timing: at 3.5 s the camera is still playing and nothing has been requested; 2.0 s later
		// the loading text shows, and 1.5 s after that the empty scene and then the front end are
		// asked for.
		Run(3.5f);
		Assert.True(Camera.mainCamera.animation.isPlaying);
		Assert.Empty(Engine.LevelsRequested);

		// When the camera has played the story the loading screen fades in and the front end is asked for.
		Run(2.0f);
		Assert.Equal("Loading...", LoadingText());
		Run(1.5f);
		Assert.Equal(new[] { "EmptyScene", "Frontend" }, Engine.LevelsRequested.ToArray());
	}

	[Fact]
	public void PlayedStoryIsNotShownAgainAndSkipEndsAStory()
	{
		CreateGameData(true);
		CreateStorySequence();
		Assert.Equal("Loading...", LoadingText());
		Assert.False(Camera.mainCamera.animation.isPlaying);
		Run(1.5f);
		Assert.Equal("Frontend", Engine.LevelsRequested[^1]);

		// The exact comparison at the end of this test relies on Reset leaving the request list
		// empty.
		Engine.Reset();
		CreateGameData(false);
		StorySequence sequence = CreateStorySequence();
		Run(3.5f);
		Assert.True(Camera.mainCamera.animation.isPlaying);
		// Skipping while the camera animation plays changes the text at once, without any Run.
		sequence.OnButtonPressed("SkipButton");
		Assert.Equal("Loading...", LoadingText());
		Run(1.5f);
		Assert.Equal(new[] { "EmptyScene", "Frontend" }, Engine.LevelsRequested.ToArray());
	}
}
