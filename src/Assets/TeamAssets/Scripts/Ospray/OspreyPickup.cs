/*
 * Runs the extraction helicopter's pickup. Awake spawns the chosen helicopter model as a child.
 * After OnLanded or OnTimeUp, each Update walks the collected civilians and player soldiers to the
 * aircraft and hides them once they are close. It takes off when everyone is aboard or, after time
 * runs out, when the player is outside the extraction area. Other scripts poll progress through
 * the public getters.
 */
using UnityEngine;

internal class OspreyPickup : MonoBehaviour 
{
	/// <summary>
	/// m_state starts as LANDING, the default, so Update does nothing until OnLanded or OnTimeUp
	/// changes it; LEAVING ends the pickup loop.
	/// </summary>
	enum eState
	{
		LANDING,
		LANDED,
		TIME_UP,
		LEAVING
	}

	public GameObject 				m_camera;

	private PlayerControls			m_controls;
	private ExtractionArea 			m_extractionArea;
	private ExtractionFlare 		m_extractionFlare;
	private LevelSpec 				m_levelSpec;

	private eState 					m_state;
	private int						m_civiliansSaved;
	private bool					m_playerInChopper;
	private bool					m_forcingPlayerIntoChopper;
	/// <summary>
	/// Stays at -1000 until HelicopterTakeOff stores Time.time.
	/// </summary>
	private float					m_helicopterTakeOffTime = -1000;

	public 							OspreyPickup()
	{
	}
	
	private void 					Awake()
	{
		string heloName;

		// Without helicopter data the "Osprey" model is used; either way a matching prefab must
		// exist under Resources/Helicopters.
		if (HelicopterDataController.Instance().GetNumHelicopters() > 0)
		{
			HelicopterData  data;

			data = HelicopterDataController.Instance().GetHelicopter(CurrentMissionSetup.Instance().GetHeloicopterID());  
			heloName	 = data.m_modelName;
		}
		else
		{
			heloName = "Osprey";
		}

		GameObject helicopterPrefab = Resources.Load("Helicopters/" + heloName, typeof(GameObject)) as GameObject;
        GameObject helicopter = Object.Instantiate(helicopterPrefab) as GameObject;
		helicopter.transform.parent = this.transform;
		// The model sits one unit behind the root, along local -Z.
		helicopter.transform.localPosition = Vector3.back;
		helicopter.transform.localRotation = Quaternion.identity;
		helicopter.transform.localScale = Vector3.one;
	}
	
	private void 					Start()
	{
		m_extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
		m_extractionFlare = FindObjectOfType(typeof(ExtractionFlare)) as ExtractionFlare;
		m_controls = PlayerControls.Instance();
		m_levelSpec = FindObjectOfType(typeof(LevelSpec)) as LevelSpec;
	}
	
	private void 					OnLanded()
	{
		if(m_extractionFlare != null)
			GameObjectUtils.StopAllParticles(m_extractionFlare.transform,true);
		
		m_state = eState.LANDED;
	}
	
	public void 					OnTimeUp()
	{
		m_state = eState.TIME_UP;		
		
		ForcePlayerIntoChopper();
	}
	
	public bool						IsLeaving()
	{
		return m_state == eState.LEAVING;
	}
	
	public bool						IsPlayerInChopper()
	{
		return m_playerInChopper;
	}

	public float					GetHelicopterTakeOffTime()
	{
		return m_helicopterTakeOffTime;
	}

	public int						GetNumCiviliansInChopper()
	{
		return m_civiliansSaved;
	}

	public bool						IsEveryoneInChopper()
	{
		// The saved count rises only when a collected civilian reaches the aircraft, so equal
		// counts mean every collected civilian is aboard.
		return m_playerInChopper && m_extractionArea.m_collectedCivilians.Count == m_civiliansSaved;
	}
	
	public void						ForcePlayerIntoChopper()
	{
		m_forcingPlayerIntoChopper = true;
	}
	
	private void					HelicopterTakeOff()
	{
		m_state = eState.LEAVING;
		m_helicopterTakeOffTime = Time.time;

		animation.CrossFade("Outro_TakeOff");
	}
	
	private void					Update()
	{
		// Only LANDED and TIME_UP run the pickup; once takeoff sets LEAVING, Update does nothing
		// more.
		if (m_state == eState.LANDED || m_state == eState.TIME_UP)
		{
			ForceCiviliansIntoChopper();
			
			if (!m_playerInChopper)
			{
				if (LocalSoldierController.Instance().IsASoldierActive() &&
					m_extractionArea.IsPlayerInArea())
				{
					if (m_forcingPlayerIntoChopper)
					{
						// While forcing, every soldier is snapped onto the helicopter position, so
						// the distance checks below hide them in this same frame.
						LocalSoldierController.Instance().ForceAllSoldierPositions(transform.position);
					}
					
					for (int i=0; i<LocalSoldierController.Instance().GetNumSoldiers(); i++)
					{
						LocalPlayer lp = LocalSoldierController.Instance().GetSoldier(i);
						
						float sqrMag = (lp.transform.position - transform.position).sqrMagnitude;
						// Within 4 units (squared 16) a soldier turns forcing on; within about
						// 2.24 units (squared 5) it is deactivated.
						if (sqrMag < 16f) 
						{
							ForcePlayerIntoChopper();
						}
					
						if (sqrMag < 5) 
						{
							lp.gameObject.SetActiveRecursively(false);
						}
					}
				}
				
				// The player counts as aboard once no soldier is active, which includes soldiers
				// deactivated just above.
				m_playerInChopper = !LocalSoldierController.Instance().IsASoldierActive();
			}
			
			if (m_playerInChopper && m_extractionArea.m_collectedCivilians.Count == m_civiliansSaved)
			{
				HelicopterTakeOff();
			}
			else if (m_state == eState.TIME_UP)
			{
				// After time is up, a player inside the area who is not yet being forced gets
				// forcing turned on and input ignored; a player outside the area is left behind
				// and the helicopter takes off.
				if (!m_forcingPlayerIntoChopper && m_extractionArea.IsPlayerInArea() && !m_playerInChopper)
				{
					m_forcingPlayerIntoChopper = true;
					m_controls.m_ignorePlayerInput = true;
				}
				
				if (!m_extractionArea.IsPlayerInArea())
				{
					HelicopterTakeOff();
				}
			}
		}
	}
	
	private void					ForceCiviliansIntoChopper()
	{
		foreach (Civilian c in m_extractionArea.m_collectedCivilians)
		{
			// Inactive civilians were already counted, so each one is saved only once.
			if (c.gameObject.active)
			{
				CharacterFollowObject cfo = c.GetComponent<CharacterFollowObject>();
				// The civilian's follower is retargeted on the helicopter every frame; within
				// squared distance 5 the civilian is hidden and counted, and in RESCUE mode the
				// save is also reported to stats.
				cfo.SetTargetPosition(transform.position);
				
				if ((c.transform.position - transform.position).sqrMagnitude < 5)
				{
					c.gameObject.SetActiveRecursively(false);
					m_civiliansSaved++;
					if (m_levelSpec.m_ModeType == eMode.RESCUE)
					{
						StatsData.Instance().OnScientistSaved();
					}
				}
			}
		}
	}
}
