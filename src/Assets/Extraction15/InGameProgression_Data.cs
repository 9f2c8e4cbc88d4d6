/*
 * Tracks campaign progression and an adaptive difficulty value across missions, and keeps them in
 * the player profile. Start subscribes OnMissionFinished to SigslotController, and OnDestroy
 * unsubscribes it. After each mission the handler reads CurrentMissionResults and counts a success
 * or a failure. It then moves difficulty by a curve of average soldier health loss and logs the
 * new values to analytics. Profile reset, save and load cover four of the fields, using the same
 * keys in both directions, and Awake stores the static instance for other code.
 */
using UnityEngine;
using System.Collections.Generic;

internal class InGameProgressionData : MonoBehaviour
{
	private static InGameProgressionData g_instance = null;
	public static InGameProgressionData Instance()
	{
		return g_instance;
	}
	private void Awake()
	{
		g_instance = this;
	}

	private float m_missionProgression;
	private float m_difficulty;
	/// <summary>
	/// Set only by DebugSetProgression and left out of reset, save and load, so it starts false in
	/// each session.
	/// </summary>
	private bool m_hardcore;
	private int m_numMissionsPlayed;
	private int m_numMissionsFailed;

	private void Start()
	{
		SigslotController.RegisterSlot(this, "OnMissionFinished");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");
	}

	private void OnResetProfile()
	{
		m_missionProgression = 0;
		m_difficulty = 0;
		m_numMissionsPlayed = 0;
		m_numMissionsFailed = 0;
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_missionProgression", ref m_missionProgression);
		profile.SerialiseValue("m_difficulty", ref m_difficulty);
		profile.SerialiseValue("m_numMissionsPlayed", ref m_numMissionsPlayed);
		profile.SerialiseValue("m_numMissionsFailed", ref m_numMissionsFailed);
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_missionProgression", ref m_missionProgression);
		profile.SerialiseValue("m_difficulty", ref m_difficulty);
		profile.SerialiseValue("m_numMissionsPlayed", ref m_numMissionsPlayed);
		profile.SerialiseValue("m_numMissionsFailed", ref m_numMissionsFailed);
	}

	/// <summary>
	/// Overwrites progression state directly and forces the played count to ten; the failed count
	/// is kept as it was.
	/// </summary>
	public void DebugSetProgression(float progression, float difficulty, bool hardcore)
	{
		m_hardcore = hardcore;
		m_difficulty = difficulty;
		m_missionProgression = progression;
		m_numMissionsPlayed = 10;
	}

	public int GetNumMissionsPlayed()
	{
		return m_numMissionsPlayed;
	}

	public int GetNumMissionsFailed()
	{
		return m_numMissionsFailed;
	}

	public bool IsHardcoreMode()
	{
		return m_hardcore;
	}

	/// <summary>
	/// Maps progression onto 0..1 with 30 successful missions as the cap: 15 gives 0.5 and 45 gives
	/// 1.
	/// </summary>
	public float GetNormalisedProgressionLevel()
	{
		return Mathf.Min(1.0f, m_missionProgression / 30.0f);
	}

	public float GetProgressionLevel()
	{
		return m_missionProgression;
	}

	/// <summary>
	/// Clamped again on read because a value set by DebugSetProgression or loaded from the profile
	/// can lie outside 0..1.
	/// </summary>
	public float GetDifficulty()
	{
		return Mathf.Clamp01(m_difficulty);
	}

	/// <summary>
	/// Only successes advance progression and only failures raise the failed count, while both
	/// update difficulty and the played count.
	/// </summary>
	private void OnMissionFinished( GlobeLocationData location )
	{
		CurrentMissionResults results = CurrentMissionResults.Instance();
		float soldierHealth = results.GetSoldierHealthLoss();
		int numSoldiers = results.GetNumSoldiers();
		if ( results.IsSuccess() )
		{
			m_missionProgression += 1;
		}
		else
		{
			m_numMissionsFailed++;
		}

		// Taking the max with 1 keeps a zero-soldier mission from dividing by zero; for example
		// 120 health lost over 4 soldiers gives 30.
		float averageHealthLost = soldierHealth / Mathf.Max(numSoldiers, 1);
		// The curve in DifficultySettings turns the average loss into the amount added to
		// difficulty.
		float deltaDifficultyMag = DifficultySettings.Instance().m_averageHealthLossToDifficultyDelta.Evaluate(averageHealthLost);
		m_difficulty += deltaDifficultyMag;
		m_difficulty = Mathf.Clamp(m_difficulty, 0, 1);
		// Clamp passes NaN through unchanged, so a NaN from the curve or from earlier state is
		// replaced with the midpoint here.
		if ( float.IsNaN(m_difficulty) )
		{
			m_difficulty = 0.5f;
		}
		m_numMissionsPlayed++;

		// Each value is turned into a string by concatenation before it is logged.
		Dictionary<string, string> analytics = AnalyticsTracker.Instance().GetParamsDictionary();
		analytics.Add("NumMissionsPlayed", "" + m_numMissionsPlayed);
		analytics.Add("MissionResult", "" + results.IsSuccess());
		analytics.Add("MissionProgression", "" + m_missionProgression);
		analytics.Add("AverageHealthLoss", "" + averageHealthLost);
		analytics.Add("DifficultyDelta", "" + deltaDifficultyMag);
		analytics.Add("Difficulty", "" + m_difficulty);
		AnalyticsTracker.Instance().LogEvent("DifficultyUpdated", analytics);
	}



}
