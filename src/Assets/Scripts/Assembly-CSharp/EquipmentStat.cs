/*
 * Represents one upgradable stat of the Equipment found among its parents, with a display value
 * for each level. Each finished research step on this stat raises its level, tells the parent
 * equipment, and logs an analytics event. Its level is saved to and loaded from the profile.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentStat : MonoBehaviour
{
    public string m_niceName = "MyStat";
    public string m_niceNameTextID = string.Empty;
    public bool m_displayAsBar = true;
    /// <summary>
    /// The entry at index n is shown at level n, so the array length is one more than the maximum
    /// level.
    /// </summary>
    public float[] m_displayStatPerLevel = new float[] { 0.5f, 0.75f };

    private Equipment m_parent;
    private int m_level;


    // Methods
    
    // Use this for initialization
    private void Start()
    {
        // The parent is found in Start, so GetEquipment returns null before Start has run.
        m_parent = GameObjectUtils.FindComponentInParents(transform, typeof(Equipment)) as Equipment;
    }

    public void OnResetProfile()
    {
        m_level = 0;
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.SerialiseValue<int>("m_level", ref m_level);
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue<int>("m_level", ref m_level);
    }

    public Equipment GetEquipment()
    {
        return m_parent;
    }

    public int GetLevel()
    {
        return m_level;
    }
    
    public int GetMaxLevel()
    {
        // With the default two-entry array the maximum level is 1; an empty array gives -1.
        return m_displayStatPerLevel.Length - 1;
    }

    public bool IsMaxedOut()
    {
        // An exact equality, so it is false when the level is above the maximum.
        return GetLevel() == GetMaxLevel();
    }

    public float GetDisplayValue()
    {
        // Levels past the array are clamped: level 3 with two entries logs a warning and returns
        // the last entry.
        if (m_level >= m_displayStatPerLevel.Length)
        {
            Debug.LogWarning( m_parent.name + " doesn't have enough display values for " + this.name );
            return m_displayStatPerLevel[m_displayStatPerLevel.Length - 1];
        }
        return m_displayStatPerLevel[m_level];
    }

    /// <summary>
    /// Receives OnResearchFinished, the message that Researchable.InstantFinish sends to its item.
    /// </summary>
    public void OnResearchFinished()
    {
        m_level++;
        m_parent.OnStatUpgraded();

        // Track analytics
        Dictionary<string, string> analyticsParams = AnalyticsTracker.Instance().GetParamsDictionary();
        analyticsParams.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
        analyticsParams.Add("TimeInMinutes", "" + TimeData.Instance().GetTotalMinutesPlayed());
        analyticsParams.Add("StageTimeInHours", "" + MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()));
        analyticsParams.Add("Equipment", m_parent.m_niceName);
        analyticsParams.Add("Stat", m_niceName);
        // After the increment, m_level - 1 is the level held before this upgrade; going from 0 to
        // 1 with the default array logs 0.5.
        analyticsParams.Add("Level", m_displayStatPerLevel[m_level - 1].ToString());
        AnalyticsTracker.Instance().LogEvent("StatUpgraded", analyticsParams);

    }

    public string GetNiceName()
    {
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
