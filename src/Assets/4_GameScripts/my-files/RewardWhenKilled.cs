/*
 * For a kill credited to the player, sends this position and m_killXPValue to PlayerScore and
 * counts the kill in StatsData. Other kills give nothing.
 */
using UnityEngine;

public class RewardWhenKilled : MonoBehaviour 
{
	public int		m_killXPValue = 100;
	
	void ApplyDifficultyScale(float scale)
	{
		
	}
	
	void OnKilled(bool killedByPlayer)
	{
		
		if (killedByPlayer)
		{
			PlayerScore.Instance().OnKilledEnemy(transform.position, m_killXPValue);
			StatsData.Instance().OnEnemyKilled();
		}
	}
	
}
