/*
 * Builds the front-end mission map. Awake instantiates the map asset under this object, loads the
 * blip prefabs and walks 20 levels, recording each level's overlay and giving every location under
 * its three locale groups a node with five mission blips and a hidden selected marker. Each time
 * the object is enabled, the map meshes are switched back on and two coroutines start. One waits
 * for player data, then initialises an overlay component per recorded overlay. The other waits for
 * the node controller to report ready, then centres the drag navigator on the nodes.
 */
using UnityEngine;
using System.Collections;

public class MissionMap : MonoBehaviour
{
    public Material m_flashingOverlayMaterial;

    GameObject m_map;
    /// <summary>
    /// Indexed by zero-based XP level; a slot stays null when its level is not found, and
    /// UpdateOverlays skips such slots.
    /// </summary>
    GameObject[] m_perLevelOverlay = new GameObject[20];

    GameObject m_rescueBlipPrefab;
    GameObject m_escortBlipPrefab;
    GameObject m_repairBlipPrefab;
    GameObject m_exterminateBlipPrefab;
    GameObject m_reinforcementBlipPrefab;
    GameObject m_selectedMissionBlipPrefab;

    MeshRenderer[] m_mapMeshes;

    void Awake()
    {
        GameObject mapPrefab;
        mapPrefab = Resources.Load("FrontEnd/Prefabs/MissionMapAsset", typeof(GameObject)) as GameObject;
        m_map = (GameObject)Instantiate(mapPrefab);
        m_map.transform.parent = this.transform;
        m_map.transform.localPosition = new Vector3(-0.42f, 0f, 0.1f);
        // Passing true also collects renderers on inactive children, so OnEnable can switch back
        // on meshes that start hidden.
        m_mapMeshes = m_map.GetComponentsInChildren<MeshRenderer>(true);

        m_rescueBlipPrefab = Resources.Load("FrontEnd/Prefabs/RadarBlob_Rescue", typeof(GameObject)) as GameObject;
        m_escortBlipPrefab = Resources.Load("FrontEnd/Prefabs/RadarBlob_Escort", typeof(GameObject)) as GameObject;
        m_repairBlipPrefab = Resources.Load("FrontEnd/Prefabs/RadarBlob_Repair", typeof(GameObject)) as GameObject;
        m_exterminateBlipPrefab = Resources.Load("FrontEnd/Prefabs/RadarBlob_Exterminate", typeof(GameObject)) as GameObject;
        m_reinforcementBlipPrefab = Resources.Load("FrontEnd/Prefabs/RadarBlob_Reinforcement", typeof(GameObject)) as GameObject;
        m_selectedMissionBlipPrefab = Resources.Load("FrontEnd/Prefabs/Map_Radar", typeof(GameObject)) as GameObject;

        // The count matches the size of m_perLevelOverlay, so every slot can be filled.
        for (int i = 0; i < 20; ++i)
            SetupLevel(i);

        // Added only after every level's nodes and blips have been created.
        gameObject.AddComponent<MissionMapNodeController>();
    }

    void SetupLevel(int xpLevel)
    {
        // Names are one-based, e.g. xpLevel 0 gives "Level1", "Overlay1" and "FavelaLocations1".
        string xpLevelText = (xpLevel + 1).ToString();
        string levelName = "Level" + xpLevelText;

        Transform level = m_map.transform.FindChild(levelName);

        if (level == null)
        {
            Debug.LogWarning("Cant find " + levelName + " in the mission map");
            // Leaves this level's overlay slot null and creates no nodes for it.
            return;
        }

        Transform overlayNode = level.FindChild("Overlay" + xpLevelText);
        m_perLevelOverlay[xpLevel] = overlayNode.gameObject;

        Vector3 pos = overlayNode.localPosition;
        // UpdateOverlays later sets this height to 0.003 once player data is available.
        pos.y = 0.05f;
        overlayNode.localPosition = pos;

        SetupLocations(level, "FavelaLocations" + xpLevelText, eLocaleOld.FAVELA, xpLevel);
        SetupLocations(level, "SwampLocations" + xpLevelText, eLocaleOld.SWAMP, xpLevel);
        SetupLocations(level, "PrisonLocations" + xpLevelText, eLocaleOld.PRISON, xpLevel);
    }
	
	void OnEnable()
    {
        // Re-activates the map and each mesh object on every enable, including ones found inactive
        // in Awake.
        m_map.active = true;

        foreach (MeshRenderer mr in m_mapMeshes)
            mr.gameObject.active = true;

        StartCoroutine(UpdateOverlays());
        StartCoroutine(SetupNavigator());
    }

    void OnDisable()
    {
        ChildDragNavigator navigator = gameObject.GetComponent<ChildDragNavigator>();
        navigator.Reset();
    }

    IEnumerator SetupNavigator()
    {
        //  Wait for the mission map node to be setup
        while (MissionMapNodeController.Instance() == null || !MissionMapNodeController.Instance().IsReady())
            yield return 0;

        ChildDragNavigator navigator = gameObject.GetComponent<ChildDragNavigator>();

        //  Offset the translations by the x position and scale to the navigator
        navigator.Reset();
        // The navigator's x times its scale, subtracted below so node positions are measured
        // relative to the navigator.
        float navigatorX = navigator.transform.position.x * navigator.transform.lossyScale.x;

        MissionMapNode[] nodes = gameObject.GetComponentsInChildren<MissionMapNode>();
        // With no nodes these sentinels give a midpoint of 0, so the target x is 0 before
        // clamping.
        float minX = 1000.0f;
        float maxX = -1000.0f;

        foreach (MissionMapNode node in nodes)
        {
            // Example: nodes at relative x -2 and 6 give a midpoint of 2, so the target x is -2,
            // and the navigator's translation limits then clamp it.
            float x = node.transform.position.x * node.transform.lossyScale.x - navigatorX;
            maxX = Mathf.Max(maxX, x);
            minX = Mathf.Min(minX, x);
        }

        //  Set the target position to the midpoint of the mission nodes
        Vector3 target = Vector3.right * -((minX + maxX) * 0.5f);
        target.x = Mathf.Clamp(target.x, navigator.m_minTranslation.x, navigator.m_maxTranslation.x);

        //  Move there
        navigator.SetTranslation(target);
    }

    void SetupLocations(Transform levelTransform, string locationNodeName, eLocaleOld locale, int xpLevel)
    {
        // A missing locale group is skipped without a warning, unlike a missing level.
        Transform locations = levelTransform.Find(locationNodeName);

        if (locations != null)
        {
            for (int i = 0; i < locations.GetChildCount(); ++i)
            {
                GameObject location = locations.GetChild(i).gameObject;

                // The node and its five blips share this child, raised slightly above the
                // location, while the "Selected" marker is a separate sibling.
                GameObject unselected = new GameObject("Unselected");
                unselected.transform.parent = location.transform;
                unselected.transform.localPosition = Vector3.up * 0.01f;

                MissionMapNode node = unselected.AddComponent<MissionMapNode>();

                GameObject rescue = (GameObject)Instantiate(m_rescueBlipPrefab);
                rescue.name = "Rescue";
                rescue.transform.parent = unselected.transform;
                rescue.transform.localPosition = Vector3.zero;

                GameObject escort = (GameObject)Instantiate(m_escortBlipPrefab);
                escort.name = "Escort";
                escort.transform.parent = unselected.transform;
                escort.transform.localPosition = Vector3.zero;

                GameObject repair = (GameObject)Instantiate(m_repairBlipPrefab);
                repair.name = "Repair";
                repair.transform.parent = unselected.transform;
                repair.transform.localPosition = Vector3.zero;

                GameObject exterminate = (GameObject)Instantiate(m_exterminateBlipPrefab);
                exterminate.name = "Exterminate";
                exterminate.transform.parent = unselected.transform;
                exterminate.transform.localPosition = Vector3.zero;

                GameObject reinforcement = (GameObject)Instantiate(m_reinforcementBlipPrefab);
                reinforcement.name = "Reinforcement";
                reinforcement.transform.parent = unselected.transform;
                reinforcement.transform.localPosition = Vector3.zero;

                // Tells the node which level and locale it belongs to.
                node.m_xpLevel = xpLevel;
                node.m_locale = locale;

                GameObject selected = (GameObject)Instantiate(m_selectedMissionBlipPrefab);

                selected.name = "Selected";
                selected.transform.parent = location.transform;
                selected.transform.localPosition = Vector3.up * 0.01f;;
                // The selected marker starts hidden along with all of its children.
                selected.SetActiveRecursively(false);
            }
        }
    }

    IEnumerator UpdateOverlays()
    {
        //  Wait for the player data to be loaded
        while (GameData.GetPlayerData() == null)
            yield return 0;

        // The array index is passed to Initialise as the overlay's XP level.
        for (int i = 0; i < m_perLevelOverlay.Length; ++i)
        {
            if (m_perLevelOverlay[i] != null)
            {
                Vector3 overlayPosition = m_perLevelOverlay[i].transform.localPosition;
                overlayPosition.y = 0.003f;
                m_perLevelOverlay[i].transform.localPosition = overlayPosition;

                MissionMapLevelOverlay overlay = m_perLevelOverlay[i].GetComponent<MissionMapLevelOverlay>();
                // Reuses an existing component, so repeated enables do not stack duplicate
                // overlays.
                if (overlay == null)
                    overlay = m_perLevelOverlay[i].AddComponent<MissionMapLevelOverlay>();
                overlay.Initialise(i, m_flashingOverlayMaterial);
            }
        }
    }
}
