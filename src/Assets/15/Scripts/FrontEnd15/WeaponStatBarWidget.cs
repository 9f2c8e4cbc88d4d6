/*
 * Shows an equipment stat's name and display value on a slider. OnSetStat sets the value at once,
 * and later changes are eased toward.
 */
using UnityEngine;

class WeaponStatBarWidget : MonoBehaviour
{
	UISlider m_slider;
	UILabel m_nameLabel;
	EquipmentStat m_stat;
	
	void Awake()
	{
		m_slider = gameObject.GetComponentInChildren<UISlider>();
		m_nameLabel = m_slider.gameObject.GetComponentInChildren<UILabel>();
	}

	void OnSetStat( EquipmentStat stat )
	{
		m_stat = stat;
		
		m_nameLabel.text = m_stat.GetNiceName();
		m_slider.sliderValue = m_stat.GetDisplayValue();
	}	
	
	void Update()
	{
		// The slider moves 0.25 per second, so a change from 0.2 to 0.7 takes two seconds.
		if(m_slider.sliderValue!=m_stat.GetDisplayValue())
		m_slider.sliderValue = Mathf.MoveTowards(m_slider.sliderValue, m_stat.GetDisplayValue(), .25f * Time.deltaTime);
	}
}
