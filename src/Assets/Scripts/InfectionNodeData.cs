/*
 * Holds one infection node that travels from a start location toward a target along two straight
 * segments bent out through a raised midpoint. Create sets the endpoints and resets progress.
 * ApplyTimeLapse advances progress on each call and moves the current position; when progress
 * reaches the given line length, it signals a hit and deactivates the object. Damage lowers the
 * infection value and kills the node once it drops below zero. Save and load write the same fields
 * in the same order, and load rebuilds the midpoint.
 */
using UnityEngine;

public class InfectionNodeData : MonoBehaviour {

	/// <summary>
	/// Mirrors the last lineLength passed to ApplyTimeLapse.
	/// </summary>
	public float targetT;
	/// <summary>
	/// Progress along the path: 0 at the start, 0.5 at the midpoint and 1 at the target.
	/// </summary>
	private float m_t;
	private float m_speed = 5.0f;
	private int m_id = -1;
	private int m_startLocationID = -1;
	private int m_targetLocationID = -1;
	private float m_infection = 1.0f;
	private bool m_createdByZomPod;

	private Vector3 m_startPosition = Vector3.one;
	private Vector3 m_targetPosition = Vector3.one;
	
	// not serialised
	private Vector3 m_midPosition = Vector3.one;
	private Vector3 m_currentPosition = Vector3.one;

	void Awake()
	{
	}

	public void SaveToProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_speed", ref m_speed);
		profile.SerialiseValue("m_startLocationID", ref m_startLocationID);
		profile.SerialiseValue("m_targetLocationID", ref m_targetLocationID);
		profile.SerialiseValue("m_t", ref m_t);
		profile.SerialiseValue("m_infection", ref m_infection);
		profile.SerialiseValue("m_createdByZomPod", ref m_createdByZomPod);
		profile.SerialiseValue("m_startPosition", ref m_startPosition);
		profile.SerialiseValue("m_targetPosition", ref m_targetPosition);
		
	}
	
	public void LoadFromProfile(LoadProfileUtil profile)
	{
		profile.SerialiseValue("m_speed", ref m_speed);
		profile.SerialiseValue("m_startLocationID", ref m_startLocationID);
		profile.SerialiseValue("m_targetLocationID", ref m_targetLocationID);
		profile.SerialiseValue("m_t", ref m_t);
		profile.SerialiseValue("m_infection", ref m_infection);
		profile.SerialiseValue("m_createdByZomPod", ref m_createdByZomPod);
		profile.SerialiseValue("m_startPosition", ref m_startPosition);
		profile.SerialiseValue("m_targetPosition", ref m_targetPosition);

		// The midpoint is not saved, so it must be rebuilt here; m_currentPosition keeps its old
		// value until the next ApplyTimeLapse.
		SetMidPoint();
	}
	
	private void SetMidPoint()
	{
		// The chord midpoint is pushed out to distance 2170 from the origin, which bends the path
		// outward; for example, endpoints (1000,0,0) and (0,1000,0) give (500,500,0), rescaled to
		// about (1534,1534,0).
		m_midPosition = Vector3.Lerp(m_startPosition, m_targetPosition, 0.5f);
		m_midPosition = m_midPosition.normalized * 2170.0f;
	}
	
	public void Init(int id)
	{
		m_id = id;
	}
	
	public int GetID()
	{
		return m_id;
	}

	public float GetT()
	{
		return m_t;	
	}

	public float GetSpeed()
	{
		return m_speed;
	}

	public float GetInfection()
	{
		return m_infection;
	}

	public Vector3 GetCurrentPosition()
	{
		return m_currentPosition;
	}
	
	public int GetStartLocationID()
	{
		return m_startLocationID;
	}
	
	public int GetTargetLocationID()
	{
		return m_targetLocationID;
	}

	public void Create(float speed, float startInfection, int startLocationID, Vector3 startPosition, int targetLocationID, Vector3 targetPosition, bool createdByZomPod)
	{
		m_startLocationID = startLocationID;
		m_targetLocationID = targetLocationID;
		
		m_t = 0.0f;
		m_infection = startInfection;
		m_speed = speed;
		// Endpoints are lifted 10 units outward along their direction from the origin.
		m_startPosition = startPosition + startPosition.normalized * 10;
		m_targetPosition = targetPosition + targetPosition.normalized * 10;
		m_currentPosition = m_startPosition;
		SetMidPoint();
		m_createdByZomPod = createdByZomPod;

		SigslotController.SendSignal("OnInfectionNodeCreated", this);
	}

	public bool ApplyTimeLapse(float dt, float lineLength)
	{
		targetT = lineLength;
		// With speed 5 and dt 0.05, m_t rises 0.25 per call; below 0.5 the first segment is used
		// with factor m_t*2, so m_t 0.25 lands halfway to the midpoint.
		m_t += dt * m_speed;
		if(m_t < 0.5f)
		{
			m_currentPosition = Vector3.Lerp(m_startPosition, m_midPosition, m_t * 2.0f);
		}
		else
		{
			m_currentPosition = Vector3.Lerp(m_midPosition, m_targetPosition, (m_t - 0.5f) * 2.0f);
		}
		// Arrival is tested against lineLength rather than 1. Vector3.Lerp clamps its factor, so
		// with a lineLength above 1 the node waits at the target until m_t catches up, and m_t is
		// then pinned to lineLength.
		if(m_t >= lineLength)
		{
			m_t = lineLength;
			SigslotController.SendSignal("OnInfectionNodeHitLocation", this);
			gameObject.SetActiveRecursively(false);
			return true;
		}
		
		return false;
	}

	public bool IsFromZomPod()
	{
		return m_createdByZomPod;
	}

	public void Kill()
	{
		SigslotController.SendSignal("OnInfectionNodeKilled", this);
		gameObject.SetActiveRecursively(false);
	}
	public void Damage(float healthDec)
	{
		m_infection -= healthDec;
		// Only a strictly negative value kills the node, so damage that brings it to exactly 0
		// leaves it active.
		if(m_infection < 0)
		{
			Kill();
		}
	}
}
