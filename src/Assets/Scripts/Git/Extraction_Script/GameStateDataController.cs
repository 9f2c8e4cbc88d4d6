using UnityEngine;

// Which campaign stage the player is on: the stages unlocked so far, the selected one and whether it is being played.
// Stage 0 is the tutorial. The selected stage's object (m_stages holds one per stage) is created under this controller,
// so that the stage's own behaviours receive the scenario messages ExtractionData broadcasts.
public class GameStateDataController : MonoBehaviour
{
	public GameObject[] m_stages = new GameObject[0];

	private int m_currentStageIndex = 0;
	private int m_unlockedStageIndex = 0;
	private bool m_stageInProgress = false;
	private GameObject m_stageObject = null;

	private static GameStateDataController g_instance = null;

	public static GameStateDataController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public int GetCurrentStageIndex()
	{
		return m_currentStageIndex;
	}

	public int GetUnlockedStageIndex()
	{
		return m_unlockedStageIndex;
	}

	public bool IsStageInProgress()
	{
		return m_stageInProgress;
	}

	public bool IsTutorial()
	{
		return m_stageInProgress && m_currentStageIndex == 0;
	}

	public void SelectStage(int stageIndex)
	{
		m_currentStageIndex = Mathf.Max(stageIndex, 0);
	}

	// Replaces the current stage object with a new one of the selected stage.
	void CreateStage()
	{
		DestroyStage();
		if (m_currentStageIndex >= m_stages.Length || m_stages[m_currentStageIndex] == null)
		{
			return;
		}
		GameObject prefab = m_stages[m_currentStageIndex];
		m_stageObject = Instantiate(prefab) as GameObject;
		m_stageObject.name = prefab.name;
		m_stageObject.transform.parent = transform;
	}

	private void DestroyStage()
	{
		if (m_stageObject != null)
		{
			m_stageObject.transform.parent = null;
			Destroy(m_stageObject);
			m_stageObject = null;
		}
	}

	// Scenario messages broadcast by ExtractionData (LoadNewStage, StageComplete, QuitStage)
	private void OnResetScenario()
	{
		CreateStage();
	}

	private void OnStartScenario()
	{
		m_stageInProgress = true;
	}

	private void OnScenarioComplete()
	{
		m_stageInProgress = false;
		m_unlockedStageIndex = Mathf.Max(m_unlockedStageIndex, m_currentStageIndex + 1);
	}

	private void OnQuitScenario()
	{
		m_stageInProgress = false;
		DestroyStage();
	}

	public void OnResetProfile()
	{
		DestroyStage();
		m_currentStageIndex = 0;
		m_unlockedStageIndex = 0;
		m_stageInProgress = false;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue<int>("m_currentStageIndex", ref m_currentStageIndex);
		profile.SerialiseValue<int>("m_unlockedStageIndex", ref m_unlockedStageIndex);
		profile.SerialiseValue<bool>("m_stageInProgress", ref m_stageInProgress);
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue<int>("m_currentStageIndex", ref m_currentStageIndex);
		profile.SerialiseValue<int>("m_unlockedStageIndex", ref m_unlockedStageIndex);
		profile.SerialiseValue<bool>("m_stageInProgress", ref m_stageInProgress);
		if (m_stageInProgress)
		{
			CreateStage();
		}
		else
		{
			DestroyStage();
		}
	}
}
