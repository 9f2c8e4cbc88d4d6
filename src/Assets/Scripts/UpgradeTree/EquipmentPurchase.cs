/*
 * Shows and drives the buy button for a whole piece of equipment in the upgrade tree. It reads the
 * lock state, unlock state and cost through the ResearchTree in m_equipmentToUnlock. Each enable
 * starts Init, which waits for the equipment data and the tree's equipment reference, then picks
 * the padlock, price or owned display. A press either spends the player's money and notifies the
 * tree, the child objects and the research screen, or opens a prompt offering the purchases screen
 * when credits fall short. Profile reset, save and load all rerun OnEnable so the display follows
 * the new state.
 */
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

public class EquipmentPurchase : MonoBehaviour
{
    public ResearchTree m_equipmentToUnlock;

    private GameObject m_padlockIcon;
    private GameObject m_dollarIcon;
    private SpriteText m_text;

    private void Awake()
    {
        // Child icons are found by name fragment, so the prefab needs children whose names contain
        // "Padlock" and "Dollar".
        Transform  t = GameObjectUtils.FindChildTransformContainingString(transform,"Padlock");
        m_padlockIcon = t.gameObject;

        t = GameObjectUtils.FindChildTransformContainingString(transform,"Dollar");
        m_dollarIcon = t.gameObject;

        m_text = gameObject.GetComponentInChildren<SpriteText>();
    }
	
	private void OnEnable()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        // ResearchTree resolves its equipment in its own Start coroutine, so polling one frame at
        // a time keeps the state queries below from running before that reference exists.
        while (GameData.GetEquipmentData() == null || !m_equipmentToUnlock.HasEquipmentReference())
        {
            yield return 0;
        }

	    if(m_equipmentToUnlock != null)
        {
            // Locked shows a padlock and unlocked shows the price; any other state is treated as
            // already owned.
            if (m_equipmentToUnlock.IsLocked())
            {
                SetupPadlockSign();
            }
            else if (m_equipmentToUnlock.IsUnlocked())
            {
                SetupDollarSign();
            }
            else
            {
                SetupPerchasedSign();	
            }
        }
    }

    public bool CanBeBought()
    {
        // A cost equal to the money counts as affordable: cost 1000 with 1000 money gives true.
        return m_equipmentToUnlock.IsUnlocked() && !(m_equipmentToUnlock.GetEquipmentCost() > GameData.GetPlayerData().GetMoney());
    }

    private void SetupDollarSign()
    {      
        m_padlockIcon.SetActiveRecursively(false);
        m_dollarIcon.SetActiveRecursively(true);

        //green text - purchasable, red - unpurchasable

        if (GameData.GetPlayerData() != null && m_equipmentToUnlock.GetEquipmentCost() <= GameData.GetPlayerData().GetMoney())
        {
            // The price is green only when player data exists and the cost is at most the current
            // money.
            m_text.color = Color.green; 
        }
        else
        {
            m_text.color = Color.red;
        }

        // The price text is "CR." followed by the cost, e.g. "CR.1000"; UpdateMesh rebuilds the
        // text after the color and text change.
        m_text.Text = "CR." + m_equipmentToUnlock.GetEquipmentCost();
        m_text.UpdateMesh();
    }

    private void SetupPadlockSign()
    {
        m_padlockIcon.SetActiveRecursively(true);
        m_dollarIcon.SetActiveRecursively(false);

        m_text.color = Color.red;

        m_text.Text = "CR." + m_equipmentToUnlock.GetEquipmentCost();

        m_text.UpdateMesh();
    }

    private void SetupPerchasedSign()
    {
        // Update the text
        m_padlockIcon.SetActiveRecursively(false);
        m_dollarIcon.SetActiveRecursively(false);

        m_text.color = new Color(0,1,1);

        m_text.Text = "OWNED";

        m_text.UpdateMesh();
    }

    private void OnUnlocked()
    {
        // Only locked equipment reacts; the price sign is shown first, and then the tree forwards
        // OnEquipmentUnlocked to the equipment.
        if(m_equipmentToUnlock.IsLocked()) // We set it to active
        {
            SetupDollarSign();
            m_equipmentToUnlock.OnEquipmentUnlocked();
        }
    }

    private void OnPressed()
    {
        if (m_equipmentToUnlock.IsUnlocked())
        {
            int cost = m_equipmentToUnlock.GetEquipmentCost();

            if(cost <= GameData.GetPlayerData().GetMoney())
            {
                // Money is deducted before the equipment, the children and the research screen are
                // told of the purchase, so anything they read sees the reduced balance.
                GameData.GetPlayerData().SpendMoney(cost);
                m_equipmentToUnlock.OnEquipmentPurchased();
                GameObjectUtils.SendMessageToChildren(transform, "OnEquipmentPurchased", false);
                SetupPerchasedSign();
                FrontEndAudioManager.Instance().OnPurchaseWeaponButtonPress();

                ResearchTreeScreen researchTreeScreen = FrontEndScreens.Instance().GetScreen<ResearchTreeScreen>();
                if(researchTreeScreen)
                {
                    researchTreeScreen.OnPurchaseMade();
                }
            }
            else
            {
                // OnPurchaseConfirm receives the player's answer to this prompt.
                FrontEndConfirmPopup.Instance().Enter("You have not earned enough credits to buy this weapon.  Would you like to purchase some more?", OnPurchaseConfirm);
            }
        }
    }

    private void OnPurchaseConfirm(bool confirmed)
    {
        if(confirmed)
        {
            PurchasesScreen screen = FrontEndScreens.Instance().GetScreen<PurchasesScreen>();
            if(screen != null)
            {
                // Confirming activates the purchases screen's object when that screen is found.
                screen.gameObject.active = true;
            }
        }
    }

    private void OnResetProfile()
    {
        // Start will be called next frame, which is obviously too late, so
        // we'll go and do it manually.
        OnEnable();
    }

    public void OnSaveProfile(SerializationInfo info)
    {        
        // Saving changes no state here; rerunning OnEnable just refreshes the display.
        OnEnable();
    }

    public void OnLoadProfile(SerializationInfo info)
    {
        OnEnable();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws a red editor line from this button to the research tree it buys.
        Gizmos.DrawLine(transform.position, m_equipmentToUnlock.transform.position);
    }
}
