/*
 * Shows the one medal object that matches the mission result, then hides the whole panel after
 * m_displayTime seconds.
 */
using UnityEngine;
using System.Collections;

public class MedalPanel : MonoBehaviour {
	public GameObject m_failed;
	public GameObject m_silver;
	public GameObject m_gold;

	public float m_displayTime = 3.0f;

	/// <summary>
	/// All three start hidden, so nothing shows before OnShow picks one.
	/// </summary>
	void Awake() {
		m_failed.SetActiveRecursively(false);
		m_silver.SetActiveRecursively(false);
		m_gold.SetActiveRecursively(false);
	}

	void OnShow(ResultsScreen15 resultsScreen) {
		StartCoroutine(UpdateMedal(resultsScreen));
	}

	IEnumerator UpdateMedal(ResultsScreen15 resultsScreen) {
		// The result depends on whether the current mission is an unlock mission.
		eModeResult result = CurrentMissionResults.Instance().m_modeResults.GetResult(
				CurrentMissionSetup.Instance().IsUnlockMission());

		// A result other than these three leaves all three medals hidden.
		m_failed.SetActiveRecursively(result == eModeResult.FAILED);
		m_silver.SetActiveRecursively(result == eModeResult.SILVER);
		m_gold.SetActiveRecursively(result == eModeResult.GOLD);

		yield return new WaitForSeconds(m_displayTime);

		gameObject.SetActiveRecursively(false);
	}
}
