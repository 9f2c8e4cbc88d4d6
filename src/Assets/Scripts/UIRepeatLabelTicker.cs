using UnityEngine;

// Class for repeating a label ticker at regular intervals. 
// The text to display should be set in the label.
// Whenever the ticker finishes it will be called again after the given time in seconds.

public class UIRepeatLabelTicker : MonoBehaviour
{
	string m_text = string.Empty;
	float m_timeToRepeat = -1f;
	public float m_repeatTime = 3.0f;
	UILabelTicker m_ticker;

	void Start()
	{
		m_ticker = gameObject.GetComponent<UILabelTicker>();
		m_text = m_ticker.GetText();
	}

	void OnEnable()
	{
		m_timeToRepeat = -1f;
	}

	void Update()
	{
		if (m_timeToRepeat < 0f)
		{
			if (m_ticker.AllTextDisplayed())
				m_timeToRepeat = Time.realtimeSinceStartup + m_repeatTime;
		}
		else if (Time.realtimeSinceStartup > m_timeToRepeat)
		{
			m_ticker.SetText(m_text);
			m_timeToRepeat = -1f;
		}		
	}
}
