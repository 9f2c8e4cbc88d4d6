/*
 * Fills the protection mission dialog for one location: name, reward values from the mission spec
 * and war point parameters, and a briefing chosen by infection state. The remaining time label is
 * refreshed every frame. Continue simply hides the dialog.
 */
using System;
using UnityEngine;

internal class ProtectionMissionDetailsDialog : MonoBehaviour
{
	private GlobeLocationData m_location;

	private UILabel m_remainingTimeLabel;

	private void Awake()
	{
		m_remainingTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "TimeLabel");
	}

	public void Init(GlobeLocationData missionLocation)
	{
		m_location = missionLocation;
		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LocationLabel");
		locationLabel.text = missionLocation.GetLocationName().ToUpper();
		GlobeProtectionMissionData missionSpec = GlobeProtectionMissionDataController.Instance().GetMissionSpec(missionLocation.GetProtectionMissionSpecIndex());
		GameObject gameObject = GameObjectUtils.FindChildGameObject(base.transform, "Unlock_Item");
		// The unlock item row is always hidden in this dialog.
		gameObject.SetActiveRecursively(false);
		UILabel researchLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "ResearchLabel");
		researchLabel.text = "+" + missionSpec.m_numResearchPoints;
		UILabel pointsLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "PointsLabel");
		pointsLabel.text = "+" + NGUIUtils.GetNiceNumber(WarPointParams.Instance().m_warpointsPerProtectionMission);
		UILabel creditsLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CreditsLabel");
		// Credits are shown scaled by 1000: a spec value of 3 displays as the nice-number form of
		// 3000.
		creditsLabel.text = "+" + NGUIUtils.GetNiceNumber(missionSpec.m_numCredits * 1000);
		UILabel zomberriesLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "R2Label");
		zomberriesLabel.text = "+" + missionSpec.m_numZomberries;
		UILabel briefingLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "BriefingLabel");
		// Briefing choice: an infected city attached to a zom pod, an infected city, or an
		// uninfected city. Each has a localisation key and a built-in English fallback.
		if (missionLocation.IsInfected())
		{
			if (missionLocation.IsAttachedToZomPod())
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					briefingLabel.text = Localization.instance.Get("TEXT_Protection_Zompod");
				}
				else
				{
					briefingLabel.text = "Exterminate the infection and keep it free for the contacted time.";
				}
			}
			else if (BuildSettings.UseLocalisedStrings())
			{
				briefingLabel.text = Localization.instance.Get("TEXT_Protection_Infected");
			}
			else
			{
				briefingLabel.text = "Clean the city from infection and keep it free for the contacted time.";
			}
		}
		else if (BuildSettings.UseLocalisedStrings())
		{
			briefingLabel.text = Localization.instance.Get("TEXT_Protection_Uninfected");
		}
		else
		{
			briefingLabel.text = "Keep it free from infection for the contacted time.";
		}
		// Fills the time label immediately rather than waiting for the next frame.
		Update();
	}

	private void Update()
	{
		m_remainingTimeLabel.text = NGUIUtils.GetNiceTime(m_location.GetProtectionMissionTime(), "00:00:00");
	}

	private void OnContinueClicked()
	{
		base.gameObject.SetActiveRecursively(false);
	}
}
