/*
 * Wraps a ground report widget in a popup: Init forwards the location to it and Continue hides it.
 */
using UnityEngine;

class GroundReportDialog : MonoBehaviour 
{
	private GroundReportWidget m_report;

	void Awake () 
	{
		m_report = gameObject.GetComponentInChildren<GroundReportWidget>();	
	}

	public void Init( GlobeLocationData location )
	{
		m_report.Init(location);
	}
	
	void OnContinueClicked()
	{
		gameObject.SetActiveRecursively(false);	
	}
}
