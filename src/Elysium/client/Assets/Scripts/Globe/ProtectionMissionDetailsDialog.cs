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
		UILabel childComponent = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LocationLabel");
		childComponent.text = missionLocation.GetLocationName().ToUpper();
		GlobeProtectionMissionData missionSpec = GlobeProtectionMissionDataController.Instance().GetMissionSpec(missionLocation.GetProtectionMissionSpecIndex());
		GameObject gameObject = GameObjectUtils.FindChildGameObject(base.transform, "Unlock_Item");
		gameObject.SetActiveRecursively(false);
		UILabel childComponent2 = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "ResearchLabel");
		childComponent2.text = "+" + missionSpec.m_numResearchPoints;
		UILabel childComponent3 = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "PointsLabel");
		childComponent3.text = "+" + NGUIUtils.GetNiceNumber(WarPointParams.Instance().m_warpointsPerProtectionMission);
		UILabel childComponent4 = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CreditsLabel");
		childComponent4.text = "+" + NGUIUtils.GetNiceNumber(missionSpec.m_numCredits * 1000);
		UILabel childComponent5 = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "R2Label");
		childComponent5.text = "+" + missionSpec.m_numZomberries;
		UILabel childComponent6 = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "BriefingLabel");
		if (missionLocation.IsInfected())
		{
			if (missionLocation.IsAttachedToZomPod())
			{
				if (BuildSettings.UseLocalisedStrings())
				{
					childComponent6.text = Localization.instance.Get("TEXT_Protection_Zompod");
				}
				else
				{
					childComponent6.text = "Exterminate the infection and keep it free for the contacted time.";
				}
			}
			else if (BuildSettings.UseLocalisedStrings())
			{
				childComponent6.text = Localization.instance.Get("TEXT_Protection_Infected");
			}
			else
			{
				childComponent6.text = "Clean the city from infection and keep it free for the contacted time.";
			}
		}
		else if (BuildSettings.UseLocalisedStrings())
		{
			childComponent6.text = Localization.instance.Get("TEXT_Protection_Uninfected");
		}
		else
		{
			childComponent6.text = "Keep it free from infection for the contacted time.";
		}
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
