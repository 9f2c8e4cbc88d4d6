/*
 * Fills a report panel for one globe location: a name label, an infection slider and a message
 * chosen from the location's state. Init takes one of three paths: uninfected locations hide the
 * slider and get one of two texts depending on whether an outbreak is waiting, while pods and
 * ordinary infections each pick a text from thresholds on the infection level. Every message has a
 * localization key used when the build enables localized strings, and built-in English text
 * otherwise.
 */
using UnityEngine;

class GroundReportWidget : MonoBehaviour 
{
	private GameObject m_infectionLevelGO;
	private UISlider m_infectionLevelSlider;
	private UILabel m_messageLabel;
	private UILabel m_locationLabel;

	void Awake () 
	{
		m_infectionLevelGO = GameObjectUtils.FindChildGameObject(transform, "InfectionLevel");
		m_infectionLevelSlider = m_infectionLevelGO.GetComponentInChildren<UISlider>();
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "ReportLabel");
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "LocationLabel");	
	}

	public void Init( GlobeLocationData location )
	{
		float infectionLevel = location.GetInfectionLevel();
		// Logs each report with the location's object name and infection level.
		Debug.Log(location.name + " " + infectionLevel);

		// The heading uses the object's name, while the messages use GetLocationName.
		m_locationLabel.text = location.name;
		// Uninfected path: the slider object is hidden and Init returns early. Nothing here
		// reactivates it; it comes back because the owning dialog is activated recursively before
		// Init is called.
		if (!location.IsInfected())
		{
			m_infectionLevelGO.SetActiveRecursively(false);
			if (location.IsOutbreakWaiting())
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Partial");
				} else {
					m_messageLabel.text = "The local authorities are handling the virus here. There is a chance of an outbreak so we should be prepared.";
				}
			}
			else
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					// The localized full-clear text is a format string whose first placeholder
					// takes the location name.
					m_messageLabel.text = string.Format(Localization.instance.Get("TEXT_GroundReport_Full"), location.GetLocationName());
				} else {
					m_messageLabel.text = location.GetLocationName() + " is free from infection.";
				}
			}
			return;
		}
		
		m_infectionLevelSlider.sliderValue = infectionLevel;
		// Pod bands use strict greater-than: 0.95 gives the high text, exactly 0.9 falls to the
		// medium band, and 0.4 or below gives the weak text.
		if (location.IsZompod())
		{
			if (infectionLevel > 0.9f)
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_High");
				} else {
					m_messageLabel.text = "An outbreak is going crazy. We need to cut off some infections.";
				}
			} else if (infectionLevel > 0.7f) {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Med");
				} else {
					m_messageLabel.text = "The Pod is attackable but ground activity is heavy. We recommend reducing the connecting infections to weaken it.";
				}
			} else if (infectionLevel > 0.4f) {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Low");
				} else {
					m_messageLabel.text = "The Pod activity is high but a strong ground team should be able to take it down.";
				}
			} else {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Weak");
				} else {
					m_messageLabel.text = "The Pod is weak. A ground team should be deployed before it spreads and strengthens.";
				}
			}
		} else {
			// Infections not fed by a pod get the detached text whatever their level; attached
			// ones use bands at 0.8 and 0.5, so 0.6 reads as moderate and 0.5 as low.
			if (!location.IsAttachedToZomPod())
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Detached");
				} else {
					m_messageLabel.text = "The infection is not being fed by a Pod. A clean up chopper could finish the infection off and prevent it from attaching to another outbreak.";
				}
			} else if (infectionLevel > 0.8f) {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_High");
				} else {
					m_messageLabel.text = "The infection is high here. We recommend the surrounding locations are targeted first.";
				}
			} else if (infectionLevel > 0.5f) {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Med");
				} else {
					m_messageLabel.text = "The infection is moderate but a strong ground team should be able to win back the whole location.";
				}
			} else {
				if (BuildSettings.UseLocalisedStrings())
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Low");
				} else {
					m_messageLabel.text = "The infection is vulnerable. A ground team should be able to win back the whole location.";
				}
			}
		}
	}
}
