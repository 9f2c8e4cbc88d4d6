/*
 * Plays a story cutscene and then returns to the front end. Awake builds a loading screen, fills
 * captions and frame images from the pending StoryData, and queues the matching camera animation.
 * Update then steps through three phases: an opaque "Intel incoming..." screen, the story with the
 * loading screen faded out, and a loading screen that fades back in and loads "Frontend" once
 * fully opaque. With no pending story it goes straight to loading.
 */
using UnityEngine;

/// <summary>
///  PawnOff only.
/// </summary>
public class StorySequence : MonoBehaviour
{
	public SpriteText[]						m_captions;
	public AnimationClip[]					m_cameraAnims;
	public Transform						m_storyImages;

	public int								m_debugPlayStory;

	private GameObject						m_loadingScreen;
	private Color							m_loadingScreenColor = Color.white;
	private float							m_targetLoadingAlpha = 1f;

	private SpriteText						m_skipButton;
	private enum ePhase
	{
		PHASE_INTEL_INCOMING,
		PHASE_STORY,
		PHASE_LOADING
	}

	private float							m_timer;
	private ePhase							m_phase;

	private void Awake()
	{
		// Phone-shaped screens load the "_iphone" prefab variant.
		string loadingPath = "UI/StoryLoadingScreen" + (Device.IsPhone() ? "_iphone" : string.Empty);

		GameObject	prefab = Resources.Load(loadingPath, typeof(GameObject)) as GameObject;
		m_loadingScreen	   = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;   

		Transform skip	= transform.FindChild("SkipButton");
		m_skipButton	= skip.GetComponentInChildren<SpriteText>();

		HideAllFrameImages();
		ShowFrameImage("Background");

		// Creates GameData from its prefab when Instance returns null, before any player data is
		// read.
		if (GameData.Instance() == null)
		{
			GameObject	prefab1	= Resources.Load("GameData", typeof(GameObject)) as GameObject;
			GameObject			g1		= Object.Instantiate(prefab1, Vector3.zero, Quaternion.identity) as GameObject;   
			g1.name = "GameData";
		}

		StoryData data = GameData.GetPlayerData().GetPendingStoryData();
		if(Application.isEditor)
		{
			// In the editor, a positive m_debugPlayStory replaces the pending story with the story
			// at that index.
			if(m_debugPlayStory > 0)
			{
				data = GameData.GetPlayerData().GetStoryData(m_debugPlayStory);
			}
		}
		if (data)
		{
			// The story is marked played as soon as it starts, so skipping it still counts as
			// played.
			data.m_storyPlayed = true;
			
			int i = 0;
			for (i = 0; i < data.m_numFrames; i++)
			{
				// Caption slots past the array end or set to null are skipped; data.m_captions
				// must have at least m_numFrames entries.
				if (i < m_captions.Length && m_captions[i] != null)
				{
					m_captions[i].gameObject.active = true;
					m_captions[i].Text = data.m_captions[i];
					m_captions[i].UpdateMesh();
				}

				if (i < data.m_images.Length)
				{
					ShowFrameImage(data.m_images[i]);
				}
			}
			// Here i equals m_numFrames, so every caption slot past the story's frames is hidden.
			while (i < m_captions.Length)
			{
				m_captions[i++].gameObject.active = false;
			}
			
			// The clip index is the frame count minus one: a 3-frame story uses m_cameraAnims[2],
			// so m_numFrames must be between 1 and the array length.
			Camera.mainCamera.animation.AddClip(m_cameraAnims[data.m_numFrames - 1], "StorySequence");

			StartIntelIncomingPhase();
		}
		else
		{
			StartLoadingPhase();
		}
	}

	private void Update()
	{
		if (m_phase == ePhase.PHASE_INTEL_INCOMING)
		{
			// m_timer counts from the start of the scene and is never reset, so the intel screen
			// lasts about 3 seconds.
			if (m_timer > 3f)
			{
				StartStoryPhase();
			}
		}
		else if (m_phase == ePhase.PHASE_STORY)
		{
			// Blinks the skip label: sin(t*3) is positive for about 1.05 s of each 2.09 s cycle.
			m_skipButton.renderer.enabled = Mathf.Sin(m_timer * 3f) > 0f;

			if (!Camera.mainCamera.animation.isPlaying)
			{
				StartLoadingPhase();
			}
		}
		else if (m_phase == ePhase.PHASE_LOADING)
		{
			// Exact equality works because UpdateLoadingScreenAlpha snaps alpha onto the target.
			// With no story the alpha starts at 1, so Frontend loads on the first frame.
			if (m_loadingScreenColor.a == m_targetLoadingAlpha)
			{
				LoadScene.Instance().LoadLevel("Frontend");
			}
		}

		m_timer += Time.deltaTime;

		UpdateLoadingScreenAlpha();
	}

	public void OnButtonPressed(string buttonName)
	{
		// Skip jumps to the loading phase from any phase.
		if (buttonName == "SkipButton")
		{
			StartLoadingPhase();
		}
	}

	private void HideAllFrameImages()
	{
		MeshRenderer[] meshRenderers = m_storyImages.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			meshRenderer.enabled = false;
		}

	}

	/// <summary>
	/// Enables only the first renderer under m_storyImages with this name; an unknown name changes
	/// nothing.
	/// </summary>
	private void ShowFrameImage(string imageName)
	{
		MeshRenderer[] meshRenderers = m_storyImages.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			if (meshRenderer.name == imageName)
			{
				meshRenderer.enabled = true;

				return;
			}
		}

	}

	private void StartIntelIncomingPhase()
	{
		m_phase				= ePhase.PHASE_INTEL_INCOMING;
		m_targetLoadingAlpha	= 1f;

		SpriteText uiText = m_loadingScreen.transform.GetComponentInChildren<SpriteText>();
		uiText.Text = "Intel incoming...";
		uiText.UpdateMesh();

		m_skipButton.renderer.enabled = false;
	}

	private void StartStoryPhase()
	{
		m_phase				= ePhase.PHASE_STORY;
		m_targetLoadingAlpha	= 0f;

		Camera.mainCamera.animation.Play("StorySequence");
	}

	private void StartLoadingPhase()
	{
		m_phase				= ePhase.PHASE_LOADING;
		m_targetLoadingAlpha	= 1f;

		
		SpriteText uiText = m_loadingScreen.transform.GetComponentInChildren<SpriteText>();
		uiText.Text = "Loading...";
		uiText.UpdateMesh();

		m_skipButton.renderer.enabled = false;
	}

	private void UpdateLoadingScreenAlpha()
	{
		if (m_loadingScreenColor.a == m_targetLoadingAlpha)
		{
			return;
		}

		// Alpha moves by deltaTime each frame, so a full fade takes about one second.
		if (m_loadingScreenColor.a < m_targetLoadingAlpha)
		{
			m_loadingScreenColor.a += Time.deltaTime;
		}
		else if (m_loadingScreenColor.a > m_targetLoadingAlpha)
		{
			m_loadingScreenColor.a -= Time.deltaTime;
		}

		// Snaps alpha onto the target once SloppyCompare with tolerance 0.05 passes, which lets
		// the equality checks end the fade.
		if (MathUtils.SloppyCompare(m_loadingScreenColor.a, m_targetLoadingAlpha, 0.05f))
		{
			m_loadingScreenColor.a = m_targetLoadingAlpha;
		}

		// Writes the color to every renderer under the loading screen whose material has a _Color
		// property.
		MeshRenderer[] meshRenderers = m_loadingScreen.transform.GetComponentsInChildren<MeshRenderer>();

		foreach (MeshRenderer meshRenderer in meshRenderers)
		{
			if (meshRenderer.material.HasProperty("_Color"))
			{
				meshRenderer.material.SetColor("_Color", m_loadingScreenColor);
			}
		}
	}
}
