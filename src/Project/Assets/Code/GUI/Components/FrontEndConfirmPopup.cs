/*
 * Singleton yes/no dialog. Enter shows a prompt and stores a callback. When the Yes or No child
 * button reports a press, a coroutine plays the matching sound, calls the callback with the answer
 * and then hides the dialog.
 */
using UnityEngine;
using System.Collections;

public class FrontEndConfirmPopup : MonoBehaviour
{
	public SpriteText m_promptText = null;
	private OnActionConfirmed m_confirmAction = null;
	
	
	private static FrontEndConfirmPopup g_instance = null;
	
	void Awake()
	{
		// The instance is registered before the popup hides itself, so Instance() works even
		// though the popup starts inactive.
		g_instance = this;
		Exit();
	}
	
	public void Enter(string prompt, OnActionConfirmed action)
	{
		m_promptText.Text = prompt;
		m_promptText.UpdateMesh();
		m_confirmAction = action;
		
		gameObject.SetActiveRecursively(true);
	}
	
	private void Exit()
	{
		gameObject.SetActiveRecursively(false);
	}
	
	public void OnButtonPressed(string buttonName)
	{
		// Any button name other than Yes or No is ignored.
		if(buttonName == "Yes")
		{
			StartCoroutine(DoConfirmAction(true));
		}
		else if(buttonName == "No")
		{
			StartCoroutine(DoConfirmAction(false));
		}
	}
	
	private IEnumerator DoConfirmAction(bool result)
	{
		yield return 0;
		if(result)
		{
			FrontEndAudioManager.Instance().OnConfirmButtonPress();
		}
		else
		{
			FrontEndAudioManager.Instance().OnCancelButtonPress();
		}
		
		m_confirmAction(result);
		
		Exit();
	}
	
	public static FrontEndConfirmPopup Instance()
	{
		return g_instance;
	}
}
