/*
 * Holds one extermination mission's infection levels before and after, and from them derives war
 * points, a medal result and the results panel list, then writes the final level back to the
 * mission's location.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExterminationResults : ModeResults
{
	public float m_startPercentage;
	public float m_endPercentage;
	public int m_warPoints;
	private string[] m_panels = new string[] { "ExterminateResults" };

	public ExterminationResults( float startPercentage, float endPercentage )
	{
		m_startPercentage = startPercentage;
		m_endPercentage = endPercentage;
		// War points scale with the infection removed: with 100 per extermination, going from 0.8
		// to 0.3 gives ceil(50) = 50, and any rise in infection is clamped to zero below.
		m_warPoints = Mathf.CeilToInt(WarPointParams.Instance().m_warPointsPerExtermination * (startPercentage - endPercentage));
		m_warPoints = Mathf.Max(m_warPoints, 0);
	}

	public float GetRewardPercentage()
	{
		// A near-zero start counts as full reward and avoids dividing by zero.
		if ( m_startPercentage < float.Epsilon )
		{
			return 1.0f;
		}

		// For example, 0.8 falling to 0.2 gives 0.75.
		return 1.0f - m_endPercentage / m_startPercentage;
	}

	public eModeResult GetResult(bool isUnlockMission)
	{
		// Unlock missions need over 90% removed, so 0.75 fails.
		if ( isUnlockMission )
		{
			// extract all infection during unlock mission.
			if ( GetRewardPercentage() > 0.9f )
			{
				return eModeResult.GOLD;
			}
			else
			{
				return eModeResult.FAILED;
			}
		}

		// Checked before equality, so starting and ending at zero gives GOLD, not FAILED.
		if ( m_endPercentage < float.Epsilon )
		{
			// purged all infection.
			return eModeResult.GOLD;
		}
		else if ( m_startPercentage == m_endPercentage )
		{
			// no infection removed.
			return eModeResult.FAILED;
		}
		else
		{
			// extracted or purged.
			return eModeResult.SILVER;
		}
	}

	public void GetPanelsList(ref List<string> panelsOut)
	{
		foreach ( var panel in m_panels )
		{
			panelsOut.Add(panel);
		}
	}

	public void ApplyResults(bool teamExtracted)
	{
		CurrentMissionSetup missionSetup = CurrentMissionSetup.Instance();
		GlobeLocationData location = missionSetup.GetLocation();
		location.SetInfectionLevelFromMission(m_endPercentage);
	}
}
