using UnityEngine;

internal class HUDPanelController : MonoBehaviour
{
	private UIPanel m_pausePanel;
	private UIPanel[] m_gamePanels; // The always-active game panels that turn off while in the map
	private UIPanel m_mapPanel;
	private UIPanel m_tutorialPanel;

	// References to popup dialogs
	private RevivePanel m_revivalPanel;
	private ConfirmQuitDialog m_quitDialog;
	private TutorialWidget m_tutorials;

	// Singleton
	private static HUDPanelController g_instance = null;
	public static HUDPanelController Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Cache panels and ensure they are hidden if necessary.
	/// </summary>
	private void Awake()
	{
		g_instance = this;

		// Cache all children
		Transform gamePanelsTrans = transform.FindChild("GamePanel");
		m_gamePanels = gamePanelsTrans.GetComponentsInChildren<UIPanel>(true);

		// Cache full screen panels
		m_pausePanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "PausePanel");
		m_mapPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "MapPanel");
		m_tutorialPanel = GameObjectUtils.GetChildComponent<UIPanel>(transform, "TutorialPanel");
		m_revivalPanel = GameObjectUtils.GetChildComponent<RevivePanel>(transform, "RevivePanel");

		m_quitDialog = gameObject.GetComponentInChildren<ConfirmQuitDialog>();
		m_tutorials = gameObject.GetComponentInChildren<TutorialWidget>();

		// Undo any designer shut downs
		foreach (UIPanel panel in m_gamePanels)
		{
			panel.enabled = true;
		}

		m_mapPanel.gameObject.SetActiveRecursively(false);
		m_pausePanel.gameObject.SetActiveRecursively(false);
		m_tutorialPanel.gameObject.SetActiveRecursively(false);
		m_revivalPanel.gameObject.SetActiveRecursively(false);
		m_quitDialog.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// map button clicked, opens the map panel and hides the
	/// game panel. Note that the panels are disabled as opposed to
	/// set inactive, in order to allow state changes versus
	/// actual references from scripts
	/// </summary>
	private void OnMapOpenClicked()
	{
		InGameMap.Instance().EnableMap();

		// Mute the volume
		AudioManager.Instance().SetMix(0);

		foreach (UIPanel panel in m_gamePanels)
		{
			panel.enabled = false;
		}
		m_mapPanel.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// from the map, back to the game panels
	/// </summary>
	private void OnMapCloseClicked()
	{
		InGameMap.Instance().DisableMap();

		// Set the volume back
		AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
		m_mapPanel.gameObject.SetActiveRecursively(false);
		foreach (UIPanel panel in m_gamePanels)
		{
			panel.enabled = true;
		}
	}

	/// <summary>
	/// bring up the pause panel
	/// </summary>
	private void OnPauseClicked()
	{
		if (m_tutorialPanel.gameObject.active)
		{
			return;
		}
		MessageManager2d.Instance().Clear();

		// Stop Player movement
		AudioManager.Instance().SetMix(0.0f);
		Time.timeScale = 0;
		m_pausePanel.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// go back from pause
	/// </summary>
	private void OnUnpauseClicked()
	{
		// Allow Player movement
		AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
		Time.timeScale = 1;
		m_pausePanel.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// bring up the tutorial panel
	/// </summary>
	private void OnTutorialClicked()
	{
		m_pausePanel.gameObject.SetActiveRecursively(false);
		m_tutorialPanel.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// from the tutorial, back to the pause panel
	/// </summary>
	private void OnTutorialContinueClicked()
	{
		m_tutorialPanel.gameObject.SetActiveRecursively(false);
		m_pausePanel.gameObject.SetActiveRecursively(true);
	}

	/// <summary>
	/// bring up the revive panel
	/// </summary>
	public void ShowRevivePanel(int soldierIndex, LocalPlayer player, Health health)
	{
		if (m_tutorialPanel.gameObject.active)
		{
			return;
		}
		MessageManager2d.Instance().Clear();

		// Stop Player movement
		AudioManager.Instance().SetMix(0.0f);
		Time.timeScale = 0;
		m_revivalPanel.gameObject.SetActiveRecursively(true);
		m_revivalPanel.Init(soldierIndex, player, health);
	}

	public void CloseRevivalPanel()
	{
		// Allow Player movement
		AudioManager.Instance().SetMix(PlayerPreferences.Instance().m_sfxVolume);
		Time.timeScale = 1;
		m_revivalPanel.gameObject.SetActiveRecursively(false);
	}

	public bool IsRevivalPanelShowing()
	{
		return m_revivalPanel.gameObject.active;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (m_quitDialog.gameObject.active)
			{
				m_quitDialog.gameObject.SetActiveRecursively(false);
			}
			else if (InGameGoldIAPDialog.Instance().IsShowing())
			{
				InGameGoldIAPDialog.Instance().OnCloseClicked();
			}
			else if (m_mapPanel.gameObject.active)
			{
				OnMapCloseClicked();
			}
			else if (m_tutorials.IsShowingTutorial())
			{
				m_tutorials.CloseTutorial();
			}
			else if (m_tutorialPanel.gameObject.active)
			{
				OnTutorialContinueClicked();
			}
			else if (m_pausePanel.gameObject.active)
			{
				OnUnpauseClicked();
			}
			else if (m_revivalPanel.gameObject.active)
			{
				m_revivalPanel.OnAbandonClicked();
			}
			else if (HudHelpPopUp.Instance().IsShowing())
			{
				HudHelpPopUp.Instance().Close();
			}
			else if (HintBar.Instance().IsShowingMessage())
			{
				HintBar.Instance().KillMessage();
			}
			else
			{
				m_quitDialog.gameObject.SetActiveRecursively(true);
				m_quitDialog.Init();
			}
		}
	}
}
