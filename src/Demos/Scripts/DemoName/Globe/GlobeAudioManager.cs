/*
 * A singleton that, each frame, sets the volume of each registered globe clip from the angle
 * between the camera direction and the clip's position. It starts and stops looped sources
 * according to whether they are audible.
 */
using UnityEngine;
using System.Collections.Generic;

class GlobeAudioManager : MonoBehaviour
{
	List<GlobeAudioClip> m_managedSources = new List<GlobeAudioClip>(64);
	
	private static GlobeAudioManager g_instance = null;
	public static GlobeAudioManager Instance()
    {
	    return g_instance;
    }
	
	
	void Awake()
	{
		g_instance = this;
	}
	
	public void ManageSource( GlobeAudioClip source )
	{
		if(!m_managedSources.Contains(source))
		{
			m_managedSources.Add(source);
		}
	}
	
	public void RemovedManagedSource( GlobeAudioClip source )
	{
		m_managedSources.Remove(source);
	}

	void Update()
	{
		if(GlobeController.Instance()==null)
		return;
		
		Vector3 cameraPosition = GlobeController.Instance().GetCameraPosition();
		Vector3 cameraDirection = cameraPosition.normalized;
		
		// Iterating backwards lets destroyed or inactive clips be removed without skipping
		// entries.
		for(int i=m_managedSources.Count-1; i>=0; --i)
		{
			GlobeAudioClip clip = m_managedSources[i];
			
			if(clip!=null && clip.gameObject.active)
			{
				AudioSource source = clip.Source();
				
				if(source.loop)
				{
					SetVolume( clip, cameraDirection );
					
					if(source.volume>0)
					{
						if(!source.isPlaying)
						source.Play();
					}
					else
						source.Stop();
				}
				else
				{
					// One-shots get volume updates only while they are playing, and are never
					// restarted here.
					if(source.isPlaying)
						SetVolume( clip, cameraDirection );
				}
			}
			else
			m_managedSources.RemoveAt(i);
		}		
	}
	
	void SetVolume( GlobeAudioClip sourceParams, Vector3 cameraDirection )
	{
		float angle = Vector3.Angle(cameraDirection, sourceParams.transform.position);
		
		// InverseLerp gives 1 at 0° and falls to 0 at the fall-off angle and beyond. With a 30°
		// fall-off, a clip 15° away gets half its base volume, times the SFX volume.
		sourceParams.Source().volume = sourceParams.m_baseVolume * Mathf.InverseLerp(sourceParams.m_fallOffAngle, 0, angle) * PlayerPreferences.Instance().m_sfxVolume;
	}
}
