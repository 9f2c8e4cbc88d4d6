/*
 * Schedules local Android notifications for time-bar refills, XP boost expiry and research
 * unlocks. The setters store absolute due times. When the app pauses or quits,
 * RefreshNotifications cancels the previous set and schedules one notification per pending event,
 * with delays measured from the current time. Resuming cancels them again. IDs restart after each
 * reset, so ResetNotifications can cancel everything by looping over a fixed range.
 */
using System.Collections.Generic;

using UnityEngine;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Size of the ID range that ResetNotifications cancels.
    /// </summary>
    private const int MAX_NOTIFICATIONS = 20;

    #region Member Data

    private static NotificationManager  g_instance = null; //singleton
	
    private List<BoostNotification> m_boostNotifications = new List<BoostNotification>();
    
	/// <summary>
	/// Absolute times in seconds from CurrentTime. A time that is not in the future at refresh
	/// schedules nothing.
	/// </summary>
	private double      m_barCompletelyFullTime = 0.0;
	private double      m_barSegmentRefilled    = 0.0;

	private int         m_nextNotificationID    = 0;
	
    #endregion

    #region Class BoostNotification

    private class BoostNotification
    {
        public PlayerData15.eBoostType boostType;
        /// <summary>
        /// Absolute time one hour before the boost ends.
        /// </summary>
        public double expiryWarningTime;
    };

    #endregion

    void Awake()
    {
        g_instance = this;
        ResetNotifications();
    }

    void OnApplicationQuit()
    {
        RefreshNotifications();
    }

    void OnApplicationPause( bool pause )
    {
        if( pause )
        {
            RefreshNotifications();
        }
        else
        {
            // Coming back to the foreground cancels everything that was scheduled at pause.
            ResetNotifications();
        }
    }
    //////////////////////////////////////////////////////////////////////////////////////////////////////
    // Public Interface
    //////////////////////////////////////////////////////////////////////////////////////////////////////
    public void SetBarCompletelyFullTime( double delayInSeconds )
    {
        m_barCompletelyFullTime = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;
    }
    public void SetBarSegmentRefillTime( double delayInSeconds )
    {
        m_barSegmentRefilled = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;
    }
    public void SetBoostExpireTime( PlayerData15.eBoostType type, double delayInSeconds )
    {
        double m_boostExpiryWarningDelay = MathUtils.HoursToSeconds( 1.0f );

        BoostNotification boost = new BoostNotification();
        boost.boostType = type;
        // Example: a boost ending in 3 hours, set at time 1000, warns at 1000 + 10800 - 3600 =
        // 8200. Each call adds an entry, and this class never removes one.
        boost.expiryWarningTime = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds - m_boostExpiryWarningDelay;
        m_boostNotifications.Add( boost );
    }

	private void RefreshNotifications()
	{
		// Returns before the reset, so with notifications off nothing is cancelled or scheduled.
		if( ProfileManager.Instance().GetNotificationsEnabled() == false )
		{
			return;
		}

        if( TimeData.Instance() != null )
        {
            TimeData.Instance().SetupNotifications();
        }
		
		double current_time = CurrentTime.GetCurrentTimeInSeconds();
		
		// Cancels the previous set and restarts IDs before the new notifications are added.
		ResetNotifications();
		
        bool use_localisation = BuildSettings.UseLocalisedStrings();
				
		// The delay is the remaining time truncated to whole seconds: 90.7 seconds ahead becomes
		// 90.
		if( m_barSegmentRefilled > current_time )
		{
			NotificationsAndroid.SetupNotification(
				GetNextID(),
                ( use_localisation ) ? Localization.instance.Get("TEXT_Time_Bar_Refilled") : "Time bar refilled",
				"Global Outbreak",
                ( use_localisation ) ? Localization.instance.Get("TEXT_Segment_Refilled") : "A segment on your time bar has now been refilled",
				(int)( m_barSegmentRefilled - current_time ) );
		}
		
		if( m_barCompletelyFullTime > current_time )
		{
			NotificationsAndroid.SetupNotification(
				GetNextID(),
                ( use_localisation ) ? Localization.instance.Get("TEXT_Time_Bar_Refilled") : "Time bar refilled",
					"Global Outbreak", 
                ( use_localisation ) ? Localization.instance.Get("TEXT_All_Segments_Refilled") : "Your time bar has now been completely refilled",
					(int)( m_barCompletelyFullTime - current_time ) );
		}

        foreach( BoostNotification boost in m_boostNotifications )
        {
            // Only XP boosts get a notification; other boost types are stored but skipped.
            if( boost.boostType == PlayerData15.eBoostType.XP )
            {
			    NotificationsAndroid.SetupNotification(
				    GetNextID(),
                    ( use_localisation ) ? Localization.instance.Get("TEXT_Boost_Expiring") : "Boost addon expiring",
					    "Global Outbreak",
					    ( use_localisation ) ? Localization.instance.Get("TEXT_XP_Boost_Expiring") : "Your XP boost is about to expire",
					    (int)( boost.expiryWarningTime - current_time ) );
            }
        }

	    if( EquipmentDatabase.Instance() != null )
	    {
		    bool researchables = false;
		
	        // notifications for unlocking of researchables
	        int num_researchables = EquipmentDatabase.Instance().GetNumActiveResearchables();
	        // Each equipment researchable gets its own notification at its remaining time. Any
	        // other researchable only sets a flag for one shared notification.
	        for( int i = 0 ; i < num_researchables ; i++ )
	        {
	            Researchable researchable = EquipmentDatabase.Instance().GetResearchable( i );
	            if( researchable != null )
	            {
	                if( researchable.IsItemEquipment() == true )
	                {
	                    NotificationsAndroid.SetupNotification(
	                        GetNextID(),
                            ( use_localisation ) ? Localization.instance.Get("TEXT_New_Weapon_Unlocked") : "New weapon unlocked",
								"Global Outbreak", 
                            ( use_localisation ) ? Localization.instance.Get("TEXT_New_Weapon_Unlocked_Long") : "A new weapon has been unlocked",
								Mathf.FloorToInt( researchable.GetRemainingTime() ) );
	                }
					else
					{
						researchables = true;						
					}
	            }
	        }
		
			if( researchables == true )
			{
                // The shared research notification uses a fixed 24-hour delay, 86400 seconds,
                // rather than any item's remaining time.
                NotificationsAndroid.SetupNotification( GetNextID(),
                                                        ( use_localisation ) ? Localization.instance.Get("TEXT_New_Item_Researched") : "New item researched",
	                "Global Outbreak",
                    ( use_localisation ) ? Localization.instance.Get("TEXT_New_Item_Researched_Long") : "A new item has been researched",
						Mathf.FloorToInt( MathUtils.HoursToSeconds( 24 ) ) );
			}
		}
	}

    /// <summary>
    /// Cancels IDs 0 to 19 and resets the counter, so the next GetNextID call returns 1 again.
    /// </summary>
    void ResetNotifications()
    {
        // only have one set of notifications.
        for( int loop = 0 ; loop < MAX_NOTIFICATIONS ; loop++ )
        {
            NotificationsAndroid.CancelNotification(loop);
        }

		m_nextNotificationID = 0;
    }
	
	private int GetNextID()
	{
		// Increments before returning, so the first ID after a reset is 1.
		m_nextNotificationID++;
		return m_nextNotificationID;
	}

    //singleton
    public static NotificationManager Instance()
    {
        return g_instance;
    }
}
