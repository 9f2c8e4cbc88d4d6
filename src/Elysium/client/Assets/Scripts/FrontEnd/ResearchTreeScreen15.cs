/*
 * Drives a research screen. It adds a panel rebuilder on wake, rebuilds panels when a transition
 * into the screen starts, shows a one-time help dialog when that transition finishes, and pops the
 * screen on cancel.
 */
using UnityEngine;

internal class ResearchTreeScreen15 : MonoBehaviour
{
	private UIPanelRebuilder m_panelRebuilder;

	private void Awake()
	{
		m_panelRebuilder = base.gameObject.AddComponent<UIPanelRebuilder>();
	}

	private void OnCancelClicked()
	{
		// Cancel is ignored while a dialog is up, so the screen is not popped from underneath it.
		if (!DialogManager.Instance().IsShowing())
		{
			FrontEndStateController.Instance().PopScreen();
		}
	}

	private void OnTransitionToScreenStarted()
	{
		this.m_panelRebuilder.Rebuild();
	}

	private void OnTransitionToScreenFinished()
	{
		if (!PettyData.Instance().m_playerHasSeenResearchHelp)
		{
			// The flag is set before the dialog is shown, so later transitions skip the help.
			PettyData.Instance().m_playerHasSeenResearchHelp = true;
			if (BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Research_Intro"), true, 5f);
			}
			else
			{
				DialogManager.Instance().ShowCharacter("Welcome to the research screen, where you can upgrade your weapons and buy new ones.\nUpgrading your weapons requires Research Points, which you can earn by playing missions.\nTo get started, select a primary weapon from the top row or a secondary weapon from the bottom.\n", true, 5f);
			}
		}
	}
}
