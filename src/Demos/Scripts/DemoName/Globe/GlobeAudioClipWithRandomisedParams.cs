/*
 * Picks a new pitch between m_minPitch and m_maxPitch before each looped or one-shot play.
 */
using UnityEngine;

class GlobeAudioClipWithRandomisedParams : GlobeAudioClip
{
	public float m_minPitch = 0.8f;
	public float m_maxPitch = 1.2f;
	
	public override void PlayLooped()
	{
		m_pitch = Random.Range(m_minPitch, m_maxPitch);
		base.PlayLooped();
	}
	
	protected override void SetupAndPlayOneShot()
	{
		m_pitch = Random.Range(m_minPitch, m_maxPitch);
		base.SetupAndPlayOneShot();
	}
}
