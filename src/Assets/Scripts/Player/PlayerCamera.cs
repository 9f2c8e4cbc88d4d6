/*
 * Follows the local player, placing the camera at an offset scaled by a zoom value and looking at
 * the player. The user zoom set through Zoom is saved to PlayerPreferences on destroy and restored
 * in Start. Each frame, Update eases that zoom back inside its limits and blends it with the
 * closest enemy's distance into a position scale. It then places the camera.
 */
using UnityEngine;
using System.Collections;

class PlayerCamera : MonoBehaviour
{
	Transform m_player;
	public Vector3 m_lookAtOffset = Vector3.zero;
	public Vector3 m_positionOffset = Vector3.zero;
	public Vector3 m_offset = Vector3.zero;
	public float m_minZoom = 0.2f;
	public float m_maxZoom = 0.85f;

	Vector3 m_targetPositionOffset = Vector3.zero;
	Vector3 m_currentPositionOffset = Vector3.zero;
	float m_zoomScale = 1.0f;
	float m_currentEnemyZoom = 1.0f;

	float m_lastZoomTime = -100f;

	static PlayerCamera g_instance = null;
	public static PlayerCamera Instance() 
	{ 
		return g_instance; 
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy() 
	{
		PlayerPreferences.Instance().m_playerCameraZoomScale = m_zoomScale;
	}

	IEnumerator Start()
	{
		// Update reads the player's transform, so the component stays off until the player exists.
		// It then runs Update once so the camera is placed right away.
		enabled = false;

		LocalPlayer player = LocalPlayer.Instance();

		while(player == null)
		{
			yield return null;
			player = LocalPlayer.Instance();
		}

		m_player = player.transform;
		m_currentPositionOffset = m_positionOffset;
		m_targetPositionOffset = m_positionOffset;
		m_zoomScale = PlayerPreferences.Instance().m_playerCameraZoomScale;
		SetPositionScale(m_zoomScale);

		enabled = true;

		Update();
	}

	void Update()
	{
		LocalPlayer localPlayer = LocalPlayer.Instance();
		m_player = localPlayer.transform;

		// For 0.05 seconds after a Zoom call the scale may sit outside m_minZoom to m_maxZoom.
		// After that it moves 2.5% of the gap back toward the limit each frame.
		if(Time.time - m_lastZoomTime > 0.05f)
		{
			if(m_zoomScale > m_maxZoom)
			{
				m_zoomScale = Mathf.Lerp(m_zoomScale, m_maxZoom, 0.025f);
			}
			else if(m_zoomScale < m_minZoom)
			{
				m_zoomScale = Mathf.Lerp(m_zoomScale, m_minZoom, 0.025f);
			}
		}

		// Let's pull closer to the player when the enemies are closer...
		float minZoom = Mathf.Lerp(0.2f, 0.8f, m_zoomScale);
		float maxZoom = Mathf.Lerp(0.4f, 1.2f, m_zoomScale);

		float closestEnemyDistance = EnemyUpdateController.Instance().GetClosestEnemyDistance();
		float target = Mathf.InverseLerp(0.0f, 10.0f, closestEnemyDistance);

		// For example, a zoom scale of 0.5 gives a range of 0.5 to 0.8. An enemy 5 units away sets
		// a target of 0.5, which is approached at 0.1 per second, giving a final scale of 0.65.
		m_currentEnemyZoom = Mathf.MoveTowards(m_currentEnemyZoom, target, 0.1f * Time.deltaTime);
		float finalZoomScale = Mathf.Lerp(minZoom, maxZoom, m_currentEnemyZoom);
	
		SetPositionScale(finalZoomScale);
		m_currentPositionOffset = Vector3.Lerp(m_currentPositionOffset, m_targetPositionOffset, 1.0f);
		transform.position = m_player.position + m_currentPositionOffset + m_lookAtOffset + m_offset * m_zoomScale;
		transform.LookAt(m_player.position + m_lookAtOffset + m_offset * m_zoomScale);
	}

	public void Zoom(float zoomInAmount, Vector3 touchWorldPosition)
	{
		m_lastZoomTime = Time.time;
		m_zoomScale -= zoomInAmount;
		m_zoomScale = Mathf.Clamp(m_zoomScale, 0.0f, 1.0f); 
	}

	public float GetZoomScale()
	{
		return m_zoomScale;
	}

	public void SetPositionScale(float scale)
	{
		m_targetPositionOffset = m_positionOffset * scale;
	}

	public Vector3 GetPlayerPosition()
	{
		return m_player.transform.position;
	}
}
