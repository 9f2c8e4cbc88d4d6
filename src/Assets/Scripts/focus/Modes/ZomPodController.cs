// The exterminate mode's pods: the ZomPods under this object when it is made (LevelCreator parents them to it); a pod
// leaves the list when it is killed.
using UnityEngine;
using System.Collections.Generic;

public class ZomPodController : MonoBehaviour
{
	public List<ZomPod>	m_zomPods = new List<ZomPod>(32);

	private int			m_totalNumZomPods = 0;

	private static ZomPodController g_instance = null;

	public static ZomPodController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;

		m_zomPods.Clear();
		m_zomPods.AddRange( gameObject.GetComponentsInChildren<ZomPod>() );
		m_totalNumZomPods = m_zomPods.Count;
	}

	void OnDestroy()
	{
		if ( g_instance == this )
		{
			g_instance = null;
		}
	}

	public int GetTotalNumZomPods()
	{
		return m_totalNumZomPods;
	}

	public int GetNumZomPodsRemaining()
	{
		return m_zomPods.Count;
	}

	public void OnZomPodKilled( ZomPod pod )
	{
		m_zomPods.Remove( pod );
	}
}
