/*
 * Tracks one upgrade of a weapon through the locked, unlocked and purchased states, starting from
 * m_initialState, and shows a padlock, a price in credits or "OWNED" to match. An unlock message
 * moves it from locked to unlocked. A press while unlocked either spends m_cost and runs Purchase,
 * or opens a prompt offering the purchases screen. Purchase sends m_upgradeMessage to the child
 * objects and to the parent ResearchTree, which forwards it to the equipment. The state is stored
 * in the profile as a byte, under a key built from the parent's name and this object's name.
 */
using System.Runtime.Serialization;
using UnityEngine;

/*
 * This component is attached to the individual upgrades for a weapon
 */
public class EquipmentUpgrade : MonoBehaviour
{
    private const string PADLOCK_OVERLAY = "UpgradeTreePadLock";
    private const string BUY_OVERLAY = "UpgradeTreeBuySign";

    /// <summary>
    /// Found in Awake by searching up the hierarchy, and messaged in Purchase, so the upgrade is
    /// expected to sit under a ResearchTree object.
    /// </summary>
    private ResearchTree m_parent;

    private GameObject m_padlockIcon;
    private GameObject m_dollarIcon;

    private SpriteText m_text;
    /// <summary>
    /// Text passed along with OnUpgradePurchased; receivers such as MissileDroneStats match it
    /// against stat names like "Damage" or "Ammo".
    /// </summary>
    public string m_upgradeMessage = string.Empty;
    public int m_cost = 1000;

    public eState m_initialState;
    /// <summary>
    /// The live state; it starts as m_initialState in Awake and returns to it on profile reset.
    /// </summary>
    private eState m_state;

    public enum eState
    {
        LOCKED,
        UNLOCKED,
        PURCHASED
    }

    private int savedTimes = 0;

    private void Awake()
    {
        m_parent = GameObjectUtils.FindComponentInParents(transform, typeof(ResearchTree)) as ResearchTree;

        m_state = m_initialState;
        Transform t = GameObjectUtils.FindChildTransformContainingString(transform, "Padlock");
        m_padlockIcon = t.gameObject;
        t = GameObjectUtils.FindChildTransformContainingString(transform, "Dollar");
        m_dollarIcon = t.gameObject;
        m_text = gameObject.GetComponentInChildren<SpriteText>();
    }
	
	void Start()
    {
        // Start runs after the scene's Awake calls, so the signs are built again once the other
        // objects have initialized.
        OnEnable();
    }

    private void OnEnable()
    {
        // If text is null we don't want to try and set it upyet
        // this fixes the ordering issue for loading the database
        if(m_text == null)
        {
            return;
        }

        if (m_state == eState.LOCKED)
        {
            SetupPadlockSign();
        }
        else if (m_state == eState.UNLOCKED)
        {
            SetupDollarSign();
        }
        else
        {
            SetupPerchasedSign();
        }
    }

    public bool CanBeBought()
    {
        // A cost equal to the money counts as affordable, matching the check in OnPressed.
        return m_state == eState.UNLOCKED && !(m_cost > GameData.GetPlayerData().GetMoney());
    }

    private void SetupDollarSign()
    {        
        m_padlockIcon.SetActiveRecursively(false);
        m_dollarIcon.SetActiveRecursively(true);

        //green text - purchasable, red - unpurchasable
        if (GameData.GetPlayerData() != null && m_cost <= GameData.GetPlayerData().GetMoney())
        {
            m_text.color = Color.green;
        }
        else
        {
            m_text.color = Color.red;
        }

        // The price text reads "CR." plus the cost, e.g. "CR.1000" for the default cost.
        m_text.Text = "CR." + m_cost;
        m_text.UpdateMesh();
    }

    private void SetupPadlockSign()
    {
        m_padlockIcon.SetActiveRecursively(true);
        m_dollarIcon.SetActiveRecursively(false);

        m_text.color = Color.red;

        m_text.Text = "CR." + m_cost;

        m_text.UpdateMesh();
    }

    private void SetupPerchasedSign()
    {
        // Update the text
        m_padlockIcon.SetActiveRecursively(false);
        m_dollarIcon.SetActiveRecursively(false);
        m_text.color = new Color(0,1,1); // cyan

        m_text.Text = "OWNED";

        m_text.UpdateMesh();
    }

    private void Purchase()
    {
        // Send message to the upgraded object
        GameObjectUtils.SendMessageToChildren(transform, "OnUpgradePurchased", m_upgradeMessage, false);
        // Send message to the weapon.
        m_parent.SendMessage("OnUpgradePurchased", m_upgradeMessage);
        // The state changes only after both messages are sent, so receivers still see this upgrade
        // as not yet purchased.
        m_state = eState.PURCHASED;
        FrontEndAudioManager.Instance().OnPurchaseUpgradeButtonPress();

        SetupPerchasedSign();

        ResearchTreeScreen researchTreeScreen = FrontEndScreens.Instance().GetScreen<ResearchTreeScreen>();
        if(researchTreeScreen)
        {
            researchTreeScreen.OnPurchaseMade();
        }
    }

    private void OnUnlocked()
    {
        if(m_state == eState.LOCKED) // We set it to active
        {
            SetupDollarSign();
            // The price sign is built before the state changes; the sign depends only on m_cost
            // and the player's money.
            m_state = eState.UNLOCKED;            
        }
    }

    private void OnPressed()
    {
        if (m_state == eState.UNLOCKED)
        {
            if(m_cost <= GameData.GetPlayerData().GetMoney())
            {
                // Money is spent before Purchase notifies anyone.
                GameData.GetPlayerData().SpendMoney(m_cost);
                Purchase();
            }
            else
            {
                FrontEndConfirmPopup.Instance().Enter("You have not earned enough credits to buy this upgrade.  Would you like to purchase some more?", OnPurchaseConfirm);
            }
        }
    }

    void OnPurchaseConfirm(bool confirmed)
    {
        if(confirmed)
        {
            PurchasesScreen screen = FrontEndScreens.Instance().GetScreen<PurchasesScreen>();
            if(screen != null)
            {
                screen.gameObject.active = true;
            }
        }
    }

    private string GetID()
    {
        // The key is the parent's name joined directly to this object's name, e.g. "Rifle" and
        // "Upgrade2" give "RifleUpgrade2"; two upgrades with the same parent and the same name
        // would share one key.
        return transform.parent.name + name;
    }

    private void OnResetProfile()
    {
        // Only the state is restored; the signs change on the next OnEnable or profile load.
        m_state = m_initialState;
    }

    public void OnSaveProfile(SerializationInfo info)
    {
        // The enum is stored as a byte: LOCKED 0, UNLOCKED 1, PURCHASED 2.
        info.AddValue(GetID(), System.Convert.ToByte(m_state));
        savedTimes++;
    }

    public void OnLoadProfile(SerializationInfo info)
    {
        // The saved byte is cast straight back to the enum, so the order of eState's members has
        // to stay as it was when saved.
        byte val = (byte)info.GetValue(GetID(), typeof(byte));
        m_state = (eState)val;
        // OnEnable rebuilds the signs for the loaded state once Awake has found the text.
        OnEnable();
    }

    public bool HasBeenPurchased()
    {
        return m_state == eState.PURCHASED;
    }
}
