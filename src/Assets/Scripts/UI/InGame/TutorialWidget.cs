/*
 * Each button handler instantiates one tutorial prefab and tracks it as the current one.
 * CloseTutorial destroys that instance, and IsShowingTutorial reports whether one is tracked.
 */
using UnityEngine;

class TutorialWidget : MonoBehaviour
{	
	public GameObject		m_grenadesPrefab;
	public GameObject		m_meleePrefab;
	public GameObject		m_movementPrefab;
	public GameObject		m_targetingPrefab;
	public GameObject		m_movingTargetingPrefab;

	GameObject				m_currentTutorial;
	
	public bool IsShowingTutorial()
	{
		return m_currentTutorial != null;
	}
	
	public void CloseTutorial()
	{
		if( m_currentTutorial != null )
		{
			Destroy( m_currentTutorial );
			// Destroy is deferred to the end of the frame, so clearing the field makes
			// IsShowingTutorial return false straight away.
			m_currentTutorial = null;
		}
	}

	public void OnGrenadesClicked()
	{
		// Replaces the tracked reference, so CloseTutorial acts on the last instance created.
		m_currentTutorial = Instantiate( m_grenadesPrefab ) as GameObject;
	}

	public void OnMeleeClicked()
	{
		m_currentTutorial = Instantiate( m_meleePrefab ) as GameObject;
	}

	public void OnMovementClicked()
	{
		m_currentTutorial = Instantiate( m_movementPrefab ) as GameObject;
	}

	public void OnTargetingClicked()
	{
		m_currentTutorial = Instantiate( m_targetingPrefab ) as GameObject;
	}

	public void OnMovingTargetingClicked()
	{
		m_currentTutorial = Instantiate( m_movingTargetingPrefab ) as GameObject;
	}
}
