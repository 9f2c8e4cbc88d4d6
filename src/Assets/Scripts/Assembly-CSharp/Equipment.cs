/*
 * Holds one piece of buyable, researchable gear in the scene: its shop prices, its upgrade level
 * and its link to the Researchable that unlocks it. In Start it registers with the
 * EquipmentDatabase singleton and resets its own profile state. Its Researchable registers itself
 * through OnRegisterResearchable and later sends OnResearchFinished, which marks the equipment
 * owned and broadcasts a signal. EquipmentStat children raise the level through OnStatUpgraded.
 */
using System.Collections.Generic;
using UnityEngine;

public class Equipment : MonoBehaviour
{
    public enum eType
    {
        PRIMARY,
        SECONDARY,
        SPECIAL,
        HELICOPTER,
        PERSONNEL,
        TOWER,
        OTHER
    }

    public Equipment.eType m_type;
    public string m_niceName = "Balls";
    public string m_niceNameTextID = string.Empty;
    public int m_cost;
    public int m_sellingPrice = 10;
    /// <summary>
    /// Any negative value means no limit (see GetMaxAllowedInstances).
    /// </summary>
    public int m_maxInstances = -1;
    public bool m_unlockFromStart = false;
    public int m_researchPointCost;

    private int m_level;
    private Researchable m_researchable;
    private float m_expiryDate;

    // Methods

    // Use this for initialization
    private void Start()
    {
        // Registration is skipped when no database exists yet, so this item would then be missing
        // from every database list and from ownership.
        if (EquipmentDatabase.Instance() != null)
        {
            EquipmentDatabase.Instance().Add(this);
        }
        this.OnResetProfile();
    }

    public void OnResetProfile()
    {
        this.m_level = 0;
        this.m_expiryDate = 0f;
    }

    /// <summary>
    /// The keys and the order of calls must match OnLoadProfile, because the same profile keys are
    /// read back there.
    /// </summary>
    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.SerialiseValue<int>("m_level", ref m_level);
        profile.SerialiseValue<float>("m_expiryDate", ref m_expiryDate);
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue<int>("m_level", ref m_level);
        profile.SerialiseValue("m_expiryDate", ref m_expiryDate);
    }

    /// <summary>
    /// Cost and selling price are stored under a path named after this GameObject, so equipment
    /// objects sharing a name would share these values; each PushPath must be paired with a
    /// PopPath.
    /// </summary>
    private void OnSaveTweaks(SaveProfileUtil profile)
    {
        profile.PushPath(this.name);
        profile.SerialiseValue<int>("m_cost", ref this.m_cost);
        profile.SerialiseValue<int>("m_sellingPrice", ref this.m_sellingPrice);
        profile.PopPath();
    }

    private void OnLoadTweaks(LoadProfileUtil profile)
    {
        profile.PushPath(this.name);
        profile.SerialiseValue<int>("m_cost", ref this.m_cost);
        profile.SerialiseValue<int>("m_sellingPrice", ref this.m_sellingPrice);
        profile.PopPath();
    }

    public bool IsResearchable()
    {
        // False when no Researchable has registered; otherwise true only while the researchable is
        // in the RESEARCHABLE state, not while RESEARCHING.
        return m_researchable != null && m_researchable.GetState() == Researchable.eState.RESEARCHABLE;
    }

    public bool IsUnlocked()
    {
        // Equipment with no registered Researchable counts as unlocked, which includes the time
        // before the Researchable's Start has run.
        return m_researchable == null || m_researchable.GetState() == Researchable.eState.UNLOCKED;
    }

    public Researchable GetResearchable()
    {
        return m_researchable;
    }

    public int GetLevel()
    {
        return m_level;
    }

    public int GetSellingPrice()
    {
        return m_sellingPrice;
    }

    /// <summary>
    /// Called by EquipmentStat after one of its stats finishes research, so the level is the number
    /// of stat upgrades finished since the last reset.
    /// </summary>
    public void OnStatUpgraded()
    {
        m_level++;
        SigslotController.SendSignal("OnEquipmentUpgraded", new object[] { this });
    }

    /// <summary>
    /// Reached by SendMessage from Researchable.InstantFinish or from a ShareResearch forwarder.
    /// Ownership is recorded before the signal goes out, so listeners already see the item as
    /// owned.
    /// </summary>
    private void OnResearchFinished()
    {
        EquipmentDatabase.Instance().MakeOwned(this);
        SigslotController.SendSignal("OnEquipmentResearched", new object[] { this });
        
        // Track analytics
        Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
        analyticsParams.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
        analyticsParams.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
        analyticsParams.Add("StageTimeInHours", "" + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
        analyticsParams.Add("Equipment", this.name);
        analyticsParams.Add("Level", m_level.ToString());
        AnalyticsTracker.Instance().LogEvent("EquipmentUnlocked", analyticsParams);
        
    }

    /// <summary>
    /// Sent by the Researchable in its Start through SendMessage; a later registration replaces an
    /// earlier one.
    /// </summary>
    private void OnRegisterResearchable(Researchable researchable)
    {
        m_researchable = researchable;
    }

    public void SetExpiration(float daysToLive)
    {
        Debug.LogError("Expiring equipment has been disabled. Fix up the Rapier if enabled again");
        this.m_expiryDate = CurrentTime.GetCurrentTimeInDays() + daysToLive;
    }

    public bool HasExpired()
    {
        return false;
    }

    public int GetMaxAllowedInstances()
    {
        // Example: -1 gives int.MaxValue, 0 gives 0, and 3 gives 3.
        return this.m_maxInstances >= 0 ? this.m_maxInstances : int.MaxValue;
    }

    public string GetNiceName()
    {
        // The localised text is used only when the build enables localised strings and a text ID
        // is set; otherwise the inspector name is returned.
        if (BuildSettings.UseLocalisedStrings() && !string.IsNullOrEmpty(m_niceNameTextID))
        {
            return Localization.instance.Get(m_niceNameTextID);
        }
        else
        {
            return m_niceName;
        }
    }
}
