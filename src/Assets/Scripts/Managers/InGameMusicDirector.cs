/*
 * Chooses the in-game music intensity from a combat value between 0 and 1 that enemy attacks raise
 * and quiet time lowers. Start waits for GameState. Update then waits for the game to start, and
 * after that maps the value each frame to a low, mid or high MusicManager call until every local
 * soldier is dead and cannot be revived.
 */
using UnityEngine;
using System.Collections;

class InGameMusicDirector : MonoBehaviour
{
	enum eState
	{
		WAITING_FOR_START,
		IN_GAME_LOW,
		IN_GAME_MID,
		IN_GAME_HIGH,
	}

	GameState m_gameState;
	MusicManager m_musicManager;
	eState m_state;
	bool m_playersDead;
	
	float m_attackIntensity;
	float m_lastAttackTime = -100.0f;

	static InGameMusicDirector g_instance = null;
	public static InGameMusicDirector Instance() 
	{ 
		return g_instance; 
	}

	void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Update checks m_gameState for null, so it can run before this loop finishes.
	/// </summary>
	IEnumerator Start()
	{
		while(GameState.Instance() == null)
		{
			yield return null;
		}

		m_gameState = GameState.Instance();
		m_musicManager = MusicManager.Instance();
	}

	void Update()
	{
		switch(m_state)
		{
		case eState.WAITING_FOR_START:
			{
				if(m_gameState != null && m_gameState.HasStarted())
				{
					m_musicManager.OnHelicopterDropOff();
					m_state = eState.IN_GAME_LOW;
				}
			} break;
		case eState.IN_GAME_LOW:
		case eState.IN_GAME_MID:
		case eState.IN_GAME_HIGH:
			{
				if(!m_musicManager.IsInGame() || m_musicManager.IsTransitioning())
					return;

				// m_playersDead is never cleared here, so once it is set the director stops
				// driving the music.
				if(m_playersDead)
					return;

				m_attackIntensity = Mathf.Clamp01(m_attackIntensity);

				// For example, an intensity of 0.1 gives midT 0.5 and a low-intensity strength of
				// 0.6.
				if(m_attackIntensity < 0.2f)
				{
					float midT = m_attackIntensity / 0.2f;
					m_musicManager.OnInGameLowIntenisty(0.5f + 0.2f * midT);
					m_state = eState.IN_GAME_LOW;
				}
				else if(m_attackIntensity < 0.7f)
				{
					float midT = (m_attackIntensity - 0.2f) / 0.8f;
					m_musicManager.OnInGameMidIntenisty(0.7f + 0.2f * midT);
					m_state = eState.IN_GAME_HIGH;
				}
				else
				{
					float midT = (m_attackIntensity - 0.7f) / 0.3f;
					m_musicManager.OnInGameHighIntenisty(0.9f + 0.1f * midT);
					m_state = eState.IN_GAME_HIGH;
				}

				// After 3 seconds without an attack the value falls by 0.1 per second, so a full
				// 1.0 drains in 10 seconds. This and the health floor below only affect the band
				// chosen on the next frame.
				if(Time.time - m_lastAttackTime > 3.0f)
				{
					m_attackIntensity -= 0.1f * Time.deltaTime;
				}

				float health = LocalSoldierController.Instance().GetTotalSoldierHealth();
				
				if(health < 0.3f)
				{
					m_attackIntensity = Mathf.Max(m_attackIntensity, 0.4f);
				}

				if(LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
				{
					m_musicManager.OnPlayerDead();
					m_playersDead = true;
				}
			} break;
		}
	}

	public void OnEnemyAttacking()
	{
		// The value is not clamped here; Update clamps it. Four attacks from zero reach 0.8, which
		// is in the high band.
		m_attackIntensity += 0.2f;
		m_lastAttackTime = Time.time;
	}

	public void ForceHighIntensity()
	{
		m_attackIntensity = 1.0f;
	}
}
