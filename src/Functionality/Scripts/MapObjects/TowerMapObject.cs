using UnityEngine;

public class TowerMapObject : MonoBehaviour 
{
	public void Init( GlobeTowerData data )
	{
		m_data = data;

		// Send init message to all components
		gameObject.SendMessage( "OnInit", data );
	}

	GlobeTowerData m_data;

	public GlobeTowerData GetData()
	{
		return m_data;
	}
}
