/*
 * Logs the named event through AnalyticsTracker on each OnClick, adding current stage and total
 * minutes played to the shared base parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogEventOnUIClick : MonoBehaviour 
{
	public string m_eventName = string.Empty;

	private void OnClick()
	{
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();

		parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		parameters.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
		AnalyticsTracker.Instance().LogEvent(m_eventName, parameters);
	}
}
