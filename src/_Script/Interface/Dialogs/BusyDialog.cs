/*
 * Shows a modal busy message with a spinner. It closes when the caller ends it, or on its own
 * after 30 seconds. EndBeingBusy can first show a closing message for 2 seconds, using the success
 * popup when the outcome succeeded. Each wait uses real time, so a timeScale of 0 does not stall
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class BusyDialog : MonoBehaviour 
{
	static BusyDialog g_instance = null;

	private UILabel m_label;
	private GameObject m_busyIcon;
	private GameObject m_successPopup;
	private GameObject m_busyDialog;

	void Awake()
	{
		g_instance = this;
		m_label = GameObjectUtils.GetChildComponent<UILabel>(transform, "BusyDialog");		
		m_busyIcon = GameObjectUtils.FindChildGameObject(transform, "Spinner");
		m_busyDialog = GameObjectUtils.FindChildGameObject(transform, "BusyDialog");
		m_successPopup = GameObjectUtils.FindChildGameObject(transform, "IAPTransactionSuccess");
		// The dialog starts hidden until StartBeingBusy is called.
		gameObject.SetActiveRecursively(false);
	}

	public void StartBeingBusy(string message)
	{
		// The object is activated before StartCoroutine, because Unity can't start a coroutine on
		// an inactive object.
		gameObject.SetActiveRecursively(true);
		m_successPopup.SetActiveRecursively(false);
		m_label.text = message;
		// This is a safety close in case EndBeingBusy is never called. Deactivating the object
		// stops any coroutine running on it.
		StartCoroutine(CloseAfterTimeout(30f));
	}

	public void EndBeingBusy(string message, bool success)
	{
		// A null or empty message hides the dialog at once, with no closing message.
		if (!string.IsNullOrEmpty(message))
		{
			StartCoroutine(ShowMessage(message, success));
		}
		else
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	IEnumerator ShowMessage(string message, bool success)
	{
		m_label.text = message;
		if (success)
		{
			// On success, the busy panel is swapped for the success popup. Failure keeps the busy
			// panel and shows the message in the label.
			m_busyDialog.SetActiveRecursively(false);
			m_successPopup.SetActiveRecursively(true);
		}
		float timeout = Time.realtimeSinceStartup + 2;
		while (Time.realtimeSinceStartup < timeout)
		{
			yield return 0;
		}
		gameObject.SetActiveRecursively(false);
	}

	IEnumerator CloseAfterTimeout(float timeout)
	{
		float realtimeout = Time.realtimeSinceStartup + timeout;
		while (Time.realtimeSinceStartup  < realtimeout)
		{
			yield return 0;
		}
		gameObject.SetActiveRecursively(false);
	}

	static public BusyDialog Instance()
	{
		return g_instance;
	}
};
