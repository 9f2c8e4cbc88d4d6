/*
 * Ties the pause menu's slider to the music volume preference. The value is loaded on enable, and
 * each change is written back through OnSliderChange.
 */
using UnityEngine;

class PauseMusicSlider : MonoBehaviour
{
	void OnEnable()
	{
		UISlider slider = gameObject.GetComponent<UISlider>();
		slider.eventReceiver = base.gameObject;
		slider.sliderValue = PlayerPreferences.Instance().m_musicVolume;
	}
	
	void OnSliderChange( float newValue )
	{
		PlayerPreferences.Instance().m_musicVolume = newValue;
	}
}
