/*
 * Plays the clip named by m_ID through GeneralAudioManager on each OnClick.
 */
using UnityEngine;

public class UIButtonAudioClip : MonoBehaviour
{
	public string m_ID;
	
	void OnClick()
	{
		GeneralAudioManager.Instance().PlayClip(m_ID);
	}
}
