/*
 * Plays front-end interface sound effects through one component that registers itself as the
 * static instance in Awake. One-shot sounds go to a pair of AudioSources that are swapped after
 * each play, so a new sound starts on the other source and the previous one can keep ringing. The
 * helicopter has its own looping source, faded in by a coroutine after a delay and faded out when
 * the thumbprint scan plays or OnHelicopterFinish is called.
 */
using UnityEngine;
using System.Collections;

class FrontEndAudioManager : MonoBehaviour
{
	public SFXClip m_confirmButtonPress;
	public SFXClip m_cancelButtonPress;
	public SFXClip m_purchaseUpgradeButtonPress;
	public SFXClip m_purchaseWeaponButtonPress;
	public SFXClip m_caseHatchet;
	public SFXClip m_caseOpen;
	public SFXClip m_thumbPrintScan;
	public SFXClip m_helicopter;
	public SFXClip m_missionNodeSelected;
	public SFXClip m_changeWeaponButtonPress;

	AudioSource m_helicopterSource;
	/// <summary>
	/// Two sources allow two one-shots to overlap; a third play reuses the source of the first and
	/// cuts it off.
	/// </summary>
	AudioSource[] m_sources = new AudioSource[2];

	static FrontEndAudioManager g_instance = null;
	public static FrontEndAudioManager Instance() 
	{ 
		return g_instance; 
	}

	void Awake() 
	{
		g_instance = this;

		for(int i=0; i<m_sources.Length; ++i)
		{
			m_sources[i] = gameObject.AddComponent<AudioSource>();
		}
	}

	void PlayClip(AudioClip clip, float volume)
	{
		PlayClip(clip, volume, 1.0f);
	}

	void PlayClip(AudioClip clip, float volume, float pitch)
	{
		// Always plays on slot 0, then swaps the slots, so consecutive calls alternate between the
		// two sources.
		m_sources[0].volume = volume;
		m_sources[0].pitch = pitch;
		m_sources[0].clip = clip;
		m_sources[0].Play();
		
		AudioSource temp = m_sources[0];
		m_sources[0] = m_sources[1];
		m_sources[1] = temp;
	}
	
	void PlayClip(SFXClip clip)
	{
		PlayClip(clip.m_clip, clip.m_volume, 1.0f);
	}

	void PlayClip(SFXClip clip, float pitch)
	{
		PlayClip(clip.m_clip, clip.m_volume, pitch);
	}

	public void OnConfirmButtonPress()
	{
		PlayClip(m_confirmButtonPress);
	}

	public void OnCancelButtonPress()
	{
		PlayClip(m_cancelButtonPress);
	}

	public void OnPurchaseUpgradeButtonPress()
	{
		PlayClip(m_purchaseUpgradeButtonPress);
	}

	public void OnPurchaseWeaponButtonPress()
	{
		PlayClip(m_purchaseWeaponButtonPress);
	}

	public void OnChangeWeaponPress()
	{
		// Varies pitch by up to ten percent either way so repeated weapon changes do not sound
		// identical.
		float pitch = Random.Range(0.9f, 1.1f);
		PlayClip(m_changeWeaponButtonPress, pitch);
	}

	public void OnCaseHatchet()
	{
		PlayClip(m_caseHatchet);
	}
	
	public void OnCaseOpen()
	{
		PlayClip(m_caseOpen);
	}

	public void OnThumbPrintScan()
	{
		PlayClip(m_thumbPrintScan);
		OnHelicopterFinish();
	}

	public void OnMissionNodeSelected()
	{
		PlayClip(m_missionNodeSelected);
	}

	public void OnTriggerHelicopter()
	{
		// The helicopter source is created only here, so this must run before OnHelicopterFinish
		// or OnThumbPrintScan.
		m_helicopterSource = gameObject.AddComponent<AudioSource>();

		m_helicopterSource.clip = m_helicopter.m_clip;
		m_helicopterSource.loop = true;
		m_helicopterSource.volume = 0.0f;

		// Started by name so that StopCoroutine("FadeInHelicopter") in OnHelicopterFinish can
		// cancel it.
		StartCoroutine("FadeInHelicopter", m_helicopter.m_volume);
	}

	IEnumerator FadeInHelicopter(float volume)
	{
		yield return new WaitForSeconds(2.0f);

		m_helicopterSource.Play();

		while(m_helicopterSource.volume < volume)
		{
			// Rises 0.1 per second, so reaching a volume of 0.5 takes about five seconds after the
			// two-second delay.
			m_helicopterSource.volume = Mathf.MoveTowards(m_helicopterSource.volume, volume, 0.1f * Time.deltaTime);

			yield return null;
		}
	}

	public void OnHelicopterFinish()
	{
		StopCoroutine("FadeInHelicopter");
		StartCoroutine(FadeOutHelicopter());
	}

	IEnumerator FadeOutHelicopter()
	{
		while(m_helicopterSource.volume > 0.0f)
		{
			// Falls at half the fade-in rate: from 0.5 to silence takes about ten seconds before
			// the source is stopped.
			m_helicopterSource.volume = Mathf.MoveTowards(m_helicopterSource.volume, 0.0f, 0.05f * Time.deltaTime);

			yield return null;
		}

		m_helicopterSource.Stop();
	}
}
