/*
 * Keeps a pot of reward that grows over simulated time by sampling a tweakable cumulative curve,
 * then shares it out to pickup, random and mission rewards. OnApplyTimeLapse counts down to each
 * sample; SampleCurve adds the curve's growth since the last sample to the pot. The pot is then
 * split into the random-reward and pickup counts, which the getters draw from.
 * OnZomberriesRewarded, registered in Start, subtracts rewards already paid. With
 * m_useConstantValues the curve is bypassed and the getters follow fixed schedules instead.
 */
using UnityEngine;
using System;

public class CalbemexPot : MonoBehaviour {

	private const int MINUTES_BETWEEN_SAMPLES = 5; //sample the anim graph for absolute calbemex values
	/// <summary>
	/// 300 seconds. It is both the countdown reset and the step m_sampleTime takes, so curve time
	/// advances five minutes per sample however much real time passed.
	/// </summary>
	private const float TIME_BETWEEN_SAMPLES = 5.0f * 60.0f;
	private static CalbemexPot g_instance = null;

	/// <summary>
	/// Grows from curve samples and shrinks only in OnZomberriesRewarded; the reward getters draw
	/// from the derived counts, not from this value.
	/// </summary>
	private float m_calbemexPot;
	private float m_nextSampleTime;
	private float m_sampleTime;
	/// <summary>
	/// Curve value at the last sample, used as the baseline for the next difference.
	/// </summary>
	private float m_previouslySampled;
	private int m_numForSideMissions;
	private int m_numForProtectionMissions;
	private int m_numForPickups;
	/// <summary>
	/// A float so the 20% share keeps its fraction between samples. It can go negative, because
	/// GetNumForRandomReward decrements it even when it returns 0.
	/// </summary>
	private float m_numForRandomRewards;

	public bool m_useConstantValues;
	public int m_numMissionsPerPickup = 1;//how many missions were played before trying to give a gold mine reward
	public int[] m_numUgradesPerRandomReward = new int[] {3,10,15,20};
	private SecureInt m_randomRewardIndex = 0;
	private SecureInt m_numUpgradesToRandomReward = 0;

	public NormalisedAnimationCurve m_calbemexReward = new NormalisedAnimationCurve();
	public float m_minIncrease = 1.0f;
	public int m_minRewardForSideMission = 5;
	public int m_maxRewardForSideMission = 10;
	public int m_minRewardForProtectionMission = 5;
	public int m_maxRewardForProtectionMission = 10;
	public int m_maxNumForRandomReward = 2;
	public int m_maxNumForPickups = 3;

	//exposed funtions
	public static CalbemexPot Instance() {
		return g_instance;
	}

	void Awake() {
		g_instance = this;
	}

	// Use this for initialization
	void Start () {
		// The string must stay in step with the private OnZomberriesRewarded method name below.
		SigslotController.RegisterSlot (this, "OnZomberriesRewarded");
	}

	void OnSaveTweaks(SaveProfileUtil profile) {
		profile.PushPath ("CalbemexPot");
		profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
		profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
		profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
		profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
		profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
		profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
		profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
		m_calbemexReward.SaveToProfile ("m_calbemexReward", profile);
		profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
		profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);
		profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);
		profile.PopPath ();
	}

	void OnLoadTweaks(LoadProfileUtil profile) {
		profile.PushPath ("CalbemexPot");
		profile.SerialiseValue("m_minIncrease", ref m_minIncrease);
		profile.SerialiseValue("m_minRewardForSideMission", ref m_minRewardForSideMission);
		profile.SerialiseValue("m_maxRewardForSideMission", ref m_maxRewardForSideMission);
		profile.SerialiseValue("m_minRewardForProtectionMission", ref m_minRewardForProtectionMission);
		profile.SerialiseValue("m_maxRewardForProtectionMission", ref m_maxRewardForProtectionMission);
		profile.SerialiseValue("m_maxNumForRandomReward", ref m_maxNumForRandomReward);
		profile.SerialiseValue("m_maxNumForPickups", ref m_maxNumForPickups);
		m_calbemexReward.LoadFromProfile ("m_calbemexReward", profile);
		profile.SerialiseValue("m_useConstantValues", ref m_useConstantValues);
		profile.SerialiseValue("m_numMissionsPerPickup", ref m_numMissionsPerPickup);	
		profile.SerialiseValue("m_numUgradesPerRandomReward", ref m_numUgradesPerRandomReward);
		profile.PopPath ();
	}
	
	void OnResetProfile() {
		m_calbemexPot = 0.0f;
		m_sampleTime = 0.0f;
		m_nextSampleTime = 0.0f;
		m_previouslySampled = 0f;
		m_numForSideMissions = 0;
		m_numForProtectionMissions = 0;
		m_numForPickups = 0;
		m_numForRandomRewards = 0;
		m_randomRewardIndex = 0;
		// Starts the constant-mode countdown from the first array entry, so the array must not be
		// empty.
		m_numUpgradesToRandomReward = m_numUgradesPerRandomReward[0];
	}
	
	void OnSaveProfile(SaveProfileUtil profile) {
		profile.SerialiseValue("m_calbemexPot", ref m_calbemexPot);
		profile.SerialiseValue("m_sampleTime", ref m_sampleTime);
		profile.SerialiseValue("m_nextSampleTime", ref m_nextSampleTime);
		profile.SerialiseValue("m_previouslySampled", ref m_previouslySampled);
		profile.SerialiseValue("m_numForSideMissions", ref m_numForSideMissions);
		profile.SerialiseValue("m_numForProtectionMissions", ref m_numForProtectionMissions);
		profile.SerialiseValue("m_numForPickups", ref m_numForPickups);
		profile.SerialiseValue ("m_numForRandomRewardsF", ref m_numForRandomRewards);
		profile.SerialiseValue ("m_randomRewardIndex", ref m_randomRewardIndex);
		profile.SerialiseValue ("m_numUpgradesToRandomReward", ref m_numUpgradesToRandomReward);
	}
	
	void OnLoadProfile(LoadProfileUtil profile) {
		profile.SerialiseValue("m_calbemexPot", ref m_calbemexPot);
		profile.SerialiseValue("m_sampleTime", ref m_sampleTime);
		profile.SerialiseValue("m_nextSampleTime", ref m_nextSampleTime);
		profile.SerialiseValue("m_previouslySampled", ref m_previouslySampled);
		profile.SerialiseValue("m_numForSideMissions", ref m_numForSideMissions);
		profile.SerialiseValue("m_numForProtectionMissions", ref m_numForProtectionMissions);
		profile.SerialiseValue("m_numForPickups", ref m_numForPickups);
		profile.SerialiseValue ("m_numForRandomRewardsF", ref m_numForRandomRewards);
		profile.SerialiseValue ("m_randomRewardIndex", ref m_randomRewardIndex);
		profile.SerialiseValue ("m_numUpgradesToRandomReward", ref m_numUpgradesToRandomReward);
	}

	void OnApplyTimeLapse(float dt) {
		// No pot growth during the tutorial.
		if (GameStateDataController.Instance ().IsTutorial ()) {
			return;
		}
		// Constant mode skips sampling entirely, so the pot and curve baseline stay where they
		// were.
		if (m_useConstantValues) {
			m_numForSideMissions = 0;
			m_numForProtectionMissions = 0;
			return;
		}

		// At most one sample per call however large dt is, since SampleCurve resets the countdown
		// to a full interval rather than carrying the remainder.
		m_nextSampleTime -= dt;
		if (m_nextSampleTime < 0.0f) {
			m_calbemexPot += SampleCurve();
			// Example: pot 10 and a random count of 1.5 give random = min(10, 1.5, 2) = 1.5,
			// leaving 8.5. Random then becomes 1.5 + 1.7 = 3.2 and pickups (int)6.8 = 6. Pickups
			// are overwritten each sample, not added to.
			float numForMissions = Mathf.Max(m_calbemexPot, 0);
			m_numForRandomRewards = Mathf.Min(numForMissions, m_numForRandomRewards, 2.0f);
			numForMissions -= Mathf.Max(m_numForRandomRewards, 0);
			m_numForRandomRewards += numForMissions * 0.2f;
			m_numForPickups = (int) (numForMissions*0.80f);
			m_numForSideMissions = 0;
			m_numForProtectionMissions = 0;
		}
	}

	private float SampleCurve() {
		// Evaluates at the current sample time before advancing it, so the first sample reads hour
		// 0.
		float y =  m_calbemexReward.Evaluate (MathUtils.SecondsToHours(m_sampleTime));
		float diff = y - m_previouslySampled; 
		m_previouslySampled = y;
		m_sampleTime += TIME_BETWEEN_SAMPLES;
		m_nextSampleTime = TIME_BETWEEN_SAMPLES;
		// The pot grows by at least m_minIncrease per sample even where the curve is flat or
		// falling. m_previouslySampled still takes the lower value in that case.
		return Mathf.Max(diff, m_minIncrease);
	}

	private void OnZomberriesRewarded(int num) {
		if (m_useConstantValues) {
			return;
		}
		// A negative pot means more was paid out than the curve supplied, and an event is logged.
		m_calbemexPot -= num;
		if (m_calbemexPot < 0.0f) {
			FlurryBinding.logEvent("FOUL PLAY GOLD POT", false);
		}
	}

	public int GetSideMissionReward() {
		// With the side-mission count below the minimum there is no reward. OnApplyTimeLapse
		// zeroes this count at every sample.
		if (m_numForSideMissions < m_minRewardForSideMission)
			return 0;
		// Unity's int Random.Range excludes its maximum. With min 5, max 10 and count 20 the
		// reward is 5..9; with count exactly 5, Range(5,5) returns 5.
		int reward = UnityEngine.Random.Range (m_minRewardForSideMission, Mathf.Min (m_numForSideMissions, m_maxRewardForSideMission));
		m_numForSideMissions -= reward;
		return reward;

	}
	public int GetProtectionMissionReward() {
		if (m_numForProtectionMissions < m_minRewardForProtectionMission)
			return 0;
		int reward = UnityEngine.Random.Range (m_minRewardForProtectionMission, Mathf.Min (m_numForProtectionMissions, m_maxRewardForProtectionMission));
		m_numForProtectionMissions -= reward;
		return reward;
	}
	public int GetNumForRandomReward() {
		// Constant mode counts upgrades down and pays one reward when the counter passes below
		// zero. With the defaults, three calls leave the counter at 0 and the fourth pays. The
		// index then moves to 10, and the counter is reset to 10..14. The index sticks at the last
		// entry.
		if (m_useConstantValues) {
			m_numUpgradesToRandomReward--;
			if (m_numUpgradesToRandomReward < 0) {
				m_randomRewardIndex = Mathf.Min(m_randomRewardIndex+1, m_numUgradesPerRandomReward.Length-1);
				int numUpgrades = m_numUgradesPerRandomReward[m_randomRewardIndex];
				m_numUpgradesToRandomReward = UnityEngine.Random.Range(numUpgrades, numUpgrades+5);
				return 1;
			}  
			return 0;
		}
		// Truncates, then clamps to [0, max]; 3.2 with max 2 returns 2 and leaves 2.2.
		int result = Mathf.Clamp((int) m_numForRandomRewards, 0, m_maxNumForRandomReward);
		m_numForRandomRewards--;
		return result;
	}
	public int GetPickupReward() {
		if (m_useConstantValues) {
			// Guards the modulo below against division by zero.
			if (m_numMissionsPerPickup <= 0) {
				return 0;
			}
			// Pays on every m_numMissionsPerPickup-th mission count, including a count of 0.
			if (InGameProgressionData.Instance().GetNumMissionsPlayed() % m_numMissionsPerPickup == 0) {
				return 1;
			}
			return 0;
		}
		if (m_numForPickups <= 0) {
			return 0;
		}
		// Range(1, 3) rolls 1 or 2, and the clamp keeps the result between 1 and the remaining
		// count. With 6 left and a roll of 2 it pays 2 and leaves 4.
		int result = Mathf.Clamp (m_numForPickups, 1, UnityEngine.Random.Range(1,m_maxNumForPickups));
		m_numForPickups -= result;
		return result;
	}

	public float GetPotSize() {
		return m_calbemexPot;
	}

	public float GetLastSampleSize() {
		return m_previouslySampled;
	}

	public void WriteValues(CSVLogger logger) {
		m_calbemexReward.WriteValues (logger, "Free Gold Rewards", "Hour", "Total Rewarded", 1.0f);
	}

	/// <summary>
	/// Moves the curve clock and resets the baseline to the curve value there, so the next sample
	/// adds only growth after that hour, not everything before it.
	/// </summary>
	public void DebugSetSampleTime(float hours)
	{
		m_sampleTime = MathUtils.HoursToSeconds(hours);
		m_previouslySampled = m_calbemexReward.Evaluate (MathUtils.SecondsToHours(m_sampleTime));
	}
}
