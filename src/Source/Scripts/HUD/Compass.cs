/*
 * Places HUD markers at the edge of the screen that point toward the doorways of the room the
 * local player is in, but only for doorways outside the main camera's view. Awake hides the child
 * marker objects. Start keeps only the block joins where neither side is an enemy spawn block.
 * Update rebuilds the list of door centres whenever the player's room changes, and AdjustMarkers
 * then runs every frame during play, pairing door location i with child marker i.
 */
using System.Collections.Generic;
using UnityEngine;

public class Compass : MonoBehaviour
{
    /// <summary>
    /// Child objects of this transform in child order; marker i displays m_doorLocations[i].
    /// </summary>
    private GameObject[] m_doorMarkers;
    private List<BlockJoin> m_validBlockJoins;
    /// <summary>
    /// Inset of the marker boundary from the screen centre, in viewport units: with 0.4, a marker
    /// for a door straight to the right sits at x = 0.9.
    /// </summary>
    public float m_xEdgeDistance = 0.4f;
    public float m_yEdgeTopDistance = 0.2f;
    public float m_yEdgeBottomDistance = 0.2f;
    public float m_depth = 2.0f;

    private List<Vector3> m_doorLocations = new List<Vector3>(16);
    /// <summary>
    /// -1 means no room is tracked, so the first in-game frame always rebuilds the door list.
    /// </summary>
    private int m_currentRoomIndex = -1;

    void Awake()
    {
        m_doorMarkers = new GameObject[transform.GetChildCount()];
        for (int i = 0; i < m_doorMarkers.Length; i++)
        {
            m_doorMarkers[i] = transform.GetChild(i).gameObject;
            m_doorMarkers[i].SetActiveRecursively(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        WorldGrid worldGrid = WorldGrid.Instance();
        m_validBlockJoins = new List<BlockJoin>(worldGrid.m_blockJoins.Count);
        foreach (BlockJoin blockJoin in worldGrid.m_blockJoins)
        {
            if (!worldGrid.IsEnemySpawnBlock(blockJoin.m_blockA) &&
                !worldGrid.IsEnemySpawnBlock(blockJoin.m_blockB))
            {
                m_validBlockJoins.Add(blockJoin);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (WorldGrid.Instance() == null ||
            LocalPlayer.Instance() == null)
        {
            return;
        }

        if (GameState.Instance().HasStarted() && !GameState.Instance().HasFinished())
        {
            int roomIndex = WorldGrid.Instance().GetRoomIndex(LocalPlayer.Instance().transform.position);
            // Frames spent in a non-playable area keep the previous room's doors, and the list is
            // rebuilt only when the room index differs.
            if (roomIndex != WorldGrid.NON_PLAYABLE_AREA_INDEX &&
                m_currentRoomIndex != roomIndex)
            {
                m_currentRoomIndex = roomIndex;

                // Disable door markers
                for (int i = 0; i < m_doorMarkers.Length; i++)
                {
                    m_doorMarkers[i].SetActiveRecursively(false);
                }

                m_doorLocations.Clear();
                if (m_currentRoomIndex >= 0 &&
                    m_currentRoomIndex < WorldGrid.Instance().m_blocks.Count)
                {
                    WorldGridBlock currentBlock = WorldGrid.Instance().m_blocks[m_currentRoomIndex];
                    foreach (BlockJoin blockJoin in m_validBlockJoins)
                    {
                        if (blockJoin.IsConntectedTo(currentBlock))
                        {
                            m_doorLocations.Add(blockJoin.GetCentrePosition());
                        }
                    }
                }
            }
        }
        else
        {
            // Runs once after play stops: it clears the markers and resets the room index so that
            // the next start rebuilds the list.
            if (m_currentRoomIndex != -1)
            {
                m_doorLocations.Clear();
                for (int i = 0; i < m_doorMarkers.Length; i++)
                {
                    m_doorMarkers[i].SetActiveRecursively(false);
                }
                m_currentRoomIndex = -1;
            }
            return;
        }

        AdjustMarkers();
    }

    /// <summary>
    /// Counts every door of the current room, including doors already in view whose markers are
    /// hidden.
    /// </summary>
    public int GetNumIconsOnScreen()
    {
        return m_doorLocations.Count;
    }

    private void AdjustMarkers()
    {
        Vector3 centerScreenPos = new Vector3(0.5f, 0.5f, 0.0f);

        for (int i = 0; i < m_doorLocations.Count; i++)
        {
            Vector3 screenPos = Camera.mainCamera.WorldToViewportPoint(m_doorLocations[i]);

            // Doors already inside the viewport get no marker.
            if (screenPos.x < 0 ||
                screenPos.x > 1 ||
                screenPos.y < 0 ||
                screenPos.y > 1)
            {
                screenPos = Camera.mainCamera.WorldToScreenPoint(m_doorLocations[i]);
                screenPos.x /= Screen.width;
                screenPos.y /= Screen.height;
                // Z is zeroed so that dir is a direction in the screen plane only.
                screenPos.z = 0.0f;

                Vector3 dir = (screenPos - centerScreenPos).normalized;

                // These are the distances along dir to the inset rectangle's vertical and
                // horizontal sides; a zero component divides to infinity, so that side never wins.
                float distX = Mathf.Abs(m_xEdgeDistance / dir.x);
                float distY = 0.0f;
                if (dir.y > 0)
                {
                    distY = Mathf.Abs(m_yEdgeTopDistance / dir.y);
                }
                else
                {
                    distY = Mathf.Abs(m_yEdgeBottomDistance / dir.y);
                }

                // The nearer side is where the ray leaves the rectangle. For example, dir (0.707,
                // 0.707) gives distX 0.566 and distY 0.283, so the marker goes to (0.7, 0.7).
                if (distY > distX)
                {
                    screenPos = centerScreenPos + dir * distX;
                }
                else
                {
                    screenPos = centerScreenPos + dir * distY;
                }

                // The clamped viewport point is converted to a world position through the HUD
                // camera and placed at the fixed depth m_depth.
                Vector3 worldPos = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(screenPos);
                worldPos.z = m_depth;

                m_doorMarkers[i].SetActiveRecursively(true);
                m_doorMarkers[i].transform.position = worldPos;
            }
            else
            {
                m_doorMarkers[i].SetActiveRecursively(false);
            }
        }
    }
}
