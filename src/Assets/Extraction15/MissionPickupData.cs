/*
 * Loads the pickup prefabs once in Awake and fills a LevelSpec's pickup list before a mission.
 * UpdateLevelSpec first clears any existing pickups. It then adds zomberry, research, ammo and
 * credit pickups, each with a count and a minimum spacing. The zomberry and research counts come
 * from CalbemexPot and ResearchPot.
 */
using UnityEngine;

public class MissionPickupData : MonoBehaviour
{
	private static MissionPickupData g_instance = null;
	public static MissionPickupData Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;

		// Resources.Load with an as-cast leaves the field null when the asset at a path is missing
		// or is not a GameObject.
		m_ammoPickup = Resources.Load("Extraction15/PickUps/AmmoPickup", typeof(GameObject)) as GameObject;
		m_creditsPickup = Resources.Load("Extraction15/PickUps/CreditsPickup", typeof(GameObject)) as GameObject; 
		m_zomberriesPickup = Resources.Load("Extraction15/PickUps/CalbemexPickup", typeof(GameObject)) as GameObject; 
		m_researchPickup = Resources.Load("Extraction15/PickUps/ResearchPickup", typeof(GameObject)) as GameObject; 
	}

	private GameObject m_ammoPickup;
	private GameObject m_creditsPickup;
	private GameObject m_zomberriesPickup;
	private GameObject m_researchPickup;

	public int m_minMissionsToSpawnCalbemex = 3;
	public int m_maxMissionsToSpawnCalbemex = 6;
	public int m_maxCreditsPerMission = 10;
	public float m_minCreditsSeperation = 40.0f;
	public int m_maxWarPointsPerMission = 10;
	public float m_minWarPointsSeperation = 40.0f;
	
	public float m_minResearchPointSeperation = 30.0f;

	private void UpdateLevelSpec(LevelSpec levelSpec)
	{
		levelSpec.m_pickups.Clear();

		int numZomberries = CalbemexPot.Instance().GetPickupReward();
		if ( numZomberries > 0 )
		{
			levelSpec.AddPickup(LevelSpec.ePickupType.CALBEMEX, m_zomberriesPickup, 30.0f, numZomberries);
		}

		int numResearchPickups = ResearchPot.Instance().GetMaxNumPickups();
		// Up to half the research budget goes to intel droppers, capped by the droppers the level
		// already has: with 7 pickups and 5 droppers, 3 droppers remain and 4 research pickups are
		// placed.
		int numIntel = Mathf.Min(numResearchPickups/2, levelSpec.m_numIntelDroppers);
		levelSpec.m_numIntelDroppers = numIntel;
		numResearchPickups -= numIntel;
		// Keeps the count at zero or above, for example when the pot reports a negative number.
		numResearchPickups = Mathf.Max(0, numResearchPickups);
		levelSpec.AddPickup(LevelSpec.ePickupType.RESEARCH_POINTS, m_researchPickup, m_minResearchPointSeperation, numResearchPickups);
		// Ammo always gets two pickups at a fixed spacing of 30, while credits use the
		// inspector-set count and spacing.
		levelSpec.AddPickup(LevelSpec.ePickupType.AMMO, m_ammoPickup, 30.0f, 2);
		levelSpec.AddPickup(LevelSpec.ePickupType.CREDITS, m_creditsPickup, m_minCreditsSeperation, m_maxCreditsPerMission);
	}


}
