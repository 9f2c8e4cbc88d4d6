using System.Collections;
using UnityEngine;

// Manage the in-game dialog boxes that prompt the user about the effects of special weapons
class SpecialWeaponTutorial : MonoBehaviour
{
	private static SpecialWeaponTutorial	g_instance			= null;

    private GameObject[]					m_firstUsePrompts	= new GameObject[4];

	private GameObject						m_levelStartPrompt;
	private int								m_pendingPrompts;	// Bitmap of which prompts need to be shown
	private float							m_timer;			// Time the prompt will be up for

	// ------------------------------
	void Awake()
	{
		g_instance = this;

		m_levelStartPrompt = transform.FindChild("LevelStartPrompt").gameObject;
		m_firstUsePrompts[0] = transform.FindChild("FirstUseSentryPrompt").gameObject;
		m_firstUsePrompts[1] = transform.FindChild("FirstUseDroidPrompt").gameObject;
		m_firstUsePrompts[2] = transform.FindChild("FirstUseMissileDrone").gameObject;
		m_firstUsePrompts[3] = transform.FindChild("FirstUseDefectantDrone").gameObject;
	}

    // ------------------------------
    IEnumerator Start()
    {
        m_levelStartPrompt.SetActiveRecursively(false);
        foreach (GameObject prompt in m_firstUsePrompts)
        {
            prompt.SetActiveRecursively(false);
        }

        GameState gameState = FindObjectOfType(typeof(GameState)) as GameState;
        while (gameState == null)
        {
            yield return 0;
            gameState = FindObjectOfType(typeof(GameState)) as GameState;
        }

        while (!gameState.HasStarted())
        {
            yield return 0;
        }

        HudIntroBars hudIntroBars = transform.parent.GetComponentInChildren<HudIntroBars>();
        while (hudIntroBars.ShowingBars())
        {
            yield return 0;
        }

        Debug.Log("TODO::Special weapon Tutorial");
    }

	// ------------------------------
	// A special weapon has been dropped into slot indicated
	// ------------------------------
	public void SpecialWeaponDropped(int slot)
	{
		// Use a bitmap to store which dialogs need to be shown
		m_pendingPrompts |= (1 << slot);
	}

	// ------------------------------
	void Update()
    {
		if (m_timer > 0f)
		{
			m_timer -= Time.deltaTime;
			if (m_timer <= 0f)
			{
                foreach (GameObject prompt in m_firstUsePrompts)
                {
                    prompt.SetActiveRecursively(false);
                }
			}
		}
		else if (m_pendingPrompts > 0 && !HintBar.Instance().IsShowingMessage())
		{
			for (int i = 1; i <= 4; i++)
			{
				if ((m_pendingPrompts & (1 << i)) != 0 )
				{
					m_firstUsePrompts[i-1].SetActiveRecursively(true);
					GameData.GetInventory().SetSpecialWeaponUsed(i-1);

					m_timer = 5f;

					m_pendingPrompts &= ~(1 << i); // clear this bit
					break;
				}
			}
		}
    }

	// ------------------------------
	// Pass on touches if a prompt is displayed
	// ------------------------------
	public void HandleTouch(Vector2 screenPosition)
    {
		if (m_levelStartPrompt.active)
		{
			// Unpause time on first touch for mission start
			Time.timeScale = 1f;

			m_levelStartPrompt.SetActiveRecursively(false);
		}
    }

	// ------------------------------
	public bool IsWaitingForInput()
	{
		return m_levelStartPrompt.active;
	}
	
	// ------------------------------
	// Let other things know if they need to be responsive to the user being blocked
	// ------------------------------
	public bool IsShowing()
    {
        if (m_levelStartPrompt.active)
        {
            return true;
        }

        foreach (GameObject prompt in m_firstUsePrompts)
        {
            if (prompt.active)
            {
                return true;
            }
        }

        return false;
    }

	// ------------------------------
	public static SpecialWeaponTutorial Instance() { return g_instance; }
}
