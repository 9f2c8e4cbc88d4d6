/*
 * Scores a repair mission by how many of its installations were repaired. GetResult grades the
 * mission. ApplyResults repairs the tower at the mission location only when every installation was
 * fixed.
 */
using UnityEngine;
using System.Collections.Generic;


public class RepairResults : ModeResults
{
	public int m_numInstallations;
	public int m_numRepaired;
	private string[] m_panels = new string[] { "RepairResults" };

	public RepairResults( int numRepaired, int numInstallations )
	{
		m_numInstallations = numInstallations;
		m_numRepaired = numRepaired;
	}

	public int GetWarPointsPerRepaired() 
	{
		// A fixed 500 war points for each repaired installation.
		return 500;
	}

	public float GetRewardPercentage()
	{
		// Float division, so 3 of 4 gives 0.75; with zero installations the result is NaN or
		// infinity rather than an exception.
		return (float)m_numRepaired / m_numInstallations;
	}

	public eModeResult GetResult(bool isUnlockMission)
	{
		if ( isUnlockMission )
		{
			// Unlock missions allow silver only when exactly one installation is missed: with 3
			// installations, 3 repaired is gold, 2 is silver, and 1 or 0 failed.
			if ( m_numRepaired == m_numInstallations )
			{
				return eModeResult.GOLD;
			}
			else if ( m_numRepaired > 0 && m_numRepaired == m_numInstallations-1 )
			{
				return eModeResult.SILVER;
			}
			else
			{
				return eModeResult.FAILED;
			}
		}

		// gold for all repaired, silver for at least 1, failed otherwise.
		if ( m_numRepaired == m_numInstallations )
		{
			return eModeResult.GOLD;
		}
		else if ( m_numRepaired > 0 )
		{
			return eModeResult.SILVER;
		}
		else
		{
			return eModeResult.FAILED;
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
		// Partial repairs leave the globe unchanged; a full repair heals the tower at the mission
		// location when that location has a tower site.
		if ( m_numRepaired == m_numInstallations )
		{
			CurrentMissionSetup missionSetup = CurrentMissionSetup.Instance();
			GlobeLocationData location = missionSetup.GetLocation();
			GlobeTowerLocationData towerLocationData = location.gameObject.GetComponent<GlobeTowerLocationData>();
			if ( towerLocationData != null )
			{
				GlobeTowerData towerData = towerLocationData.GetTower();
				// Expects the site to hold a tower that has a GlobeTowerHealthData component.
				GlobeTowerHealthData towerHealthData = towerData.gameObject.GetComponent<GlobeTowerHealthData>();
				towerHealthData.Repair();
			}
		}
	}
}
