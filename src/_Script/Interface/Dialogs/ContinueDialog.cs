/*
 * Shows a message with one continue button. A click hides the dialog and then runs the optional
 * callback.
 */
using UnityEngine;

class ContinueDialog : MonoBehaviour 
{
	private UILabel m_messageLabel;
	private ContinueCallback m_callback;

	void Awake()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
	}
	
	public void Init(string message, string buttonString, ContinueCallback callback)
	{
		m_messageLabel.text = message;
		m_callback = callback;
	}
	
	void OnContinueClicked()
	{
		gameObject.SetActiveRecursively(false);
		// The callback runs only if one was given.
		if (m_callback != null)
		{
			m_callback();
		}
	}
};
