/*
 * Shows an equipment stat's display value as a rounded integer, counting toward changes at 40 per
 * second. The label is blank when no stat is set.
 */
using UnityEngine;

class WeaponStatIntegerWidget : MonoBehaviour
{
	UILabel m_valueLabel;
	EquipmentStat m_stat;
	
	float m_valueDisplaying;
	
	void Awake()
	{
		m_valueLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ValueLabel");
	}
	
	void OnSetStat( EquipmentStat stat )
	{
		m_stat = stat;
		
		m_valueDisplaying = m_stat.GetDisplayValue();
		m_valueLabel.text = string.Empty + Mathf.RoundToInt(m_valueDisplaying);
	}	
	
	void Update()
	{
		if(m_stat==null)
		{
			m_valueLabel.text = string.Empty;
			return;
		}
		
		if(m_valueDisplaying!=m_stat.GetDisplayValue())
		{
			// For example, a change from 100 to 180 counts up over two seconds.
			m_valueDisplaying = Mathf.MoveTowards(m_valueDisplaying, m_stat.GetDisplayValue(), 40 * Time.deltaTime);
			m_valueLabel.text = string.Empty + Mathf.RoundToInt(m_valueDisplaying);
		}
	}
}
