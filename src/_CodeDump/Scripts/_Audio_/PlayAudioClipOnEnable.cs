/*
 * Plays a clip by ID each time its object is enabled; unless m_playOnAwake is set, the first
 * enable only marks it as seen.
 */
using UnityEngine;

public class PlayAudioClipOnEnable : MonoBehaviour
{
	public string m_ID;
	public bool m_playOnAwake;

	private bool m_hasEnabled;

	void OnEnable()
	{
		if (m_playOnAwake == false && m_hasEnabled == false)
		{
			m_hasEnabled = true;
			return;
		}
		
		m_hasEnabled = true;
		
		if (GeneralAudioManager.Instance() != null)
		{
			GeneralAudioManager.Instance().PlayClip(m_ID);
		}
	}
}
