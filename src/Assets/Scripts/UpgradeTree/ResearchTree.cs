using System.Collections;
using UnityEngine;

/*
 * The Research Tree is attached to every item that has upgrades in the UpgradeTreeScreen.
 * It is also attached to every Equipment in the Database, which is a logical object, ie it
 * represents a specific id for a piece of equipment 
 */
public class ResearchTree : MonoBehaviour
{
    public string m_equipmentID = string.Empty;
    private UnlockableEquipment m_equipment;

    private Vector3 screenSize = new Vector3( 1.75f, 0.1f, 1.08f );

    private IEnumerator Start()
    {
        while (GameData.GetEquipmentData() == null)
        {
            yield return 0;
        }

        m_equipment = GameData.GetEquipmentData().GetEquipment(m_equipmentID);
    }

    public bool HasEquipmentReference()
    {
        return m_equipment != null;
    }

    public bool IsLocked() { return m_equipment.IsLocked(); }
    public bool IsUnlocked() { return m_equipment.IsUnlocked(); }

    public bool IsOwned() { return m_equipment.IsOwned() ; }

    public int GetEquipmentCost()
    {
        return m_equipment.m_cost;
    }

    public bool IsAnythingAvailableToBuy()
    {
        EquipmentUpgrade[] upgrades = gameObject.GetComponentsInChildren<EquipmentUpgrade>();
        foreach(EquipmentUpgrade u in upgrades)
        {
            if(u.CanBeBought())
            {
                return true;
            }
        }

        EquipmentPurchase[] purchases = gameObject.GetComponentsInChildren<EquipmentPurchase>();
        foreach(EquipmentPurchase p in purchases)
        {
            if(p.CanBeBought())
            {
                return true;
            }
        }

        return false;
    }

    void OnUpgradePurchased(string upgrade)
    {
        m_equipment.SendMessage("OnUpgradePurchased", upgrade);
    }

    public void OnEquipmentPurchased()
    {
        m_equipment.SendMessage("OnEquipmentPurchased");
    }

    public void OnEquipmentUnlocked()
    {
        m_equipment.SendMessage("OnEquipmentUnlocked");
    }

    private void OnDrawGizmos()
    {
        Vector3 pos = transform.position;
        pos += transform.right * screenSize.x * 0.5f;

        Gizmos.DrawWireCube(pos, screenSize);
    }
}
