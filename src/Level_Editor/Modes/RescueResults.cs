/*
 * Scores a rescue mission by the number of civilians saved out of those present. Grading follows
 * the same rules as RepairResults, and ApplyResults changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class RescueResults : ModeResults
{
	public int m_numCivilians;
	public int m_numSaved;

	private string[] m_panels = new string[] { "RescueResults" };

	public RescueResults( int numSaved, int numCivilians )
	{
		m_numCivilians = numCivilians;
		m_numSaved = numSaved;
	}

	public float GetRewardPercentage()
	{
		// 5 saved out of 8 gives 0.625; with zero civilians float division gives NaN or infinity.
		return (float)m_numSaved / m_numCivilians;
	}

	public eModeResult GetResult(bool isUnlockMission)
	{
		if ( isUnlockMission )
		{
			// With 4 civilians on an unlock mission, 4 saved is gold, 3 is silver and fewer
			// failed; outside unlock missions any save above zero is silver.
			if ( m_numSaved == m_numCivilians )
			{
				return eModeResult.GOLD;
			}
			else if ( m_numSaved > 0 && m_numSaved == m_numCivilians-1 )
			{
				return eModeResult.SILVER;
			}
			else
			{
				return eModeResult.FAILED;
			}
		}

		// gold for all rescued, silver for at least 1, failed otherwise.
		if ( m_numSaved == m_numCivilians )
		{
			return eModeResult.GOLD;
		}
		else if ( m_numSaved > 0 )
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
		// nothing special to do.
	}
}
