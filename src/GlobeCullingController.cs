/*
 * Keeps a scene-wide list of globe culled objects. Each frame it passes every listed object the
 * globe camera's forward direction so the object can update its own state. Awake publishes the
 * instance and OnDestroy clears it, so Instance returns null outside that lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

class GlobeCullingController : MonoBehaviour
{
	private static GlobeCullingController g_instance = null;	
	public static GlobeCullingController Instance()
	{
		return g_instance;
	}
	private void Awake()
	{
		g_instance = this;
	}
	private void OnDestroy()
	{
		g_instance = null;
	}

	private int m_culledObjects = 0;
	private List<GlobeCulledObject> m_objectsToCull = new List<GlobeCulledObject>( 256 );

	public void Add( GlobeCulledObject obj )
	{
		m_objectsToCull.Add( obj );
	}

	public void Remove( GlobeCulledObject obj )
	{
		m_objectsToCull.Remove( obj );
	}

	private void Update()
	{
		m_culledObjects = 0;
		Vector3 cameraForward = GlobeController.Instance().GetCamera().transform.forward;
		foreach( GlobeCulledObject obj in m_objectsToCull )
		{
			obj.UpdateState( cameraForward );
		}
	}
}
