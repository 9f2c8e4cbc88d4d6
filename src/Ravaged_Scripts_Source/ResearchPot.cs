/*
 * Tracks a pool of research points that grows with elapsed time and is paid out to pickups, side
 * missions and protection missions. OnApplyTimeLapse counts down to the next sample. Each sample
 * adds the growth of a cumulative reward curve to the pot, then re-splits the whole pot into three
 * budgets. The Get methods draw from those budgets, while OnResearchPointsRewarded, registered as
 * a slot in Start, takes awarded points out of the pot itself. Progress state goes to the player
 * profile under Research, and tuning values go to the tweaks profile.
 */
using System;
using UnityEngine;

public class ResearchPot : MonoBehaviour
{
	private const int MINUTES_BETWEEN_SAMPLES = 5;

	private const float TIME_BETWEEN_SAMPLES = 300f;

	public NormalisedAnimationCurve m_researchReward = new NormalisedAnimationCurve();

	/// <summary>
	/// Points earned but not yet rewarded. The pot grows in OnApplyTimeLapse and shrinks in
	/// OnResearchPointsRewarded, not in the Get methods.
	/// </summary>
	private float m_researchPot;

	private float m_nextSampleTime;

	private float m_sampleTime;

	/// <summary>
	/// Curve value at the last sample, so that the next sample adds only the growth since then.
	/// </summary>
	private float m_previouslySampled;

	public float m_minIncrease = 1f;

	private int m_numForSideMissions;

	private int m_numForProtectionMissions;

	private int m_numForPickups;

	public float m_maxPickupPotSize = 20f;

	public int m_maxNumOfPickupsPerMission = 4;

	public int m_researchPointsPerPickup = 1;

	private int m_totalResearchPointsRewarded;

	private static ResearchPot g_instance = null;

	public static ResearchPot Instance()
	{
		return ResearchPot.g_instance;
	}

	private void Awake()
	{
		ResearchPot.g_instance = this;
	}

	private void Start()
	{
		SigslotController.RegisterSlot(this, "OnResearchPointsRewarded");
	}

	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("ResearchPot");
		profile.SerialiseValue<float>("m_minIncrease", ref this.m_minIncrease);
		profile.SerialiseValue<float>("m_maxPickupPotSize", ref this.m_maxPickupPotSize);
		profile.SerialiseValue<int>("m_maxNumOfPickupsPerMission", ref this.m_maxNumOfPickupsPerMission);
		profile.SerialiseValue<int>("m_researchPointsPerPickup", ref this.m_researchPointsPerPickup);
		this.m_researchReward.SaveToProfile("m_researchReward", profile);
		profile.PopPath();
	}

	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("ResearchPot");
		profile.SerialiseValue<float>("m_minIncrease", ref this.m_minIncrease);
		profile.SerialiseValue<float>("m_maxPickupPotSize", ref this.m_maxPickupPotSize);
		profile.SerialiseValue<int>("m_maxNumOfPickupsPerMission", ref this.m_maxNumOfPickupsPerMission);
		profile.SerialiseValue<int>("m_researchPointsPerPickup", ref this.m_researchPointsPerPickup);
		this.m_researchReward.LoadFromProfile("m_researchReward", profile);
		profile.PopPath();
	}

	private void OnResetProfile()
	{
		this.m_researchPot = 0f;
		this.m_previouslySampled = 0f;
		// After a reset, the first sample comes after 10 seconds of lapsed time instead of the
		// usual 300.
		this.m_nextSampleTime = 10f;
		this.m_sampleTime = 0f;
		this.m_numForSideMissions = 0;
		this.m_numForPickups = 0;
		this.m_totalResearchPointsRewarded = 0;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.PushPath("Research");
		profile.SerialiseValue<float>("m_researchPot", ref this.m_researchPot);
		profile.SerialiseValue<float>("m_nextSampleTime", ref this.m_nextSampleTime);
		profile.SerialiseValue<float>("m_sampleTime", ref this.m_sampleTime);
		profile.SerialiseValue<float>("m_previouslySampled", ref this.m_previouslySampled);
		profile.SerialiseValue<int>("m_numForSideMissions", ref this.m_numForSideMissions);
		profile.SerialiseValue<int>("m_numForPickups", ref this.m_numForPickups);
		profile.SerialiseValue<int>("m_totalResearchPointsRewarded", ref this.m_totalResearchPointsRewarded);
		profile.PopPath();
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.PushPath("Research");
		profile.SerialiseValue<float>("m_researchPot", ref this.m_researchPot);
		profile.SerialiseValue<float>("m_nextSampleTime", ref this.m_nextSampleTime);
		profile.SerialiseValue<float>("m_sampleTime", ref this.m_sampleTime);
		profile.SerialiseValue<float>("m_previouslySampled", ref this.m_previouslySampled);
		profile.SerialiseValue<int>("m_numForSideMissions", ref this.m_numForSideMissions);
		profile.SerialiseValue<int>("m_numForPickups", ref this.m_numForPickups);
		profile.SerialiseValue<int>("m_totalResearchPointsRewarded", ref this.m_totalResearchPointsRewarded);
		profile.PopPath();
	}

	private void OnApplyTimeLapse(float dt)
	{
		// No research accrues during the tutorial, and the countdown does not advance either.
		if (GameStateDataController.Instance().IsTutorial())
		{
			return;
		}
		this.m_nextSampleTime -= dt;
		// Only one sample is taken per call, whatever the size of dt. SampleCurve resets the
		// countdown to 300, so any time past zero is not carried over.
		if (this.m_nextSampleTime < 0f)
		{
			this.m_researchPot += this.SampleCurve();
			float num = Mathf.Max(this.m_researchPot, 0f);
			// The budgets are rebuilt from the whole pot, not added to. With a pot of 50, pickups
			// get min(10, 20) = 10, side missions get (int)(40 * 0.9) = 36, and protection
			// missions get the remaining 4. A negative pot is treated as 0.
			this.m_numForPickups = (int)Mathf.Min(num * 0.2f, this.m_maxPickupPotSize);
			num -= (float)this.m_numForPickups;
			this.m_numForSideMissions = (int)(num * 0.9f);
			num -= (float)this.m_numForSideMissions;
			this.m_numForProtectionMissions = (int)num;
		}
	}

	private float SampleCurve()
	{
		// The curve is read at the hours reached before this sample and gives a running total. The
		// reward is its rise since the previous sample, but never below m_minIncrease: 10 then
		// 12.5 gives 2.5, while 10 then 10.4 gives 1 with the default.
		float num = this.m_researchReward.Evaluate(MathUtils.SecondsToHours(this.m_sampleTime));
		float result = Mathf.Max(num - this.m_previouslySampled, this.m_minIncrease);
		this.m_previouslySampled = num;
		this.m_sampleTime += 300f;
		this.m_nextSampleTime = 300f;
		return result;
	}

	private void OnResearchPointsRewarded(int num)
	{
		this.m_researchPot -= (float)num;
		this.m_totalResearchPointsRewarded += num;
		// A negative pot means more points were rewarded than accrued. This is only reported as an
		// analytics event, and the pot is left negative.
		if (this.m_researchPot < 0f)
		{
			FlurryBinding.logEvent("FOUL PLAY RP POT", false);
		}
	}

	/// <summary>
	/// Pays out according to how much remains. With desired 10, a budget above 20 pays 15, a budget
	/// of 11 to 20 pays 10, and anything lower pays the larger of the budget and 5. So a budget of
	/// 3 pays 5, and the budget may end below zero.
	/// </summary>
	public int GetSideMissionReward(int desired)
	{
		if (this.m_numForSideMissions > desired * 2)
		{
			desired = (int)((float)desired * 1.5f);
			this.m_numForSideMissions -= desired;
			return desired;
		}
		if (this.m_numForSideMissions > desired)
		{
			this.m_numForSideMissions -= desired;
			return desired;
		}
		int num = Mathf.Max(this.m_numForSideMissions, (int)((float)desired * 0.5f));
		this.m_numForSideMissions -= num;
		return num;
	}

	public int GetMaxNumPickups()
	{
		// A budget at or below one pickup's worth gives no pickups.
		if (this.m_numForPickups <= this.m_researchPointsPerPickup)
		{
			return 0;
		}
		int val = Mathf.Max(this.m_numForPickups / this.m_researchPointsPerPickup, 0);
		// The int overload of Random.Range excludes its upper bound. With 10 points at 1 per
		// pickup, the roll is 1 to 9, and the result is then capped at
		// m_maxNumOfPickupsPerMission, which defaults to 4.
		int num = UnityEngine.Random.Range(1, val);
		num = Mathf.Min(num, this.m_maxNumOfPickupsPerMission);
		this.m_numForPickups -= num * this.m_researchPointsPerPickup;
		return num;
	}

	public int GetProtectionMissionReward()
	{
		// Gives half the protection budget, rounded down, and keeps the rest for later calls: 7
		// pays 3 and leaves 4. A negative budget pays 0.
		int num = Mathf.Max(0, this.m_numForProtectionMissions / 2);
		this.m_numForProtectionMissions -= num;
		return num;
	}

	public float GetPotSize()
	{
		return this.m_researchPot;
	}

	public float GetLastSampleSize()
	{
		return this.m_previouslySampled;
	}

	public void WriteValues(CSVLogger logger)
	{
		this.m_researchReward.WriteValues(logger, "Research Points Rewarded", "Hour", "Total Rewarded", 1f);
	}

	/// <summary>
	/// Jumps the sample clock to the given hour and marks the curve value there as already sampled,
	/// so the next sample adds only the growth after that hour.
	/// </summary>
	public void DebugSetSampleTime(float hours)
	{
		this.m_sampleTime = MathUtils.HoursToSeconds(hours);
		this.m_previouslySampled = this.m_researchReward.Evaluate(MathUtils.SecondsToHours(this.m_sampleTime));
	}
}
