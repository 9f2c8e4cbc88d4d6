/*
 * Runs the mission map screen in the front end. Pressing a map node shows or hides the mission
 * panel. "PlayerStats" switches to the character screen, and "MissionConfirm" activates the
 * weapons screen. Update then slides both screens together along z until the weapons panel reaches
 * its target, and then deactivates the map. Each time the map is enabled, it shows at most one
 * swamp or prison teaser once the camera has stopped moving.
 */
using UnityEngine;

public class MapScreen : MonoBehaviour
{
    public GameObject m_missionSelectPanel;

    MissionPanel m_missionPanel;
    WeaponsScreen m_weaponsScreen;

    bool m_exitingToWeaponsScreen = false;
    /// <summary>
    /// Target z of the weapons panel, read from WeaponsScreen when the slide starts.
    /// </summary>
    float m_targetWeaponsScreenPosition;

    bool m_showBossMessage = true;

    void Awake()
    {
        m_missionPanel = gameObject.GetComponentInChildren<MissionPanel>();

        // The map starts hidden and is shown by enabling it.
        gameObject.active = false;
    }

    void Start()
    {
        // The weapons screen is looked up in Start rather than Awake, after all screens have run
        // Awake.
        m_weaponsScreen = FrontEndScreens.Instance().GetScreen<WeaponsScreen>();
    }

    public void OnEnable()
    {
        m_exitingToWeaponsScreen = false;
        m_showBossMessage = true;

        // Only the MissionMap child itself is activated, so the active states of its descendants
        // are left as they were. Every other child is activated along with its whole hierarchy.
        for (int i = 0; i < transform.GetChildCount(); ++i)
        {
            Transform child = transform.GetChild(i);

            if (child.name == "MissionMap")
                child.gameObject.active = true;
            else
                child.gameObject.SetActiveRecursively(true);
        }

        UpdateInfoPanel(false, null);
    }

    private void OnDisable()
    {
        GameObjectUtils.EnableRecursive(transform, false);
    }

    public void OnButtonPressed(string buttonName)
    {
        // Button presses are ignored while the slide to the weapons screen or a camera move is in
        // progress.
        if (m_exitingToWeaponsScreen || FrontEndAnimations.Instance().IsCameraMoving())
            return;

        if (buttonName == "PlayerStats")
        {
            FrontEndAnimations.Instance().MoveCameraFromCentreToRightScreen(false);
            FrontEndAudioManager.Instance().OnConfirmButtonPress();
            FrontEndAudioManager.Instance().OnCaseHatchet();

            CharacterScreen characterScreen = FrontEndScreens.Instance().GetScreen<CharacterScreen>();
            if (characterScreen != null)
            {
                gameObject.active = false;
                characterScreen.gameObject.active = true;
            }
        }
        else if (buttonName == "MissionConfirm")
        {
            if (m_weaponsScreen && !m_weaponsScreen.gameObject.active)
            {
                FrontEndAudioManager.Instance().OnConfirmButtonPress();
                FrontEndAudioManager.Instance().OnCaseHatchet();
                m_weaponsScreen.gameObject.active = true;
                m_targetWeaponsScreenPosition = m_weaponsScreen.GetComponent<WeaponsScreen>().m_weaponsOnPosition;
                m_exitingToWeaponsScreen = true;
            }
        }
    }
	
	void Update()
	{
        if (m_exitingToWeaponsScreen)
        {
            // The slide stops once the weapons panel is within 0.005 of its target z.
            if (MathUtils.SloppyCompare(m_weaponsScreen.m_weaponsPanel.transform.position.z, m_targetWeaponsScreenPosition, 0.005f))
            {
                gameObject.active = false;
                m_exitingToWeaponsScreen = false;
            }
            else
            {
                Vector3 targetPos = m_weaponsScreen.m_weaponsPanel.transform.position;
                // Each frame the panel moves a fraction of the remaining gap equal to deltaTime ×
                // 3. At 60 fps that is 0.05, or 5% of what is left per frame, so the panel slows
                // as it nears the target.
                targetPos.z = Mathf.Lerp(targetPos.z, m_targetWeaponsScreenPosition, Time.deltaTime * 3.0f);

                float offset = targetPos.z - m_weaponsScreen.m_weaponsPanel.transform.position.z;

                // The same z offset is applied to both screens, so they move as one.
                m_weaponsScreen.ApplyZOffset(offset);
                ApplyZOffset(offset);
            }
        }

        if (m_showBossMessage && !FrontEndAnimations.Instance().IsCameraMoving())
        {
            if (GameData.GetMissionData().IsNextMissionSwampTeaser())
                FrontEndHelpPopUp.Instance().ShowMessage("We've received distress signals in the swamp area. These are important scientists so get them out safely.", true);
            else if (GameData.GetMissionData().IsNextMissionPrisonTeaser())
                FrontEndHelpPopUp.Instance().ShowMessage("We've reached the prison. Get the soldiers to the bunker.", true);

            // The flag is cleared even when no teaser applies, so the check runs only once per
            // enable.
            m_showBossMessage = false;
        }
    }

    void OnChildColliderPressed(GameObject child)
    {
        // The collider belongs to a child of the node, so the node is taken from the collider's
        // parent. A node with a negative map index hides the panel.
        MissionMapNode node = child.transform.parent.GetComponent<MissionMapNode>();
        if (node != null && node.m_mission != null)
        {
            FrontEndAudioManager.Instance().OnMissionNodeSelected();
            UpdateInfoPanel(node.m_mission.m_mapNodeIndex >= 0, node);
        }
    }

    void UpdateInfoPanel(bool missionSelected, MissionMapNode mission)
    {
        if (missionSelected)
            m_missionPanel.Show(mission);
        else
            m_missionPanel.Hide();
    }

    MissionMapNode FindMissionNode(string name)
    {
        MissionMapNode[] nodes = FindObjectsOfType(typeof(MissionMapNode)) as MissionMapNode[];

        foreach (MissionMapNode node in nodes)
        {
            if (node != null && node.name == name)
                return node;
        }

        return null;
    }

    /// <summary>
    /// Moves this screen and the mission select panel by the same z amount.
    /// </summary>
    public void ApplyZOffset(float offset)
    {
        Vector3 pos = this.transform.position;
        pos.z += offset;
        this.transform.position = pos;

        pos = m_missionSelectPanel.transform.position;
        pos.z += offset;
        m_missionSelectPanel.transform.position = pos;
    }
}
