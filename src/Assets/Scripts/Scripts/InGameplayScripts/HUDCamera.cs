using UnityEngine;

/// <summary>
/// Singleton helper class to access the camera rendering the HUD
/// </summary>
public class HUDCamera : MonoBehaviour
{
	private static HUDCamera g_instance = null;
	public static HUDCamera Instance() { return g_instance; }

	private Camera m_camera;

	void Awake()
	{
		g_instance = this;
		m_camera = camera;
	}

	public Camera GetCamera()
	{
		return m_camera;
	}
}
