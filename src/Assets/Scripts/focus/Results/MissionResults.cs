/// <summary>
/// Holds a mission's outcome counts and derives the money earned from them using a LevelSpec; the
/// shorter constructor finds the LevelSpec in the scene itself. With no LevelSpec, money and
/// reputation bonus stay 0. IsCompleteSuccess needs every count met, danger at or under target,
/// extraction and the goal, while IsSuccess needs only the last two.
/// </summary>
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
		m_civiliansSaved = civiliansSaved;
		m_totalNumCivilians = totalNumCivilians;
		m_objectsRepaired = objectsRepaired;
		m_totalNumObjectsToRepair = totalNumObjectsToRepair;
		m_dangerPercentage = dangerPercentage;
		m_targetDangerPercentage = targetDangerPercentage;
		m_playerExtracted = playerExtracted;
		m_goalAchieved = goalAchieved;
		// All fields are assigned before this return, so the success checks still work without a
		// LevelSpec.
		if (levelSpec == null)
		{
			return;
		}

		// money as the results screen shows it: primary objective, complete success bonus and reputation bonus, times the money multiplier
		float money = civiliansSaved * levelSpec.m_moneyPerCivilian;
		if (levelSpec.m_ModeType == eMode.REPAIR)
		{
			money = objectsRepaired * levelSpec.m_moneyPerRepairedObject;
		}
		else if (levelSpec.m_ModeType == eMode.EXTERMINATE)
		{
			// Extermination pays per whole percent of danger removed: danger 0.25 gives
			// FloorToInt(75) = 75 units of m_moneyForNeutralization.
			money = UnityEngine.Mathf.FloorToInt((1f - dangerPercentage) * 100f) * levelSpec.m_moneyForNeutralization;
		}
		PlayerData playerData = GameData.GetPlayerData();
		float multiplier = (playerData != null) ? playerData.GetMoneyMultiplier() : 1f;
		// The bonus is taken from the base amount before the complete-success money is added, so
		// that money is not boosted. E.g. base 100 with reputation multiplier 1.2 gives 20; with a
		// 50 success bonus and money multiplier 1.5, the total is floor((150 + 20) × 1.5) = 255.
		m_reputationBonus = (playerData != null) ? UnityEngine.Mathf.RoundToInt(money * (playerData.GetReputationMultiplier() - 1f)) : 0;
		// Reads the fields set above, so it must stay after them.
		if (IsCompleteSuccess())
		{
			money += levelSpec.m_moneyForCompleteSuccess;
		}
		m_moneyEarnt = UnityEngine.Mathf.FloorToInt((money + m_reputationBonus) * multiplier);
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
