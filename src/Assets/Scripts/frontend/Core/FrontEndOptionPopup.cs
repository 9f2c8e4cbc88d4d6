/*
 * Shows a two-choice popup. It hides itself in Awake. Enter stores a callback and shows it. A
 * press whose name matches an option waits one frame, plays the confirm sound, passes 1 or 2 to
 * the callback and hides the popup.
 */
using UnityEngine;
using System.Collections;

public class FrontEndOptionPopup : MonoBehaviour 
{
	public SpriteText	m_promptText;

	public GameObject 	m_option1;
	public GameObject 	m_option2;

	OnOptionSelected	m_selectAction;
	
	void Awake() 
	{
		Exit();
	}
	
	public void Enter(OnOptionSelected action)
	{
		m_selectAction = action;

		gameObject.SetActiveRecursively(true);
	}
	
	void Exit()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Names that match neither option are ignored.
	/// </summary>
	public void OnButtonPressed(string buttonName)
	{
		if(buttonName == m_option1.name)
		{
			StartCoroutine(DoSelectAction(1));
		}
		else if(buttonName == m_option2.name)
		{
			StartCoroutine(DoSelectAction(2));
		}
	}

	IEnumerator DoSelectAction(int selection)
	{
		// The selection runs a frame after the press rather than inside it.
		yield return 0;

		FrontEndAudioManager.Instance().OnConfirmButtonPress();
			
		m_selectAction(selection);

		Exit();
	}
}
