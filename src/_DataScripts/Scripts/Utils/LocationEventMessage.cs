/*
 * Turns a pending notice about a globe location into a message in the battle log. The notice holds
 * only an event type and a location ID. Show picks a handler by type. Each handler reads the
 * location's data again at display time and returns without posting anything if the location no
 * longer fits the event. Otherwise it posts a message with a goto button that calls GotoLocation.
 * Each text comes either from the localisation table or from built-in English, depending on
 * BuildSettings.UseLocalisedStrings.
 */
using UnityEngine;

[System.Serializable]
public class LocationEventMessage
{
    public enum eEventType
    {
        OUTBREAK_WARNING,
        SIDE_MISSION,
        PROTECTION_MISSION,
        HELICOPTER_ARRIVED,
        INVALID
    }

    /// <summary>
    /// These defaults mean a message made with the parameterless constructor has type INVALID,
    /// which matches no branch in Show, so it displays nothing.
    /// </summary>
    eEventType m_type = eEventType.INVALID;
    int m_locationID = -1;

    public LocationEventMessage( eEventType type, GlobeLocationData location )
    {
        m_type = type;
        // Only the ID is kept, not the data object, so every later lookup goes through
        // GlobeDataController and sees the location's current state.
        m_locationID = location.GetID();
    }

    public LocationEventMessage()
    {

    }

    /// <summary>
    /// An INVALID type falls through every branch, so Show does nothing for it.
    /// </summary>
    public void Show()
    {
        if( m_type == eEventType.OUTBREAK_WARNING )
        {
            ShowOutbreakWarning();
        }
        else if( m_type == eEventType.SIDE_MISSION )
        {
            ShowSideMission();
        }
        else if (m_type == eEventType.PROTECTION_MISSION)
        {
            ShowProtectionMission();
        }
		else if (m_type == eEventType.HELICOPTER_ARRIVED)
		{
			ShowHelicopterArrived();
		}
    }

    void ShowOutbreakWarning()
    {
        GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData( m_locationID );
        // This check runs when the message is shown rather than when it was created, so a warning
        // is dropped if the outbreak is no longer waiting.
        if (!locationData.IsOutbreakWaiting())
        {
            return;
        }

        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.instance.Get("TEXT_Potential_Outbreak"), locationData.GetLocationName()), Localization.instance.Get("TEXT_Action_View"), new ContinueCallback(GotoLocation), true, 20.0f);
        }
        else
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto("Sir, our sources have alerted us to a potential Outbreak in " + locationData.GetLocationName() + ".", "View", new ContinueCallback(GotoLocation), true, 20.0f);
        }
    }

    /// <summary>
    /// Rounds the time up to the next whole multiple of five minutes before formatting it. For
    /// example, 12.2 minutes becomes 12.2/5 = 2.44, ceiled to 3, times 5 gives 15 minutes. An exact
    /// 10 minutes stays 10.
    /// </summary>
    string GetMissionTimeString( float seconds )
    {
        float minutes = Mathf.Ceil(MathUtils.SecondsToMinutes(seconds) / 5) * 5;
        seconds = MathUtils.MinutesToSeconds( minutes );
        return NGUIUtils.GetNiceTimeHoursMinutes(seconds);
    }

    void ShowSideMission()
    {
        GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData( m_locationID );
        // This skips the message if the location has stopped being a side-mission location since
        // the notice was queued.
        if( !locationData.IsSideMissionLocation() )
        {
            return;
        }

        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.instance.Get("TEXT_Contract_In_Location"), locationData.GetLocationName()), Localization.instance.Get("TEXT_Action_View_Brief"), new ContinueCallback(GotoLocation), true, 20.0f);
        }
        else
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto("There's a contract available in " + locationData.GetLocationName() + ".", "View Brief", new ContinueCallback(GotoLocation), true, 20.0f);
        }
    }

    void ShowProtectionMission()
    {
        GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData( m_locationID );
        if( !locationData.IsProtectionMission() )
        {
            return;
        }

        // The brief has two variants. Which one is used depends on whether the location is already
        // infected. In the localised keys, the location name is argument {0} and the rounded
        // mission time is argument {1}.
        string briefMessage;
        if (locationData.IsInfected())
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                briefMessage = string.Format(Localization.instance.Get("TEXT_Designated_Strategy_Infected"), locationData.GetLocationName(), GetMissionTimeString(locationData.GetProtectionMissionTime()));
            }
            else
            {
                briefMessage = locationData.GetLocationName() + " has been designated as a strategic location.\nWe need to exterminate the infection and then keep it clean for " + GetMissionTimeString(locationData.GetProtectionMissionTime()) + " hours to receive the rewards.";
            }
        }
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                briefMessage = string.Format(Localization.instance.Get("TEXT_Designated_Strategy_Uninfected"), locationData.GetLocationName(), GetMissionTimeString(locationData.GetProtectionMissionTime()));
            }
            else
            {
                briefMessage = locationData.GetLocationName() + " has been designated as a strategic location.\nWe need to stop the infection from reaching the city for " + GetMissionTimeString(locationData.GetProtectionMissionTime()) + " hours.";
            }
        }

        // The button label is chosen separately from the brief text, under the same localisation
        // setting.
        if (BuildSettings.UseLocalisedStrings())
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto(briefMessage, Localization.instance.Get("TEXT_Action_View_Details"), new ContinueCallback(GotoLocation), true, 20.0f);
        }
        else
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto(briefMessage, "View Details", new ContinueCallback(GotoLocation), true, 20.0f);
        }
    }

	void ShowHelicopterArrived()
	{
		GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData( m_locationID );
		// A helicopter ID of -1 means no helicopter is recorded at the location, so nothing is
		// shown.
		if( locationData.GetHelicopterID() == -1  )
		{
			return;
		}
		HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter( locationData.GetHelicopterID() );

        if (BuildSettings.UseLocalisedStrings())
        {
            // This message passes 10.0f as the last argument where the other event types pass
            // 20.0f.
            BattleLogWidget.Instance().ShowSmallCharacterGoto(string.Format(Localization.instance.Get("TEXT_Squad_Arrived_At_Location"), helicopter.GetSquadName(), locationData.GetLocationName()), Localization.instance.Get("TEXT_Action_View"), new ContinueCallback(GotoLocation), true, 10.0f);
        }
        else
        {
            BattleLogWidget.Instance().ShowSmallCharacterGoto(helicopter.GetSquadName() + " have arrived at " + locationData.GetLocationName() + ".", "View", new ContinueCallback(GotoLocation), true, 10.0f);
        }
	}

    /// <summary>
    /// This is the callback for the message's button. It looks up the location again and moves the
    /// globe camera target to its coordinates.
    /// </summary>
    void GotoLocation()
    {
        GlobeLocationData locationData = GlobeDataController.Instance().GetLocationData(m_locationID);
        GlobeController.Instance().SetTarget(locationData.GetCoords(), 0.8f, 0.1f);

        // Only side and protection missions open the mission brief. Outbreak warnings and
        // helicopter arrivals only move the camera.
        if (m_type == eEventType.SIDE_MISSION || m_type == eEventType.PROTECTION_MISSION)
        {
            FENarrativeDirector.Instance().ShowMissionBreif(locationData);
        }
    }
}
