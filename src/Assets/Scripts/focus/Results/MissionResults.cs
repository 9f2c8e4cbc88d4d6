public class MissionResults 
{
	public int m_civiliansSaved;
	public int m_totalNumCivilians;
	public int m_objectsRepaired;
	public int m_totalNumObjectsToRepair;
	public float m_dangerPercentage;
	public float m_targetDangerPercentage;
	public int m_numEnemiesToKill;
	public bool m_playerExtracted;
	public int m_moneyEarnt;
	public int m_reputationBonus;
	public bool m_goalAchieved = true;
	
	public MissionResults(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, 
	                      float targetDangerPercentage, bool playerExtracted, bool goalAchieved, LevelSpec levelSpec)
	{
		Init(civiliansSaved,totalNumCivilians,objectsRepaired,totalNumObjectsToRepair,dangerPercentage,
		                      targetDangerPercentage,playerExtracted,goalAchieved,levelSpec);
	}
	
	public MissionResults(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, 
	                      float targetDangerPercentage, bool playerExtracted, bool goalAchieved)
	{
		LevelSpec levelSpec = UnityEngine.Object.FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
		
		Init(civiliansSaved,totalNumCivilians,objectsRepaired,totalNumObjectsToRepair,dangerPercentage,
		                      targetDangerPercentage,playerExtracted,goalAchieved,levelSpec);
	}
	
	private void Init(int civiliansSaved, int totalNumCivilians, int objectsRepaired, int totalNumObjectsToRepair, float dangerPercentage, 
	                      float targetDangerPercentage, bool playerExtracted, bool goalAchieved, LevelSpec levelSpec)
	{	
		
	}
	
	public bool IsCompleteSuccess()
	{
		if (m_civiliansSaved == m_totalNumCivilians &&
			m_objectsRepaired == m_totalNumObjectsToRepair &&
			m_dangerPercentage <= m_targetDangerPercentage &&
			m_playerExtracted &&
			m_goalAchieved)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public bool IsSuccess()
	{
		if (m_playerExtracted && m_goalAchieved)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
