/*
 * Shows a side mission's location, rewards, briefing and countdown. It either lets the player
 * accept or decline, or only view it. A callback passed to Init selects the accept mode; a null
 * callback selects view-only. Update switches to view-only once the mission has expired, provided
 * no helicopter is assigned to the location. Accept and Cancel hide the dialog and then report the
 * choice through the callback.
 */
using System;
using UnityEngine;

internal class SideMissionDetailsDialog : MonoBehaviour
{
	public delegate void AcceptMissionCallback(bool accepted);

	private SideMissionDetailsDialog.AcceptMissionCallback m_callback;

	private GameObject m_acceptState;

	private GameObject m_viewOnlyState;

	private UILabel m_remainingTimeLabel;

	private GlobeSideMissionData m_mission;

	private GlobeLocationData m_location;

	private void Awake()
	{
		m_acceptState = GameObjectUtils.FindChildTransform(base.transform, "CanAcceptState").gameObject;
		m_viewOnlyState = GameObjectUtils.FindChildTransform(base.transform, "ViewOnlyState").gameObject;
		m_remainingTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "TimeLabel");
	}

	public void Init(GlobeLocationData missionLocation, SideMissionDetailsDialog.AcceptMissionCallback callback)
	{
		m_callback = callback;
		m_location = missionLocation;
		UILabel locationLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "LocationLabel");
		locationLabel.text = missionLocation.GetLocationName().ToUpper();
		m_acceptState.SetActiveRecursively(m_callback != null);
		m_viewOnlyState.SetActiveRecursively(m_callback == null);
		m_mission = GlobeSideMissionDataController.Instance().GetMissionSpec(missionLocation.GetSideMissionID());
		MissionRewardsDetailsWidget missionRewardsDetailsWidget = base.gameObject.GetComponentInChildren<MissionRewardsDetailsWidget>();
		missionRewardsDetailsWidget.Init(m_mission.m_rewards);
		UILabel briefingLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "BriefingLabel");
		briefingLabel.text = m_mission.GetDescription();
	}

	private void Update()
	{
		m_remainingTimeLabel.text = NGUIUtils.GetNiceTime(m_mission.GetRemainingTime(), "00:00:00");
		// Expiry hides the accept buttons only while no helicopter is assigned, which
		// GetHelicopterID signals with -1.
		if (m_callback != null && m_mission.GetRemainingTime() < 0f && m_location.GetHelicopterID() == -1)
		{
			m_acceptState.SetActiveRecursively(false);
			m_viewOnlyState.SetActiveRecursively(true);
		}
	}

	private void OnAcceptClicked()
	{
		// The dialog is hidden before the callback runs.
		base.gameObject.SetActiveRecursively(false);
		m_callback(true);
	}

	private void OnCancelClicked()
	{
		base.gameObject.SetActiveRecursively(false);
		m_callback(false);
	}

	private void OnContinueClicked()
	{
		base.gameObject.SetActiveRecursively(false);
	}
}
