/*
 * Switches a build button between an "available" view that opens the build screen and a "building"
 * view that shows a live countdown and offers to finish the build for a cost. Update polls the
 * tower controller every frame and rebuilds the view only when the building flag changes. OnEnable
 * and Awake force a refresh, so the view is correct on first show and whenever the button is
 * re-enabled.
 */
using UnityEngine;

class BuildButtonWidget : MonoBehaviour
{
    private GameObject m_availableState;
    private GameObject m_buildingState;
    private UILabel m_etaLabel;

    private ZomberriesButton m_calbemexButton;

    private TowerLocationDataController m_towerController;
    private bool m_isBuilding;

    void Awake()
    {
        m_availableState = GameObjectUtils.FindChildGameObject(transform, "BuildButton_Available");
        m_buildingState = GameObjectUtils.FindChildGameObject(transform, "BuildButton_Building");
        m_calbemexButton = gameObject.GetComponentInChildren<ZomberriesButton>();
        m_etaLabel = GameObjectUtils.GetChildComponent<UILabel>(m_buildingState.transform, "ETALabel");

        // Cached once here, so UpdateState and Update rely on Awake having run first.
        m_towerController = TowerLocationDataController.Instance();

        UpdateState();
    }

    void OnEnable()
    {
        UpdateState();
    }

    void Update()
    {
        // Comparing against the cached flag refreshes the view only when a build starts or ends,
        // not every frame.
        if (m_isBuilding != m_towerController.IsBuilding())
        {
            UpdateState();
        }

        if (m_isBuilding)
        {
            // The remaining time is reformatted every frame while building, using "00:00:00" as
            // the given fallback.
            m_etaLabel.text = NGUIUtils.GetNiceTime(m_towerController.GetBuildTimeRemaining(), "00:00:00");
        }
    }

    private void UpdateState()
    {
        m_isBuilding = m_towerController.IsBuilding();
        m_availableState.SetActiveRecursively(!m_isBuilding);
        m_buildingState.SetActiveRecursively(m_isBuilding);

        // The finish-now cost is read each time the building state is entered and passed to the
        // pay button.
        if (m_isBuilding)
        {
            int cost = CalbemexParams.Instance().GetTowerBuildCost();
            m_calbemexButton.SetNumZomberriesNeeded(cost, "Finish Building");
        }
    }

    void OnBuildClicked()
    {
        FrontEndStateController.Instance().PushScreen("BuildScreen");
    }

    void OnBuildingClicked()
    {
    }

    /// <summary>
    /// Paying skips the remaining build time. On the next Update, IsBuilding changes and the view
    /// switches back to "available".
    /// </summary>
    void OnZomberriesPaid()
    {
        m_towerController.InstantFinishBuild();
    }
}
