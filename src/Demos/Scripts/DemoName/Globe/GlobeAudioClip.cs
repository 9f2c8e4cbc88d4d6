/*
 * Wraps an AudioSource, added at Awake, that plays only while a GlobeAudioManager exists and
 * registers with that manager. The manager then sets the volume from the clip's place on the
 * globe. Playback can start on enable, and stopping or destroying the component unregisters it.
 */
using UnityEngine;

public class GlobeAudioClip : MonoBehaviour
{	
	// User set properties
	public AudioClip m_clip;
	public bool m_playOnEnable = false;
	public bool m_loopOnEnable = false;
	
	AudioSource m_source;
	
	// Global parameters
	public float m_pitch = 1.0f;
	public float m_baseVolume = 1.0f;
	public float m_fallOffAngle = 30.0f;
	
	void Awake()
	{
		m_source = gameObject.AddComponent<AudioSource>();
		m_source.clip = m_clip;
		m_source.playOnAwake = false;
		
		m_source.Stop();
	}
	
	void OnEnable()
	{
		if(m_playOnEnable)
		{
			if(m_loopOnEnable)
			PlayLooped();
			else
			PlayOneShot();
		}
	}
	
	void OnDisable()
	{
		// Only clips that play on enable are stopped when disabled.
		if(m_playOnEnable)
		Stop();
	}
	
	void OnDestroy()
	{
		Stop();
	}
	
	public AudioSource Source()
	{
		return m_source;
	}
	
	public virtual void PlayLooped()
	{
		m_source.loop = true;	
		// Starts silent, so nothing is heard until the manager's next Update gives it a volume.
		m_source.volume = 0;
		m_source.pitch = m_pitch;
		
		if(GlobeAudioManager.Instance()!=null)
		{
			m_source.Play();
			GlobeAudioManager.Instance().ManageSource(this);
		}		
	}
	
	public void PlayOneShot()
	{
		SetupAndPlayOneShot();	
	}
	
	protected virtual void SetupAndPlayOneShot()
	{
		m_source.loop = false;
		m_source.volume = 0;
		m_source.pitch = m_pitch;
		
		if(GlobeAudioManager.Instance()!=null)
		{
			m_source.Play();
			GlobeAudioManager.Instance().ManageSource(this);
		}		
	}
	
	public void Stop()
	{
		m_source.Stop();
		
		if(GlobeAudioManager.Instance())
		GlobeAudioManager.Instance().RemovedManagedSource(this);
	}
	
	public bool IsPlaying()
	{
		return m_source.isPlaying;
	}
}
