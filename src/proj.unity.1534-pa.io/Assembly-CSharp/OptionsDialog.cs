/*
 * Builds a column of option buttons from a hidden template and reports the chosen string through a
 * callback. Init places the message label and one cloned button per option vertically, wiring each
 * button's message to a numbered click handler; OnDisable destroys the clones so the next Init
 * starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

class OptionsDialog : MonoBehaviour 
{
	private OptionsCallback		m_callback;
	private GameObject			m_optionButtonPrefab;
	private List<string>		m_options;
	/// <summary>
	/// Five slots, matching the five numbered click handlers below; Init fills one slot per option.
	/// </summary>
	private GameObject[]		m_buttons = new GameObject[5];

	public float	m_spacing = 35.0f;

	void Awake () 
	{
		m_optionButtonPrefab = GameObjectUtils.FindChildTransform(transform, "OptionButtonPrefab").gameObject;	
		m_optionButtonPrefab.SetActiveRecursively(false);
	}

	void OnDisable()
	{
		for (int optionIndex = 0; optionIndex < m_buttons.Length; optionIndex++)
		{
			if (m_buttons[optionIndex] != null)
			{
				Destroy(m_buttons[optionIndex]);
				m_buttons[optionIndex] = null;
			}
		}
	}

	public void Init(string message, List<string> options, OptionsCallback callback)
	{
		m_callback = callback;
		m_options = options;

		UILabel messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");	
		messageLabel.text = message;

		// move label up
		float numLines = options.Count + 1; // 1 allows a space before the options
		// Centres the block: with 3 options and spacing 35, numLines is 4, the label sits at y 70
		// and the buttons follow at 35, 0 and -35.
		float offsetY = numLines * 0.5f * m_spacing;

		Vector3 labelPos = messageLabel.transform.localPosition;
		labelPos.y = offsetY;
		messageLabel.transform.localPosition = labelPos;
		
		offsetY -= m_spacing;

		for (int optionIndex = 0; optionIndex < options.Count; optionIndex++)
		{
			m_buttons[optionIndex] = Instantiate(m_optionButtonPrefab) as GameObject;
			m_buttons[optionIndex].transform.parent = m_optionButtonPrefab.transform.parent;
			m_buttons[optionIndex].transform.localScale = Vector3.one;
			m_buttons[optionIndex].transform.localRotation = Quaternion.identity;
			m_buttons[optionIndex].SetActiveRecursively(true);

			UIButtonMessage buttonMessage = m_buttons[optionIndex].GetComponent<UIButtonMessage>();
			// The button sends this numbered name when clicked, which routes to the matching
			// OnOptionClicked handler.
			buttonMessage.functionName = "OnOptionClicked" + optionIndex;

			UILabel label = m_buttons[optionIndex].GetComponentInChildren<UILabel>();
			label.text = options[optionIndex];

			m_buttons[optionIndex].transform.localPosition = Vector3.up * offsetY;
			offsetY -= m_spacing;
		}

		m_optionButtonPrefab.SetActiveRecursively(false);
	}

	void OnOptionClicked0()
	{
		// Hiding first triggers OnDisable, which destroys the buttons, then the chosen option text
		// is reported.
		gameObject.SetActiveRecursively(false);
		m_callback(m_options[0]);
	}
	
	void OnOptionClicked1()
	{
		gameObject.SetActiveRecursively(false);
		m_callback(m_options[1]);
	}
	
	void OnOptionClicked2()
	{
		gameObject.SetActiveRecursively(false);
		m_callback(m_options[2]);
	}
	
	void OnOptionClicked3()
	{
		gameObject.SetActiveRecursively(false);
		m_callback(m_options[3]);
	}
	
	void OnOptionClicked4()
	{
		gameObject.SetActiveRecursively(false);
		m_callback(m_options[4]);
	}
}
