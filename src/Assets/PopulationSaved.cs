/*
 * Awards end-of-stage bonus points as a share of the points gained during the stage. The player's
 * points are recorded at scenario start and saved with the profile. Each bonus method scales the
 * gain since then by a tweakable factor and the given proportion, clamped so it is never negative.
 */
using UnityEngine;


public class StageRewards : MonoBehaviour
{
    private int m_pointsAtStageStart;
    private int m_pointsAtStageEnd;

    public float m_pointBonusForPopulation = 0.2f;
	public float m_pointBonusForCities = 0.2f;
	
	
	void SaveToProfile(SaveProfileUtil profile)
	{		
		// Only the start snapshot is saved, so reloading mid-stage keeps the same baseline.
		profile.SerialiseValue("m_pointsAtStageStart", ref m_pointsAtStageStart);
    }
	
	void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_pointsAtStageStart", ref m_pointsAtStageStart);
    }
	
	private void OnSaveTweaks(SaveProfileUtil profile)
	{
		profile.PushPath("StageRewards");
		{
			profile.SerialiseValue("m_pointBonusForPopulation", ref m_pointBonusForPopulation);
			profile.SerialiseValue("m_pointBonusForCities", ref m_pointBonusForCities);
		}
		profile.PopPath();		
	}
	
	private void OnLoadTweaks(LoadProfileUtil profile)
	{
		profile.PushPath("StageRewards");
		{
			profile.SerialiseValue("m_pointBonusForPopulation", ref m_pointBonusForPopulation);
			profile.SerialiseValue("m_pointBonusForCities", ref m_pointBonusForCities);
		}
		profile.PopPath();		
	}
	
    private void OnStartScenario()
    {
        m_pointsAtStageStart = PlayerData15.Instance().GetPoints();
    }

	public int GetPointsForPopulation(float proportionSaved, int pointsAtStageEnd)
	{
		// Example: start 1000, end 1500, factor 0.2, proportion 0.5 gives 500 × 0.2 × 0.5 = 50;
		// the cast truncates and a loss yields 0.
		return Mathf.Max(0, (int)((pointsAtStageEnd - m_pointsAtStageStart) * m_pointBonusForPopulation * proportionSaved));	
	}
	
	public int GetPointsForCities(float proportionSaved, int pointsAtStageEnd)
	{
		// Same formula as the population bonus, using the city factor.
		return Mathf.Max(0, (int)((pointsAtStageEnd - m_pointsAtStageStart) * m_pointBonusForCities * proportionSaved));
	}
}
