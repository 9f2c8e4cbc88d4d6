using System.Collections.Generic;
using UnityEngine;

// Calls the registered immediate-mode GUI renderers (health bars, cursors...) from one OnGUI.
public class GUIManager : MonoBehaviour
{
	private static GUIManager g_instance = null;

	private List<OnGUIRenderCallback> m_renderers = new List<OnGUIRenderCallback>( 16 );

	public static GUIManager Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public void RegisterGUIRenderer( OnGUIRenderCallback renderer )
	{
		if ( !m_renderers.Contains( renderer ) )
		{
			m_renderers.Add( renderer );
		}
	}

	public void UnRegisterGUIRenderer( OnGUIRenderCallback renderer )
	{
		m_renderers.Remove( renderer );
	}

	void OnGUI()
	{
		// copy: a renderer may unregister itself while drawing
		OnGUIRenderCallback[] renderers = m_renderers.ToArray();
		foreach ( OnGUIRenderCallback renderer in renderers )
		{
			renderer();
		}
	}
}
