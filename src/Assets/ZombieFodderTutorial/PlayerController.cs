using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Controllers the players.
/// 
/// At the moment, this is called PlayerController unfortunately, and that's *not* controlling the local player,
/// it's looking after all the players (like global hacky utilities.)
/// </summary>
class PlayerController : MonoBehaviour
{
	List<Player> m_allPlayers;
	List<Player> m_opponentPlayers;
	List<Player> m_locallyVisibleOpponents;
	List<Player> m_locallyInvisibleOpponents;
	Player m_localPlayer;

	private static PlayerController g_instance = null;
	private static Rect g_rect = new Rect(0.0f, 0.0f, 100.0f, 20.0f);

	public static PlayerController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;

		// GameObject.FindObjectsOfType<Player> does not exist in Unity - we have to search by type ourselves,
		// and then cast back to our required type.
		m_allPlayers = new List<Player>((Object.FindObjectsOfType(typeof(Player)) as Player[]));

		m_opponentPlayers = new List<Player>(m_allPlayers);
		LocalPlayer localPlayer = (Object.FindObjectOfType(typeof(LocalPlayer)) as LocalPlayer);
		m_localPlayer = localPlayer.GetComponent<Player>();

		m_opponentPlayers.Remove(m_localPlayer);
		m_locallyVisibleOpponents = new List<Player>(m_opponentPlayers.Count);
		m_locallyInvisibleOpponents = new List<Player>(m_opponentPlayers);
	}

	public bool IsWithinRangeOfPlayer(Vector3 position, float distance)
	{
		float distSq = distance * distance;

		foreach (Player player in m_allPlayers)
		{
			Vector3 diff = position - player.transform.position;
			if (diff.sqrMagnitude < distSq) return true;
		}

		return false;
	}

	public bool IsWithinRangeOfLocalPlayer(Vector3 position, float distance)
	{
		Vector3 diff = position - m_localPlayer.transform.position;
		return (diff.sqrMagnitude < distance*distance);
	}

	public Vector3 GetLocalPlayerSpawnPoint()
	{
		return m_localPlayer.GetSpawnPoint();
	}

	private void Update()
	{
		// Only the opponents that were visible at the start of this frame are checked for becoming hidden.
		int numLocalVisibleOpponents = m_locallyVisibleOpponents.Count;

		// Go through all the opponents that are currently invisible.
		for (int i = m_locallyInvisibleOpponents.Count - 1; i >= 0; --i)
		{
			Player player = m_locallyInvisibleOpponents[i];

			// Transition to visible.
			if (m_localPlayer.CanSeePoint(player.transform.position))
			{
				// Remove the player from the invisible players and add them to the visible players list.
				m_locallyInvisibleOpponents.RemoveAt(i);
				m_locallyVisibleOpponents.Add(player);
				player.m_timeVisible = 0.0f;

				if (player.m_isTeamMate == false)
				{
					player.SetVisible(true, false);
				}
			}
			else
			{
				player.m_timeInvisible += Time.deltaTime;
			}
		}

		// Go through all the opponents that are currently visible.
		for (int i = numLocalVisibleOpponents - 1; i >= 0; --i)
		{
			Player player = m_locallyVisibleOpponents[i];

			// Transition to invisible.
			if (!m_localPlayer.CanSeePoint(player.transform.position))
			{
				// Remove the player from the visible players and add them to the invisible players list.
				m_locallyVisibleOpponents.RemoveAt(i);
				m_locallyInvisibleOpponents.Add(player);
				player.m_timeInvisible = 0.0f;

				if (player.m_isTeamMate == false)
				{
					player.SetVisible(false, false);
				}
			}
			else
			{
				player.m_timeVisible += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Displays the names above each opponent that became visible less than three seconds ago.
	/// </summary>
	void OnGUI()
	{
		foreach (Player player in m_locallyVisibleOpponents)
		{
			if (player.m_timeVisible < 3.0f)
			{
				Vector3 screenPosition = Camera.mainCamera.WorldToScreenPoint(player.transform.position);
				
				g_rect.x = screenPosition.x;
				g_rect.y = Screen.height - screenPosition.y - 20.0f;
				
				GUI.Label(g_rect,player.m_playerName);
			}
		}
	}
}
