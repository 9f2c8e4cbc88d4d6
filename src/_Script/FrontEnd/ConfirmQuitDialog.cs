using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfirmQuitDialog : MonoBehaviour 
{
	private UILabel m_messageLabel;

	void Awake()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
	}

	public void Init()
	{
		if (!BuildSettings.UseLocalisedStrings())
		{
			m_messageLabel.text = "Are you sure you want to save and quit?";
		}
		else
		{
			m_messageLabel.text = Localization.instance.Get("TEXT_Confirm_Quit");
		}
		Time.timeScale = 0;
	}

	void OnDisable()
	{
		Time.timeScale = 1;
	}

	void OnYesClicked()
	{
		StartCoroutine(QuitGame());
	}

	void OnNoClicked()
	{		
		gameObject.SetActiveRecursively(false);
	}

	IEnumerator QuitGame()
	{
		int i = 0;
		while (i < 3)
		{
			yield return 0;	// wait for dialog to disappear so it can appear if anything fails to save.
			i++;
		}

		// Wait for Transactions
		float timeout = Time.realtimeSinceStartup + 10;
		while (PlayerInventory.Instance().IsTransactionsWaiting() && Time.realtimeSinceStartup < timeout)
		{
			yield return 0;
		}

		// Wait for Save get to file
		ProfileManager.Instance().Save(false);
		while (ProfileManager.Instance().IsSaving())
		{
			yield return 0;
		}

		// Exit!
		Application.Quit();
	}
};
