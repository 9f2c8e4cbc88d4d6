/*
 * Collects the objects near the player's aim point while m_addShootingTargets is set, builds a
 * chain count and per-target rub counts, grades the timing of each aim release as a skill shot,
 * and draws circles joined by lines around chained targets. Update finds new targets with an
 * overlap sphere, adds or refreshes them, and drops invalid ones. When the list is empty it awards
 * the chain bonus on a later frame. It also fills the line points, which LateUpdate then draws, so
 * points are always written before the draw in each frame.
 */
using UnityEngine;
using System.Collections.Generic;

class SelectedTargetRotaryList : MonoBehaviour
{
	// GUI.
	public Vector2		m_cursorBottomLeftUV = Vector2.zero;
	public Vector2		m_cursorTopRightUV = Vector2.zero;
	public float		m_cursorSize = 0.1f;
	public Vector2		m_targetBottomLeftUV = Vector2.zero;
	public Vector2		m_targetTopRightUV = Vector2.zero;
	public Material 	m_material;
	public bool			m_enableChainRenderer = true;
	public float		m_chainCircleSize = 0.5f;
	public Material 	m_chainLineMaterial;
	public float 		m_chainLineWidth = 5f;
	
	// Data.
	class TargetData
	{
		public CanBeShotByPlayer	m_target;
		public int					m_rubCount = 0;
		public float				m_lastRubDirection;
		public float				m_lastSelectedTime = -100f;
		public float				m_firstSelectedTime = -100f;
		public int					m_skillShotID = -1;				// Skill shot ID.
		/// <summary>
		/// Only the sign of its dot product with the current offset is used, so its length does not
		/// matter.
		/// </summary>
		public Vector3				m_startDirection = Vector3.zero;// Start direction so we can determine when to up rub count.
	}
	
	List<Transform>					m_chainTargets = new List<Transform>(20);
	VectorLine						m_line;
	Vector2[] 						m_linePoints;
	int								m_lastChainTargets = 0;
	LocalSoldierController 			m_playerController;
	PreAllocList<TargetData>		m_targets = new PreAllocList<TargetData>(32);
	int								m_currentChain = 0;
	bool 							m_wasAimingLastUpdate = false;
	/// <summary>
	/// Accuracy scale. It is reset on the first aiming frame, grows while aiming and is graded when
	/// aiming stops.
	/// </summary>
	float							m_speed = 0f;
	/// <summary>
	/// Half-width of the skill shot window around 0.5.
	/// </summary>
	float							m_skillShotThreshold = 0.1f;
	eSkillShotResult				m_lastSetSkillShotResult = eSkillShotResult.NOT_SET;
	float							m_lastSetAccuracy = 0f;
	int								m_skillShotID = 0;
	
	public enum eSkillShotResult
	{
		NOT_SET,
		TOO_SLOW,
		TOO_FAST,
		SKILL_SHOT,
		SKILL_SHOT_TAKEN,
		OUT_OF_SIGHT
	};
	
	void Start()
	{
		m_playerController = gameObject.GetComponent<LocalSoldierController>();
		// Twenty blocks of 40 points, one block per chain target, which matches the 20 capacity of
		// m_chainTargets.
		m_linePoints = new Vector2[20*40];
		m_line = new VectorLine("Line", m_linePoints, m_chainLineMaterial, m_chainLineWidth);
		m_line.capLength = m_chainLineWidth * 0.5f;
	}
	
	public void SetSkillShotThreshold( float threshold )
	{
		m_skillShotThreshold = threshold;
	}
	
	/// <summary>
	/// Linear search that skips entries whose target has been destroyed, returning -1 if none
	/// matches.
	/// </summary>
	public int GetTargetIndex( GameObject obj )
	{
		int num = m_targets.Count;
		for ( int i = 0; i < num; i++ )
		{
			if ( m_targets[i].m_target != null && m_targets[i].m_target.gameObject == obj )
				return i;
		}
		return -1;
	}
	
	void Update()
	{
		// While paused nothing changes, including the aiming edge detection.
		if ( Time.timeScale == 0f )
			return;
		
		// Build the speed.
		if ( !m_wasAimingLastUpdate && m_playerController.m_addShootingTargets )
		{
			// Just started aiming, so set to zero.
			m_speed = 0f;
		}
		else if ( m_playerController.m_addShootingTargets )
		{
			// Aiming, so continuous build.
			m_speed += Time.deltaTime * ( 1.5f + (m_speed * m_speed * 5f) );
		}
		else if ( m_wasAimingLastUpdate )
		{
			// Just stopped aiming, set result.
			CalculateSkillShotResult();
			m_speed = 0f;
		}
		else
		{
			m_speed = 0f;
		}
		
		if ( m_playerController.m_addShootingTargets )
		{
			Vector3 shootingPoint = m_playerController.m_desiredShootingTarget;				// Use the target visuals as the point of reference. This is only for targeting in certain modes.
			Collider[] cols = Physics.OverlapSphere( shootingPoint, 2.0f, (int)LayerManager.m_playerAttackableLayers );
			// The first aiming frame starts a fresh selection, removing from the end so RemoveAt
			// leaves earlier indices valid.
			if ( !m_wasAimingLastUpdate )
			{
				// Clear all.
				for ( int i = m_targets.Count - 1; i >= 0; i-- )
				{
					RemoveTarget(i);
				}
				m_currentChain = 0;
			}
			
			// Iterate the overlapping.
			foreach ( Collider c in cols )
			{
				GameObject obj = c.gameObject;
				int index = GetTargetIndex( obj );
				if ( index == -1 )
				{
					// Add new.
					index = m_targets.Count;
					AddTarget( obj, m_playerController.m_desiredShootingTarget );
				}
				else
				{
					// Update existing.
					UpdateTarget( m_targets[index], m_playerController.m_desiredShootingTarget );
				}
			}
		}
		else
		{
			m_chainTargets.Clear();
		}
		
		if (m_playerController.m_cancelAllShootingTargets)
		{
			// Resetting here means the bonus branch below finds a zero chain, so cancelling
			// discards the bonus.
			m_currentChain = 0;
		}
		
		// Now update the state views.
		if ( m_targets.Count > 0 )
		{
			// Walking backwards keeps indices valid while entries are removed.
			for ( int i = m_targets.Count - 1; i >= 0; i-- )
			{
				// If the object is destroyed or deactivated.
				if ( m_targets[i].m_target == null || !m_targets[i].m_target.gameObject.active || !m_targets[i].m_target.enabled || m_playerController.m_cancelAllShootingTargets )
				{
					// Remove it.
					RemoveTarget(i);
				}
			}
		}
		else if ( m_currentChain > 0 )
		{
			// Reached only once the list is already empty, so the bonus comes on the frame after
			// the last removal.
			PlayerScore.Instance().AwardChainBonus( m_currentChain );
			m_currentChain = 0;
		}
		PlayerScore.Instance().SetChain( m_currentChain ); 
        
        // Reset.
        m_wasAimingLastUpdate = m_playerController.m_addShootingTargets;
        
        if ( m_enableChainRenderer )
        {
        	UpdateChainEffect();
        }
	}
	
	void LateUpdate()
	{
		if ( m_enableChainRenderer )
		{
			Vector.DrawLine (m_line);
		}
	}
	
	public bool IsTarget( GameObject hitObject )
	{
		int num = m_targets.Count;
		for (int i = 0; i < num; i++)
		{
			TargetData td = m_targets[i];
			if ( td.m_target != null && td.m_target.gameObject == hitObject )
				return true;
		}
		return false;
	}
	
	public bool HasTarget()
	{
		return m_targets.Count > 0;
	}
	
	public CanBeShotByPlayer GetTarget(int i)
	{
		return m_targets[i].m_target;
	}
    
    public Vector3 GetTargetPosition(int i)
    {
        return m_targets[i].m_target.transform.position;
    }
    
    public int GetNumRubs()
    {
        // Reports rubs on the most recently added target, or 0 when there is none.
        int ind = m_targets.Count - 1;
        if ( ind < 0 )
        	return 0;
        return m_targets[ind].m_rubCount;
    }
    
    public int GetNumTargets()
    {
        return ( m_targets.Count );
    }
	
	public eSkillShotResult GetLastSetAccuracyResult()
	{
		return m_lastSetSkillShotResult;
	}
	
	public float GetLastSetAccuracy()
	{
		return m_lastSetAccuracy;
	}
	
	public float GetCurrentAccuracyScale()
	{
		return m_speed;
	}
	
	void CalculateSkillShotResult()
	{
		// Set the skill shot id.
		m_skillShotID++;
		
		// With the default threshold 0.1, a release at 0.45 gives SKILL_SHOT, 0.3 gives TOO_FAST
		// (released early) and 0.7 gives TOO_SLOW.
		m_lastSetAccuracy = GetCurrentAccuracyScale();
		if ( m_lastSetAccuracy < 0.5f - m_skillShotThreshold )
		{
			// Too fast.
			m_lastSetSkillShotResult = eSkillShotResult.TOO_FAST;
		}
		else if ( m_lastSetAccuracy > 0.5f + m_skillShotThreshold )
		{
			// Too slow.
			m_lastSetSkillShotResult = eSkillShotResult.TOO_SLOW;
		}
		else
		{
			// Skill shot zone.
			m_lastSetSkillShotResult = eSkillShotResult.SKILL_SHOT;
		}
	}
	
	public int GetSkillShotID()
	{
		return m_skillShotID;	
	}
	
	public bool IsSkillShot()
	{
		return ( m_lastSetSkillShotResult == eSkillShotResult.SKILL_SHOT );
	}
	
	public float GetTimeTargetLastSelected( int i )
	{
		// Returns elapsed seconds, not a timestamp.
		return Time.time - m_targets[i].m_lastSelectedTime;
	}
	
	public int GetCurrentChain()
	{
		return m_currentChain;
	}
    
    public void ForceAddTarget( GameObject target, Vector3 shootingPoint )
    {
        // Skips objects already held, so the chain is not counted twice.
        int targetIndex = GetTargetIndex(target);
        if ( targetIndex == -1 )
        	AddTarget( target, shootingPoint );
    }
	
	void AddTarget(GameObject target, Vector3 shootingPoint)
	{
		TargetData td = m_targets.CreateNew();

		td.m_target = target.GetComponent<CanBeShotByPlayer>();
		td.m_lastSelectedTime = Time.time;
		td.m_firstSelectedTime = Time.time;
		td.m_skillShotID = -1;
		// Reference direction that later rub checks compare against.
		td.m_startDirection = (target.transform.position - shootingPoint).normalized;
		td.m_rubCount = 0;
		td.m_lastRubDirection = 1f;

		// Every new target, forced or found, lengthens the chain.
		m_currentChain++;
		
		TargetReticles.Instance().AddTarget(target.transform);
		
		// This is just for drawing the effect.
		if (m_chainTargets.Count < m_chainTargets.Capacity)
		{
			m_chainTargets.Add( target.transform );
		}
	}
	
	void RemoveTarget(int index)
	{
		// Called when a target is knocked out or no longer a valid target for the player.
		if ( m_targets[index].m_target != null )
			TargetReticles.Instance().RemoveTarget(m_targets[index].m_target.transform);
		
		// Remove from list.
		m_targets.RemoveAt(index);
	}
	
	void UpdateTarget( TargetData targetData, Vector3 shootingPosition )
	{
		targetData.m_lastSelectedTime = Time.time;
		// For rubs.
		Vector3 newDir = (targetData.m_target.transform.position - shootingPosition);
		// The sign shows which side of the start direction the aim point is on. Example: with a
		// start direction of (1,0,0), an offset of (-0.5,0,0) gives -0.5, which times 1 is
		// negative, so the direction flips to -1 and the rub count becomes 1. Moving back gives a
		// positive value times -1, so the count becomes 2. A dot of exactly zero counts nothing.
		float cur = Vector3.Dot(targetData.m_startDirection, newDir);
		if ( cur * targetData.m_lastRubDirection < 0 )
		{
			// Direction has changed.
			targetData.m_lastRubDirection *= -1f;
			targetData.m_rubCount++;
		}
	}
	
	Vector2 NearestPoint(Vector2 centre, float radius, Vector2 point)
	{
		float xDist = point.x - centre.x;
		float yDist = point.y - centre.y;
		float mag = Mathf.Sqrt( xDist * xDist + yDist * yDist );
		// Point on the circle's edge facing the other point. For a centre of (0,0), a radius of 10
		// and a point of (30,40), the distance is 50 and the result is (6,8).
		return new Vector2(centre.x + (xDist / mag * radius), centre.y + (yDist / mag * radius) );
	}
	
	void UpdateChainEffect()
	{
		// Zeroes the points only on the frame the list becomes empty, not on every empty frame.
		if ( m_chainTargets.Count == 0 && m_lastChainTargets > 0 )
		{
			// Zero if we had previously set targets.
			Vector.ZeroPointsInLine(m_line);
		}
		m_lastChainTargets = m_chainTargets.Count;
		
		// Scales with screen height; for example, a height of 640 with a size of 0.5 gives 320
		// pixels.
		float circleSize = Screen.height * m_chainCircleSize;
		
		for ( int i = 0; i < m_chainTargets.Count; i++ )
		{
			Vector3 curScreenPos = Camera.main.WorldToScreenPoint(m_chainTargets[i].position);
			Vector.MakeCircleInLine(m_line, curScreenPos, circleSize, 19, 0, 40*i);
			if ( i > 0 )
			{
				// Draw connecting lines.
				Vector3 prevScreenPos = Camera.main.WorldToScreenPoint(m_chainTargets[i-1].position);
				
				// Slots 38 and 39 of each block hold the segment joining this circle to the
				// previous one, running edge to edge so it does not enter either circle.
				m_linePoints[i*40 + 38] = NearestPoint( curScreenPos, circleSize, prevScreenPos );
				m_linePoints[i*40 + 39] = NearestPoint( prevScreenPos, circleSize, curScreenPos );
			}
		}
	}
}
