/*
 * Shows each soldier's mission result in turn inside a coroutine, then hands control back to the
 * results screen. For every result it adds a widget and waits for that widget's animation to
 * finish and for the training screen to close. The soldier-fate section appears only when the team
 * was not extracted or some soldier's health is zero or less. Continue, or Escape while training
 * is hidden, applies the results and loads the front end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoldierResultsPanel : MonoBehaviour {
	public float m_spacing = 40f;
	public float m_totalXPSpacing = 60f;

	private GameObject m_soldierUpgradeScreen;
	private GameObject m_chooseSoldiersFateState;
	private ResultsSoldierTrainingScreen m_soldierTrainingScreen;
	private bool m_continueClicked;

	private void Awake() {
        // This is looked up once here, because OnShow uses it before the coroutine starts.
        m_chooseSoldiersFateState = GameObjectUtils.FindChildGameObject(transform, "ChooseSoldiersFateState");
	}

	void OnShow( ResultsScreen15 resultsScreen ) {
		m_chooseSoldiersFateState.SetActiveRecursively(false);
		StartCoroutine(ShowSoldierResults(resultsScreen));
	}
	
	IEnumerator ShowSoldierResults( ResultsScreen15 resultsScreen ) {
		m_soldierTrainingScreen = gameObject.GetComponentInChildren<ResultsSoldierTrainingScreen>();
		m_soldierTrainingScreen.gameObject.SetActiveRecursively(false);
                
        yield return new WaitForSeconds(1f); //counteract hover state recursion

        CurrentMissionResults missionResults = CurrentMissionResults.Instance();
        
        List<SoldierResultWidget> soldierWidgets = new List<SoldierResultWidget>( 4 );

        // This starts true when the team was not extracted, and each dead soldier ORs true into
        // it. For example, an extracted team whose soldiers have health 50 and 0 still ends up
        // true.
        bool soldierKilled = !missionResults.m_teamExtracted;
        foreach (CurrentMissionResults.SoldierResult result in missionResults.m_soldierResults)
        {
			GameObject widgetGO = resultsScreen.AddWidgetToList("SoldierResultWidget", m_spacing);
			SoldierResultWidget soldierWidget = widgetGO.GetComponent<SoldierResultWidget>();
			soldierWidget.Init(resultsScreen, result, missionResults.m_teamExtracted, m_soldierTrainingScreen);
        
			soldierWidgets.Add(soldierWidget);
                
			soldierKilled |= result.m_health <= 0f;
			
            while (!soldierWidget.IsFinishedAnimating()) {
                yield return 0;
			}

			while(m_soldierTrainingScreen.gameObject.active) {
                yield return 0;
			}
			
            yield return new WaitForSeconds(0.5f);
        }
                
		m_chooseSoldiersFateState.SetActiveRecursively(soldierKilled);

		// The panel only finishes after every widget reports it is ready, and the widgets are
		// checked in the order they were added.
		foreach (SoldierResultWidget widget in soldierWidgets) {
		    while (!widget.IsReadyToContinue()) {
		        yield return 0;
		    }
		}
		m_chooseSoldiersFateState.SetActiveRecursively(false); //in case kill all soldiers has no confirmation
		resultsScreen.PanelFinished();
	}
	
	void OnContinueClicked() {
		// This guard makes repeated clicks or Escape presses apply the results and load the front
		// end only once.
		if(m_continueClicked == true) {
			return;
		}
		
		m_continueClicked = true;
		
		// Stopping the coroutine keeps PanelFinished from running after the results have already
		// been applied.
		StopAllCoroutines();
                
        CurrentMissionResults.Instance().ApplyResults();
        FlowController.Instance().LoadFrontEnd();
	}

  void Update() {
    if(Input.GetKeyDown(KeyCode.Escape)) {
			if(m_soldierTrainingScreen.IsShowing()) {
				m_soldierTrainingScreen.OnBackClicked();
			} else {
				OnContinueClicked();
			}
		}
	}
}
