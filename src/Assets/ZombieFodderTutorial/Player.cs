using UnityEngine;

/// <summary>
/// This class is responsible for managing the players (we currently have two sets of playable characters,
/// Somali (the side we're playing as), and Americans (the team we're fighting).  This class manages
/// visibility in a somewhat lame way: everyone can see eachother all the time, no matter what.
/// 
/// eg: in this game, the two players are Somali (us), and the Amercians (the enemy), but the system allows multiple players in each team.
/// </summary>
[RequireComponent(typeof (PlayerState))]
class Player : MonoBehaviour {

	public float m_timeVisible = 0.0f;
	public float m_timeInvisible = 0.0f;
	public string m_playerName;						// The players name (as it appears above their head).
	public bool m_isTeamMate = true;				// Set to true for the team mates (Americans), false for the enemy (Somali).

	private float m_targetAlpha = 1.0f;
	private float m_currentAlpha = 1.0f;
	private Vector3 m_spawnPoint = Vector3.zero;

	private void Start()
	{
		m_spawnPoint = transform.position;
	}

	public Vector3 GetSpawnPoint()
	{
		return m_spawnPoint;
	}

	public bool CanSeePoint(Vector3 point)
	{
		Vector3 dir = point - transform.position;
		Ray ray = new Ray(transform.position, dir);

		// Nothing behind the player can be seen.
		if (Vector3.Dot(ray.direction, transform.forward) < -0.7f)
		{
			return false;
		}

		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 100.0f, LayerManager.m_solidWorldLayers))
		{
			if (hitInfo.distance*hitInfo.distance > dir.sqrMagnitude)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return true;
	}

	public void SetVisible(bool isVisible, bool setImmediately)
	{
		m_targetAlpha = isVisible ? 1.0f : 0.0f;

		if (setImmediately)
		{
			m_currentAlpha = m_targetAlpha;
		}

		if (setImmediately && !isVisible)
		{
			GameObjectUtils.ToggleRendering(transform, false);
		}
		else
		{
			GameObjectUtils.ToggleRendering(transform, true);
		}

		if (isVisible && m_currentAlpha == m_targetAlpha)
		{
			GameObjectUtils.SwitchShader(transform, "Diffuse");
		}
		else
		{
			GameObjectUtils.SwitchShader(transform, "Transparent/Diffuse");
		}
	}

	public void Update()
	{
		UpdateAlpha(Time.deltaTime);
	}

	private void UpdateAlpha(float dt)
	{
		if (m_currentAlpha == m_targetAlpha) return;

		m_currentAlpha += m_currentAlpha < m_targetAlpha ? dt : -dt;
		if (m_currentAlpha >= 1.0f)
		{
			SetVisible(true, true);
		}
		else if (m_currentAlpha <= 0.0f)
		{
			SetVisible(false, true);
		}
		else
		{
			GameObjectUtils.SetMaterialAlpha(transform, m_currentAlpha);
		}
	}
}
