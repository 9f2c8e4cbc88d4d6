/*
 * Holds an outpost tower's data, which OnInit receives through SendMessage. On click it looks up
 * the outpost's globe location by ID and passes it to FrontEndStateController as the selected
 * node.
 */
using UnityEngine;

public class TowerOutPostMapObject : MonoBehaviour
{
    GlobeTowerData m_towerData;
    GlobeOutPostTowerData m_outpostData;

    void OnInit(GlobeTowerData data)
    {
        m_towerData = data;
        m_outpostData = data.GetComponent<GlobeOutPostTowerData>();
    }

    public GlobeTowerData GetData()
    {
        return m_towerData;
    }
    
    void OnClick()
    {
        GlobeLocationData location = GlobeDataController.Instance().GetLocationData(m_outpostData.GetLocationID());
        FrontEndStateController.Instance().OnOutpostNodeSelected( location );
    }
}
