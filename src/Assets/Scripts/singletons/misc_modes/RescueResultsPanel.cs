/*
 * Follows the same flow as the repair results, with one row per civilian, the first m_numSaved
 * marked saved, and a fixed per-objective war-point award for each saved one. The row label comes
 * from the mission data's CivilianResultCharacterName when it has one, and otherwise from a
 * localised or plain default.
 */
using UnityEngine;
using System.Collections;

public class RescueResultsPanel : MonoBehaviour {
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

		RescueResults rescueResults = (RescueResults)missionResults.m_modeResults;

		GameObject missionData = CurrentMissionSetup.Instance().GetMissionData();
		string characterString = "Civilian";
		if (BuildSettings.UseLocalisedStrings())
		{
			characterString = Localization.instance.Get("TEXT_Civilian");
		}

		if (missionData != null)
		{
			CivilianResultCharacterName civilianLabelData = missionData.GetComponent<CivilianResultCharacterName>();
			if (civilianLabelData != null)
			{
				// A mission-specific label overrides the localised default.
				characterString = civilianLabelData.m_label;
			}
		}

		for (int i = 0; i < rescueResults.m_numCivilians; ++i)
		{
			// Saved rows come first: with 4 civilians and 1 saved, only row 0 succeeds.
			bool saved = i < rescueResults.m_numSaved;
			
			GameObject widgetGO = resultsScreen.AddWidgetToList("CivilianResultsWidget", m_spacing);
			CivilianResultWidget civilianWidget = widgetGO.GetComponent<CivilianResultWidget>();
			civilianWidget.Init(saved, characterString);
			if (saved)
			{
				yield return new WaitForSeconds(m_warPointRewardDelay);
				resultsScreen.AddWarPoints(WarPointParams.Instance().m_warPointsPerMissionObjective);

				// Each row waits for the label to finish counting, so awards show one at a time.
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
