/*
 * Shows a character message, either at once or through a UILabelTicker that reveals text over
 * time. Init configures the dialog each time it is shown. Update counts down the auto-continue
 * delay and hides the buttons until all ticker text is displayed. An optional goto callback adds a
 * second button, which runs the callback and then closes the dialog.
 */
using UnityEngine;

class CharacterDialog : MonoBehaviour 
{
	private GameObject m_continueButton;
	private GameObject m_gotoButton;
	private UILabel m_messageLabel;
	private UILabel m_gotoButtonLabel;
	private UILabelTicker m_messageTicker;
	/// <summary>
	/// Time in seconds left before the dialog closes on its own. A value of 0 or less means it
	/// never auto-closes.
	/// </summary>
	float m_delayBeforeContinue;
	/// <summary>
	/// Null hides the goto button.
	/// </summary>
	ContinueCallback m_gotoCallback;

	void Awake()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
		m_continueButton = GameObjectUtils.FindChildGameObject(transform, "ContinueButton");
		m_gotoButton = GameObjectUtils.FindChildGameObject(transform, "GotoButton");
		m_gotoButtonLabel = m_gotoButton.GetComponentInChildren<UILabel>();
	}

	public void Init(string message, bool tickerText, float autoContinueAfterTime, string gotoButtonText, ContinueCallback callback)
	{
		if (tickerText)
		{
			// The ticker is added once, on first use, and reused by later Init calls.
			if (m_messageTicker == null)
			{
				m_messageTicker = m_messageLabel.gameObject.AddComponent<UILabelTicker>();
				m_messageTicker.Setup(m_messageLabel);
			}
			m_messageTicker.SetText(message);
			m_messageTicker.enabled = true;
			// If autoContinueAfterTime is 0 or less, float.MaxValue is passed to the ticker
			// instead.
			m_messageTicker.m_disableAfterSeconds = autoContinueAfterTime > 0 ? autoContinueAfterTime : float.MaxValue;
			m_delayBeforeContinue = Mathf.Min(float.Epsilon, autoContinueAfterTime);
		}
		else
		{
			m_messageLabel.text = message;
			if (m_messageTicker != null)
			{
				m_messageTicker.enabled = false;
			}
			// Plain text counts the full delay. For example, 3 makes the dialog close about 3
			// seconds after Init.
			m_delayBeforeContinue = autoContinueAfterTime;
		}

		m_gotoCallback = callback;
		m_gotoButton.SetActiveRecursively(m_gotoCallback != null);
		m_gotoButtonLabel.text = gotoButtonText;
	}
	
	void OnContinueClicked()
	{
		gameObject.SetActiveRecursively(false);
	}

	void OnGotoClicked()
	{
		m_gotoCallback();
		gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
		if (m_delayBeforeContinue > 0)
		{
			// The countdown pauses while the ticker is enabled.
			if (m_messageTicker == null || !m_messageTicker.enabled)
			{
				m_delayBeforeContinue -= Time.deltaTime;
				if (m_delayBeforeContinue <= 0)
				{
					OnContinueClicked();
					return;
				}
			}
		}

		bool showButtons = true;
		if (m_messageTicker != null && m_messageTicker.enabled && !m_messageTicker.AllTextDisplayed())
		{
			showButtons = false;
		}

		// Buttons change only when the wanted state differs, so they are not re-activated every
		// frame.
		if (m_continueButton.active != showButtons)
		{
			m_continueButton.SetActiveRecursively(showButtons);
			// The goto button follows the continue button, but only when a callback exists.
			m_gotoButton.SetActiveRecursively(showButtons && m_gotoCallback != null);
		}
	}
	
	void OnFastForward()
	{
		if (m_messageTicker)
		{
			// While text is still being revealed, a press advances the ticker. Once all text
			// shows, the next press closes the dialog.
			if (m_messageTicker.AllTextDisplayed())
			{
				OnContinueClicked();
			}
			else
			{
				m_messageTicker.FastForward(20);
			}
		}
	}
};
