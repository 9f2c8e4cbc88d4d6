/*
 * Shows one of three child coins, picked each frame from the bound location's protection mission
 * percentage, once Init has supplied the location data.
 */
using UnityEngine;

class PaydayWidget : MonoBehaviour
{
	GameObject[] m_coins = new GameObject[3];
	int m_currentState = 0;
	
	GlobeLocationData m_data;
	
	void Awake()
	{
		m_coins[0] = GameObjectUtils.FindChildGameObject(transform, "Coin_01");
		m_coins[1] = GameObjectUtils.FindChildGameObject(transform, "Coin_02");
		m_coins[2] = GameObjectUtils.FindChildGameObject(transform, "Coin_03");
	}
	
	void OnEnable()
	{
		if(m_data != null)
		SetState(0);
	}

	public void Init( GlobeLocationData data )
	{
		m_data = data;
		
		SetState( 0 );		
	}
	
	void Update()
	{
		// The percentage is scaled and truncated, so 0.5 gives 1.475 and shows coin 1, while 1.0
		// gives 2.95 and shows coin 2.
		int newState = (int)(m_data.GetProtectionMissionPercentage() * 2.95f);		
		
		if(m_currentState!=newState)
		SetState( newState );
	}
	
	void SetState( int state )
	{
		m_currentState = state;
		for(int i=0; i<m_coins.Length; ++i)
		m_coins[i].SetActiveRecursively( i==state );
	}
}
