/*
 * Label showing the player's research point count, rewritten every frame.
 */
using UnityEngine;

class AvailableScientistsLabel : MonoBehaviour
{
	UILabel m_label;

	void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
	}

	void Update() 
	{
		m_label.text = "" + PlayerData15.Instance().GetNumResearchPoints();    	
	}
}
