/*
 * Manages the outro helicopter for extraction modes. Once the world grid has an ExtractionArea, it
 * places a disabled copy of the outro prefab at the spawn point beside that area.
 * CallForExtraction later activates and animates it, only the first time it is called. The query
 * methods read the area and the pickup component, returning false or 0 where those are not yet set
 * or the helicopter has not been called.
 */
using System.Collections;
using UnityEngine;

/* Class for extraction based modes.
 */
public class GameModeExtractionLogic : MonoBehaviour
{
	private GameObject m_extractionSequence;
	private OspreyPickup m_pickupComponent;
	
	private ExtractionArea m_extractionArea;
	
	private bool m_helicopterTriggered;
	
	void Awake()
	{
		// Holds the prefab until Start replaces it with the spawned instance.
		m_extractionSequence = Resources.Load("IntroOutro/OutroOsprey", typeof(GameObject)) as GameObject;
	}
	
	IEnumerator Start()
	{
		m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
		
		// Polls once per frame because the area may be created after this component starts.
		while (m_extractionArea == null)
		{
			yield return 0; //Until extraction area is created
			
			m_extractionArea = WorldGrid.Instance().GetComponentInChildren<ExtractionArea>();
		}
		
		// The spawn point is found among the children of the area's parent, not of the area
		// itself.
		PlayerSpawnPoint spawnPoint = m_extractionArea.transform.parent.GetComponentInChildren<PlayerSpawnPoint>(); 
		
		m_extractionSequence = GameObject.Instantiate(m_extractionSequence,spawnPoint.transform.position,Quaternion.identity) as GameObject;
		
		m_pickupComponent = m_extractionSequence.GetComponentInChildren<OspreyPickup>();
		
		m_extractionSequence.SetActiveRecursively(false);
	
		m_extractionArea.gameObject.active = true;
	}
	
	void Update()
	{
		
	}
	
	/* fastEntrance - teleports the helicopter in straight away. Use for room/down the hall levels
	 * forcePlayerIntoChopper - ensures the player gets put into the chopper - used in conjunction with fastEntrance
	 */
    public void CallForExtraction(bool fastEntrance, bool forcePlayerIntoChopper)
	{
		// Later calls return without effect, so callers may call this every frame.
		if (!m_helicopterTriggered)
		{
			m_extractionSequence.SetActiveRecursively(true);
			
			if (forcePlayerIntoChopper)
			{
				m_pickupComponent.ForcePlayerIntoChopper();
			}
			
			m_helicopterTriggered = true;
			
			GameObjectUtils.PlayAnimations(m_extractionSequence);
			
			if (fastEntrance)
			{
				AnimationState animationState = GameObjectUtils.FindAnimationStateInChildren(m_extractionSequence,"Outro_Landing");
				animationState.time = 5.0f; //Slightly late into animation so it arrives immediately.
			}
			
			MusicManager.Instance().OnExtractionCalled();
		}
	}

    public void OnTimeUp()
    {
        m_pickupComponent.OnTimeUp();
    }

    public bool IsPlayerInArea()
    {
		if (m_extractionArea == null)
		{
			return false;
		}
		else
		{
        	return m_extractionArea.IsPlayerInArea();
		}
    }

    public bool IsExtractionCalled()
    {
        return m_helicopterTriggered;
    }

    public bool IsPlayerExtracted()
    {
        // False until extraction is called, whatever the pickup reports.
        return (m_helicopterTriggered && m_pickupComponent.IsPlayerInChopper());
    }

    public bool HasHelicopterTakenOff()
    {
        return (m_pickupComponent.IsLeaving());
    }

    public float GetTimeSinceHelicopterTakeOff()
    {
        // Seconds between the pickup's recorded take-off time and now, both on the Time.time
        // clock.
        return Time.time - m_pickupComponent.GetHelicopterTakeOffTime();
    }

    public int GetCiviliansSaved()
    {
        if (m_helicopterTriggered)
        {
            // Civilians count as saved only after the helicopter has been called.
            return m_pickupComponent.GetNumCiviliansInChopper();
        }
        else
        {
            return 0;
        }
    }

    public int GetCiviliansInExtractionArea()
    {
        return m_extractionArea.GetNumCiviliansInArea();
    }
	
	public bool IsEveryoneInChopper()
	{
		if (m_pickupComponent == null)
		{
			return false;
		}
		else
		{
			return m_pickupComponent.IsEveryoneInChopper();
		}
	}
	
	public ExtractionArea GetExtractionArea()
	{
		return m_extractionArea;
	}
}
