/*
 * Shows one Researchable as a widget that switches between two child panels: one shows the
 * research-point cost, the other shows a progress slider, the remaining time and a zomberries
 * finish button. Awake caches those children, and Init must run before Update because Update reads
 * the researchable every frame and swaps panels when its state changes. A research click either
 * spends points and starts research or opens a point-purchase prompt. Paying zomberries logs an
 * analytics event and then finishes the research at once.
 */
using System.Collections.Generic;
using UnityEngine;

internal class ResearchableWidget : MonoBehaviour
{
	private Researchable m_reserachable;

	private GameObject m_researchableState;

	private GameObject m_researchingState;

	private UILabel m_pointsLabel;

	private UILabel m_levelETALabel;

	private UISlider m_levelSlider;

	private ZomberriesButton m_zomberriesButton;

	private Researchable.eState m_state;

	private void Awake()
	{
		this.m_researchableState = GameObjectUtils.FindChildGameObject(base.transform, "ResearchableState");
		this.m_researchingState = GameObjectUtils.FindChildGameObject(base.transform, "ResearchingState");
		// The slider and the finish button are looked up only under the researching panel, so that
		// panel must contain them.
		this.m_levelSlider = this.m_researchingState.GetComponentInChildren<UISlider>();
		this.m_levelETALabel = GameObjectUtils.GetChildComponent<UILabel>(this.m_researchingState.transform, "LevelETALabel");
		this.m_zomberriesButton = this.m_researchingState.GetComponentInChildren<ZomberriesButton>();
		this.m_pointsLabel = GameObjectUtils.GetChildComponent<UILabel>(this.m_researchableState.transform, "RPLabel");
	}

	public void Init(Researchable researchable)
	{
		this.m_reserachable = researchable;
		this.m_pointsLabel.text = string.Empty + this.m_reserachable.m_researchPoints;
		this.SetState(this.m_reserachable.GetState());
		// Update is called directly so the slider, button and ETA label are filled before the
		// first frame.
		this.Update();
	}

	private void Update()
	{
		Researchable.eState state = this.m_reserachable.GetState();
		// SetState runs only when the state changes, so the panels are not toggled every frame.
		if (state != this.m_state)
		{
			this.SetState(state);
		}
		if (this.m_state == Researchable.eState.RESEARCHING)
		{
			this.m_levelSlider.sliderValue = this.m_reserachable.GetUpgradeTimePercentage();
			this.m_zomberriesButton.SetNumZomberriesNeeded(this.m_reserachable.GetNumZomberriesToFinish(), "Finish Research");
			this.m_levelETALabel.text = NGUIUtils.GetNiceTime(this.m_reserachable.GetRemainingTime(), string.Empty);
		}
	}

	private void OnZomberriesPaidForUpgrade()
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("CurrentStage", GameStateDataController.Instance().GetCurrentStageIndex().ToString());
		paramsDictionary.Add("TimeInMinutes", TimeData.Instance().GetTotalMinutesPlayed().ToString());
		paramsDictionary.Add("StageTimeInHours", MathUtils.SecondsToHours(TimeData.Instance().GetTotalStageTimePlayed()).ToString());
		paramsDictionary.Add("Item", this.m_reserachable.GetItemName());
		paramsDictionary.Add("UnlockNumber", this.m_reserachable.GetResearchableNumber().ToString());
		AnalyticsTracker.Instance().LogEvent("GoldPaidForResearch", paramsDictionary);
		// The event is logged before InstantFinish, so its values describe the research still in
		// progress.
		this.m_reserachable.InstantFinish();
	}

	private void OnResearchClicked()
	{
		// Equal points are enough: a cost of 50 with 50 points held starts research.
		if (this.m_reserachable.m_researchPoints <= PlayerData15.Instance().GetNumResearchPoints())
		{
			PlayerData15.Instance().SpendResearchPoints(this.m_reserachable);
			this.m_reserachable.StartResearch();
		}
		else
		{
			GameCurrencyController.Instance().ShowConfirmResearchPointPurchase();
		}
	}

	private void SetState(Researchable.eState state)
	{
		this.m_state = state;
		// A state other than RESEARCHABLE or RESEARCHING hides both panels.
		this.m_researchableState.SetActiveRecursively(this.m_state == Researchable.eState.RESEARCHABLE);
		this.m_researchingState.SetActiveRecursively(this.m_state == Researchable.eState.RESEARCHING);
	}
}
