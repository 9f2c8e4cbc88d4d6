/*
 * Shows a ground report for a location with a message and a yes/no choice; each button invokes the
 * stored callback with its answer before hiding the dialog.
 */
using UnityEngine;

class HelicopterAssignDialog : MonoBehaviour 
{
	private YesNoCallback m_callback;
	private GroundReportWidget	m_report;

	void Awake () 
	{
		m_report = gameObject.GetComponentInChildren<GroundReportWidget>();	
	}

	public void Init(string message, GlobeLocationData location, YesNoCallback callback)
	{
		m_callback = callback;

		m_report.Init(location);

		UILabel label = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");	
		label.text = message;
	}

	void OnYesClicked()
	{
		m_callback(true);
		gameObject.SetActiveRecursively(false);	
	}

	void OnNoClicked()
	{
		m_callback(false);
		gameObject.SetActiveRecursively(false);	
	}
}
