/*
 * Logs the named event with the base parameters, current stage and minutes played each time its
 * object is disabled, except the first time.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogEventOnDisable : MonoBehaviour 
{
	public string m_eventName = string.Empty;

	private bool m_hasStarted = false;

	private void OnDisable()
	{
		if (m_hasStarted == true)
		{
			Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();

			parameters.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
			parameters.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());

			AnalyticsTracker.Instance().LogEvent(m_eventName, parameters);
		}

		// Set after the check, so the first OnDisable only arms it and every later one logs.
		m_hasStarted = true;
	}
}
