/*
 * An overlay that activates itself with the training widget set up for one soldier and deactivates
 * on back; IsShowing reports whether it is active.
 */
using UnityEngine;

public class ResultsSoldierTrainingScreen : MonoBehaviour {
	SoldierTrainingScreen m_trainingWidget;

	void Awake() {
		m_trainingWidget = gameObject.GetComponentInChildren<SoldierTrainingScreen>();
	}

	public void Show(SoldierData soldier) {
		gameObject.SetActiveRecursively(true);
		m_trainingWidget.Init(soldier);
	}

	public bool IsShowing() {
		return gameObject.active;
	}

	public void OnBackClicked() {
		gameObject.SetActiveRecursively(false);
	}
}
