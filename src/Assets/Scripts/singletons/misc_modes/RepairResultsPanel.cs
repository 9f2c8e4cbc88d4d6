/*
 * Lists one row per installation and marks the first m_numRepaired as repaired. For each repaired
 * row it waits, adds the per-repair war points and waits for the label to finish counting, then
 * shows the medal and hands over to the next panel.
 */
using UnityEngine;
using System.Collections;

public class RepairResultsPanel : MonoBehaviour {
	public float 				m_spacing = 50.0f;	
	public float				m_warPointRewardDelay = 1.0f;
	public float				m_civilianTime = 2.0f;

	public float				m_medalDelayTime = 0.5f;
	public float				m_timeToDisplayMedals = 3.0f;

	void OnShow(ResultsScreen15 resultsScreen) {
		StartCoroutine(UpdateResults(resultsScreen));
	}

	IEnumerator UpdateResults(ResultsScreen15 resultsScreen) {
		CurrentMissionResults missionResults = CurrentMissionResults.Instance();
		RepairResults repairResults = (RepairResults)missionResults.m_modeResults;

		// Repair rows get an empty label.
		string characterString = string.Empty;

		for (int i = 0; i < repairResults.m_numInstallations; ++i)
		{
			// Repaired rows come first: with 5 installations and 3 repaired, rows 0 to 2 succeed
			// and rows 3 and 4 fail.
			bool saved = i < repairResults.m_numRepaired;
			
			GameObject widgetGO = resultsScreen.AddWidgetToList("RepairTurretResultsWidget", m_spacing);
			CivilianResultWidget civilianWidget = widgetGO.GetComponent<CivilianResultWidget>();
			civilianWidget.Init(saved, characterString);
			if (saved)
			{
				yield return new WaitForSeconds(m_warPointRewardDelay);
				resultsScreen.AddWarPoints(repairResults.GetWarPointsPerRepaired());

				// Waiting on the ticker keeps the next row from starting before the total has
				// finished counting.
				while(resultsScreen.IsWarPointsTicking()) {
					yield return 0;
				}
			}

			yield return new WaitForSeconds(m_civilianTime);
		}

		yield return new WaitForSeconds(m_medalDelayTime);

		resultsScreen.AddWidget("MissionResultMedal");

		yield return new WaitForSeconds(m_timeToDisplayMedals);

		resultsScreen.PanelFinished();
		
		gameObject.SetActiveRecursively(false);
	}
}
