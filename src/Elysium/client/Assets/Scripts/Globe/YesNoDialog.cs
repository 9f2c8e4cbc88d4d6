/*
 * Generic confirmation dialog that shows a message and, optionally, an infection level slider. It
 * reports the player's answer through a callback. The caller supplies the message, infection level
 * and callback in Init before the buttons are used.
 */
using UnityEngine;

internal class YesNoDialog : MonoBehaviour
{
	private YesNoCallback m_callback;

	private GameObject m_infectionLevelGO;

	private UISlider m_infectionLevelSlider;

	private void Awake()
	{
		m_infectionLevelGO = GameObjectUtils.FindChildGameObject(base.transform, "InfectionLevel");
		// The infection bar is optional in the prefab, so its slider is looked up only when the
		// bar exists.
		if (m_infectionLevelGO != null)
		{
			m_infectionLevelSlider = m_infectionLevelGO.GetComponentInChildren<UISlider>();
		}
	}

	public void Init(string message, string yesLabelString, string noLabelString, float infectionLevel, YesNoCallback callback)
	{
		m_callback = callback;
		// A negative infection level hides the bar; any other value is written to the slider
		// unchanged.
		if (infectionLevel < 0f)
		{
			if (m_infectionLevelGO != null)
			{
				m_infectionLevelGO.SetActiveRecursively(false);
			}
		}
		else if (m_infectionLevelSlider != null)
		{
			m_infectionLevelSlider.sliderValue = infectionLevel;
		}
		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "MessageLabel");
		messageLabel.text = message;
	}

	private void OnYesClicked()
	{
		// The callback runs while the dialog is still active; it is hidden afterwards.
		m_callback(true);
		base.gameObject.SetActiveRecursively(false);
	}

	private void OnNoClicked()
	{
		m_callback(false);
		base.gameObject.SetActiveRecursively(false);
	}
}
