// Passes the OnBecameVisible / OnBecameInvisible messages of the renderer it sits on to callbacks registered by other objects.
using UnityEngine;
using System.Collections.Generic;

public class RelayVisibilityMessages : MonoBehaviour
{
	public delegate void VisibilityCallback();

	public List<VisibilityCallback> m_visibleCallbacks = new List<VisibilityCallback>(2);
	public List<VisibilityCallback> m_invisibleCallbacks = new List<VisibilityCallback>(2);

	void OnBecameVisible()
	{
		foreach ( VisibilityCallback callback in m_visibleCallbacks.ToArray() )
		{
			callback();
		}
	}

	void OnBecameInvisible()
	{
		foreach ( VisibilityCallback callback in m_invisibleCallbacks.ToArray() )
		{
			callback();
		}
	}
}
