using UnityEngine;

/// <summary>
/// Behaviour for the on-hud counter that counts down to the extraction time
/// </summary>
internal class MissionTimerWidget : MonoBehaviour
{
	GameModeTimer m_timer;
	UILabel m_label;

	void Start()
	{	
		m_label = gameObject.GetComponentInChildren<UILabel>();
		m_timer = FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;

		if (m_timer == null)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	private void Update()
	{
		// Update label.
		m_label.text = m_timer.NiceTime(m_timer.GetTimeToExtraction());

	}
}
