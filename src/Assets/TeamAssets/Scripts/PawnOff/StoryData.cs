/*
 * Per-story record of frames, captions and images, plus a played flag saved in the profile under
 * the object's name followed by "Played". A story with zero frames always starts as played.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// PawnOff only.
/// </summary>
public class StoryData : MonoBehaviour 
{
	public bool m_storyPlayed;

	public int m_numFrames;
	public string[] m_captions;
	public string[] m_images;

	void Awake()
	{
		if (m_numFrames == 0)
		{
			m_storyPlayed = true;
		}
	}
	public void OnLoadProfile(SerializationInfo info)
	{
		// SerializationInfo.GetValue throws when the key is missing from the profile.
		m_storyPlayed = (bool)info.GetValue(this.name + "Played", typeof(bool));
	}

	public void OnSaveProfile(SerializationInfo info)
	{
		info.AddValue(this.name + "Played", m_storyPlayed);
	}

	public void OnResetProfile() 
	{
		m_storyPlayed = m_numFrames == 0;
	}

	
}
