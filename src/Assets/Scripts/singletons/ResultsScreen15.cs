/*
 * Runs the results screen as a queue of named panels. Start builds the queue from the mode's panel
 * list, then adds the rewards panel if it applies and the soldier panel. Each panel is
 * instantiated into the list and sent OnShow, and it calls PanelFinished when done, which clears
 * the list and starts the next panel or reveals Continue. The screen also holds the running
 * war-point total, and every change to it also goes to the player's points. Continue applies the
 * mission results and loads the front end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultsScreen15 : MonoBehaviour {
	List<string> m_panelsToShow = new List<string>(16);

	ScenePrefabContainer 	m_prefabs;
	ListWidget				m_list;
	GameObject				m_continueButton;
	UILabel					m_warpointsLabel;

	int						m_warPoints;

	IEnumerator Start() {
		// With no extraction data present, the screen loads that scene additively and waits frame
		// by frame until its singleton exists before filling in test data.
		if (ExtractionData.Instance() == null) {
			Debug.LogWarning("DEBUG LOADING RESULTS SCREEN");

			Application.LoadLevelAdditive("ExtractionData15");
			while (ExtractionData.Instance() == null) {
				yield return 0;
			}
			Debug.LogWarning("IGNORE ERRORS BEFORE THIS");

			// NOTE: Set up some data for testing.
			ModeResults results = new ExterminationResults(0.5f, 0.0f);
			CurrentMissionResults.Instance().MissionFinished(results, true);

			CurrentMissionResults.Instance().OnCreditsPickup();
			CurrentMissionResults.Instance().OnCalbemexPickup();

			MissionRewards rewards = new MissionRewards();
			rewards.m_credits = 10;
			rewards.m_researchPoints = 10;
			rewards.m_zomberries = 10;
			rewards.m_equipmentUnlock = "GunTurretL2Tower";

			CurrentMissionSetup.Instance().Init(
				0,
				0,
				eLocale.CITY,
				eMode.REPAIR,
				eTimeOfDay.NIGHT,
				null,
				1.0f,
				null,
				null
				);

			SoldierData soldier = SoldierRoster.Instance().CreateNewSoldier(0, 0);
			CurrentMissionResults.Instance().AddSoldierResult(soldier, Random.Range(0.5f, 1.0f), 0, 0);

			SoldierData deadSoldier = SoldierRoster.Instance().CreateNewSoldier(0, 0);
			CurrentMissionResults.Instance().AddSoldierResult(deadSoldier, -1.0f, Random.Range(1000, 10000), 0);

			SoldierData otherSoldier = SoldierRoster.Instance().CreateNewSoldier(0, 0);
			CurrentMissionResults.Instance().AddSoldierResult(otherSoldier, Random.Range(0.5f, 1.0f), Random.Range(1000, 10000), 0);
		}

		m_prefabs = gameObject.GetComponentInChildren<ScenePrefabContainer>();
		m_list = gameObject.GetComponentInChildren<ListWidget>();
		m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
		m_continueButton.SetActiveRecursively(false);

		m_warpointsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "WarPointsLabel");
		m_warpointsLabel.text = "0";

		if (CurrentMissionResults.Instance().IsSuccess()) {
			MusicManager.Instance().OnSuccessfullMission();
		} else {
			MusicManager.Instance().OnFailedMission();
		}

		m_panelsToShow.Clear();
		CurrentMissionResults.Instance().m_modeResults.GetPanelsList(ref m_panelsToShow);
		// && binds tighter than ||, so rewards show if a reward was picked up, or if setup rewards
		// exist and contain something.
		if (CurrentMissionResults.Instance().HasPickedUpReward() ||
			CurrentMissionSetup.Instance().m_rewards != null && CurrentMissionSetup.Instance().m_rewards.HasRewards()) {
			m_panelsToShow.Add("RewardsPanel");
		}
		// The soldier panel is always last, which also keeps the queue non-empty for the first
		// StartNextPanel.
		m_panelsToShow.Add("SoldierResultsPanel");

		StartNextPanel();
	}

	void StartNextPanel() {
		// StartNextPanel expects at least one queued name; PanelFinished checks the count before
		// calling it.
		GameObject panel = AddWidgetToList(m_panelsToShow[0], 0.0f);
		m_panelsToShow.RemoveAt(0);

		// This call requires a receiver, so each panel prefab needs an OnShow method.
		panel.SendMessage("OnShow", this);
	}

	public int GetWarPoints() {
		return m_warPoints;
	}

	public void SetWarPoints(int points) {
		// Takes an absolute total and awards only the difference; going from 100 to 150 awards 50,
		// so a per-frame count-up awards its amount once in all.
		PlayerData15.Instance().AwardPoints(points - m_warPoints);
		m_warPoints = points;
		m_warpointsLabel.text = NGUIUtils.GetNiceNumber(Mathf.CeilToInt(points));
	}

	public void AddWarPoints(int points) {
		UILabelNumberTicker ticker = m_warpointsLabel.GetComponent<UILabelNumberTicker>();
		// The total and the award change at once, while the label counts up through the ticker;
		// IsWarPointsTicking lets callers wait for the label.
		ticker.Go(m_warPoints, m_warPoints + points);
		m_warPoints += points;

		PlayerData15.Instance().AwardPoints(points);
	}

	public bool IsWarPointsTicking() {
		UILabelNumberTicker ticker = m_warpointsLabel.GetComponent<UILabelNumberTicker>();
		return ticker.IsUpdating();
	}

	public GameObject AddWidget(string widgetName) {
		GameObject widget = m_prefabs.Instantiate(
			widgetName,
			transform,
			Vector3.zero,
			Quaternion.identity,
			Vector3.one);
		// Parented beside the list rather than inside it, so ListWidget.Clear does not destroy it.
		widget.transform.parent = m_list.transform.parent;

		widget.SendMessage("OnShow", this, SendMessageOptions.DontRequireReceiver);
		return widget;
	}

	public GameObject AddWidgetToList(string widgetName, float spacing) {
		GameObject widget = m_prefabs.Instantiate(
			widgetName,
			transform,
			Vector3.zero,
			Quaternion.identity,
			Vector3.one);
		// The spacing value is used as the element's slot height.
		m_list.AddElement(widget.transform, spacing);
		return widget;
	}

	public void AddWidgetToList(GameObject widgetGO, float spacing) {
		m_list.AddElement(widgetGO.transform, spacing);
	}

	public void PanelFinished() {
		if (m_panelsToShow.Count > 0) {
			// Clear also destroys the finished panel, since StartNextPanel added it to the list.
			m_list.Clear();
			StartNextPanel();
		} else {
			m_continueButton.SetActiveRecursively(true);
		}
	}

	void OnContinueClicked() {
		// The collider is disabled so that a second click cannot apply the results again.
		m_continueButton.collider.enabled = false;

		CurrentMissionResults.Instance().ApplyResults();

		FlowController.Instance().LoadFrontEnd();
	}
}
