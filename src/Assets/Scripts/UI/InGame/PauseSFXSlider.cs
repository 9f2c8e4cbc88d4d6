/*
 * Ties the pause menu's slider to the sound effects volume preference. The value is loaded on
 * enable, and each change is written back through OnSliderChange.
 */
using UnityEngine;

class PauseSFXSlider : MonoBehaviour 
{
	void OnEnable()
	{
		UISlider slider = gameObject.GetComponent<UISlider>();
		slider.eventReceiver = base.gameObject;
		slider.sliderValue = PlayerPreferences.Instance().m_sfxVolume;
	}
	
	void OnSliderChange( float newValue )
	{
		PlayerPreferences.Instance().m_sfxVolume = newValue;
	}
}
