/*
 * Pops up a reward count and hides itself at Awake. After Show, the next mouse press or the
 * passing of five seconds awards that many zomberries through PlayerData15 and hides the popup
 * again.
 */
using UnityEngine;

class RandomCalbemexRewardWidget : MonoBehaviour
{	
	private static RandomCalbemexRewardWidget g_instance = null;
	public static RandomCalbemexRewardWidget Instance()
    {
	    return g_instance;
    }
	
	UILabel m_rewardLabel;
	
	float m_closeTime;
	
	int m_numToReward = 1;
	
	void Awake()
	{
		g_instance = this;
		
		m_rewardLabel = GameObjectUtils.GetChildComponent<UILabel>( transform, "BonusLabel" );
		
		gameObject.SetActiveRecursively(false);
	}
	
	public void Show( int num )
	{
		gameObject.SetActiveRecursively(true);
		
		m_closeTime = Time.time + 5.0f;
		
		m_rewardLabel.text = num + "x";
		
		m_numToReward = num;
		
		MusicManager.Instance().OnRandomGoldReward();
	}
	
	public bool IsShowing()
	{
		return (gameObject.active);
	}
	
	void Update()
	{
		// Update runs only while the object is active, and hiding it here gives one award per
		// Show.
		if(Input.GetMouseButtonDown(0) || Time.time > m_closeTime)
		{
			PlayerData15.Instance().AwardZomberries( m_numToReward, "Random Bonus" );
			
			gameObject.SetActiveRecursively(false);
		}
	}
}
