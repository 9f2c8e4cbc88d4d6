/*
 * Tracks the player's mission score: XP from kills, intel pickups and chain bonuses, plus a chain
 * count. It shows HUD messages for each. Awake stores a static instance that Instance() returns.
 * Start waits for MessageManager2d, then reserves a tertiary message slot with no time limit, and
 * SetChain rewrites that slot. Until the slot exists, SetChain returns early. XP awards are scaled
 * by PlayerData15's multiplier and floored. The other pickups are passed straight to
 * CurrentMissionResults.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(Health))]
class PlayerScore : MonoBehaviour {

	
	private	int		m_intelCollected		= 0;
	private	int		m_xpCollected			= 0;
	private	float	m_money					= 0f;
	
	private int			m_numChainBonuses	= 0;
	private int			m_numSkillShots 	= 0;
	
	public int			m_xpForIntel		= 100;
	public int			m_intelNumXPBonus	= 25;
	
	private int			m_currentChainMessageID = -1;
	
	
	/// <summary>
	/// Every Awake overwrites this, so the most recently woken PlayerScore is the one Instance()
	/// returns.
	/// </summary>
	static private PlayerScore g_instance = null;
	void Awake()
	{
		g_instance = this;
	}
	static public PlayerScore Instance()
	{		
		return g_instance;		
	}
	
	public Vector3				m_chainBonusXPOffset = new Vector3(0.35f, -0.25f, 0.0f);
	private Color				m_xpColor			 = new Color(0.63f, 0.39f, 0.04f, 1.0f);
	
	public Vector3				m_skillShotRewardMessageOffset= new Vector3(0.75f, -0.25f, 0.0f);
	private int					m_skillShotTextID = -1;
	
	private float				m_lastSkillShotTime = -1000.0f;
	
	System.Collections.IEnumerator Start()
	{
		// Wait for REAL objects to load - locked in a loop of despair
		while (MessageManager2d.Instance() == null)
		{
			yield return 0;
		}
		
		// An infinite duration keeps the slot alive for reuse. The -1 it replaces is the
		// uninitialised marker that SetChain checks.
		m_currentChainMessageID = MessageManager2d.Instance().AddTertiaryMessage(string.Empty, float.PositiveInfinity);
	}
	public void SetChain(int chain)
	{
		if (m_currentChainMessageID == -1)
		{
			// Script Uninitialised.
			return;
		}
		
		// A chain of 1 or less writes an empty string, which blanks the slot.
		if (chain > 1)
		{
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, string.Format(Localization.instance.Get("TEXT_Hud_Msg_Target_Chain"), chain));
			}
			else
			{
				MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, "Target Chain x" + chain);
			}
		}
		else
		{
			MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, string.Empty);
		}
	}
	
	public void AwardChainBonus(int chain)
	{
		if (chain > 1)
		{
			// Per-kill XP is capped at 60 from chain 10 upward. For example, chain 3 gives
			// 10+15=25 per kill and 75 in total, while chain 12 gives 60 per kill and 720 in
			// total.
			int chainKillXP = 10 + 5 * Mathf.Min(chain, 10);
			
			int xpForChainKill = chainKillXP * chain;
			m_xpCollected += xpForChainKill;
			
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Chain_Kill"), chain), 3.0f);
			}
			else
			{
				MessageManager2d.Instance().AddPrimaryMessage("CHAIN KILL x" + chain, 3.0f);
			}
			
			// The chain and XP messages both last 3 seconds.
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddSecondaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Added_XP"), xpForChainKill), 3f);
			}
			else
			{
				MessageManager2d.Instance().AddSecondaryMessage("+" + xpForChainKill + " XP", 3.0f);
			}
			
			m_numChainBonuses++;
		}
	}
	
	public float GetMoney() { return m_money;}
	/// <summary>
	/// Returns 0 whatever has been collected; GetCollectedXP returns the running total.
	/// </summary>
	public int GetXP() { return 0;}
	public int GetIntel() { 
		
		// Logs an error on every call but still returns the local count.
		Debug.LogError("Use mission results");
		return m_intelCollected;
	}
	
	public int GetNumChainBonuses() { return m_numChainBonuses;}
	public int GetCollectedXP() { return m_xpCollected;}
	
	public void OnKilledEnemy(Vector3 position, int xpValue)
	{
		// For example, 100 XP at multiplier 1.5 gives 150, and 25 XP at 1.25 gives 31.25, which
		// floors to 31.
		xpValue = Mathf.FloorToInt(xpValue * PlayerData15.Instance().GetXPMultiplier());
		
		m_xpCollected += xpValue;
		MessageManager3d.Instance().AddMessage("+" + xpValue, position, 3.0f, m_xpColor, 1);
	}
	
	public void OnSkillShot(int xpForSkillShot)
	{
		Debug.Log("TODO::OnSkillShot");
	}
	
	public void OnResearchPickedUp(Vector3 position)
	{
		// Do XP
		
		int applyXp = Mathf.FloorToInt(m_xpForIntel * PlayerData15.Instance().GetXPMultiplier());
		
		// applyXp is m_xpForIntel scaled and floored in the same way as kill XP.
		m_xpCollected += applyXp;
		MessageManager3d.Instance().AddMessage("+" + applyXp, position, 3.0f, m_xpColor, 1);
		
		
		CurrentMissionResults.Instance().OnResearchPickup();
		
	}
	
	public void OnCreditsPickup(Vector3 position)
	{
		CurrentMissionResults.Instance().OnCreditsPickup();
	}
	
	public void OnCalbemexPickup(Vector3 position)
	{
		CurrentMissionResults.Instance().OnCalbemexPickup();
	}
	
	public void OnWarPointsPickup(Vector3 position)
	{
		CurrentMissionResults.Instance().OnWarPointsPickup();
	}
}
