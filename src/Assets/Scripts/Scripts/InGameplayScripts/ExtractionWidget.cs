using UnityEngine;

/// <summary>
/// Behaviour to handle the on/off state of the extraction button based upon the player's position/state
/// </summary>
internal class ExtractionWidget : MonoBehaviour
{
	private GameModeExtractionLogic m_extractionLogic;
	private bool m_enabled = false;
	private float m_timeToAllowButtonToAppear = 0.0f;
	private GameObject m_extractionButton;

	private void Start()
	{
		m_extractionButton = GameObjectUtils.FindChildTransform(transform, "ExtractionButton").gameObject;
		
		m_extractionLogic = FindObjectOfType(typeof(GameModeExtractionLogic)) as GameModeExtractionLogic;
		EnableButtton(false);

		if (m_extractionLogic == null)
		{
			gameObject.SetActiveRecursively(false);
		}
		m_timeToAllowButtonToAppear = Time.time + 20.0f;
	}

	private void Update()
	{
		// Do nothing until a period of time has passed
		if (Time.time > m_timeToAllowButtonToAppear)
		{
			bool active = m_extractionLogic.IsPlayerInArea() && !m_extractionLogic.IsExtractionCalled();
			if (active != m_enabled)
			{
				EnableButtton(active);
			}
		}
	}

	private void OnExtractionClicked()
	{
		// Call in the timer + short term message
		m_extractionLogic.CallForExtraction(true, true);
	}

	private void EnableButtton(bool toggle)
	{
		m_enabled = toggle;
		m_extractionButton.SetActiveRecursively(toggle);
	}
}
